// Stand-in for Unity's audio: a source "plays" for its clip's length in game time, silently.
namespace UnityEngine
{
	public sealed partial class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public sealed partial class AudioSource : Behaviour
	{
		float _startedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return isPlaying ? Time.time - _startedAt : 0f; } set { } }

		public bool isPlaying
		{
			get { return _startedAt >= 0f && clip != null && (loop || Time.time - _startedAt < clip.length); }
		}

		public void Play() { _startedAt = Time.time; }
		public void Stop() { _startedAt = -1f; }
		/// <summary>
		/// Forgets the play position, as Stop does; Unity's Pause keeps it, so the next play
		/// resumes there.
		/// </summary>
		public void Pause() { _startedAt = -1f; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
