// Stand-in for UnityEngine.ParticleSystem: playing lasts its duration in game time; nothing is drawn.
namespace UnityEngine
{
	public sealed partial class ParticleSystem : Component
	{
		float _startedAt = -1f;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public float startDelay { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public uint randomSeed { get; set; }

		public bool isPlaying { get { return _startedAt >= 0f && (loop || Time.time - _startedAt < duration + startDelay); } }
		public bool isStopped { get { return !isPlaying; } }

		public void Play() { Play(true); }
		/// <summary>
		/// withChildren is ignored here and in Stop; Unity also plays or stops child systems.
		/// </summary>
		public void Play(bool withChildren) { _startedAt = Time.time; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { _startedAt = -1f; }
		public void Clear() { }
		public void Simulate(float t) { }
	}
}
