// Stand-in for Unity's animation types: a clip "plays" for its length in game time and moves
// nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public partial struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public partial class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public int length { get { return keys.Length; } }

		// Hermite interpolation between keys, as Unity evaluates a curve.
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return last.value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}

	public sealed partial class AnimationClip : Object
	{
		/// <summary>
		/// Settable here and 1 second until set; in Unity a clip's length is read-only and comes
		/// from its keys.
		/// </summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public sealed partial class AnimationState
	{
		internal float _startedAt = -1f;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
	}

	public sealed partial class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		AnimationState _playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				// An unknown name gets a new state holding a clip of that name; Unity's indexer
				// gives null for a clip it does not hold.
				if (!_states.TryGetValue(name, out AnimationState s))
				{
					var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
					_states[name] = s = new AnimationState { clip = c, name = name };
				}
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { _states[newName] = new AnimationState { clip = clip, name = newName }; }

		public AnimationClip GetClip(string name) { return _states.TryGetValue(name, out AnimationState s) ? s.clip : null; }

		public int GetClipCount() { return _states.Count; }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation)
		{
			_playing = this[animation];
			_playing._startedAt = Time.time;
			_fired = false;
			if (!_ticking.Contains(this)) _ticking.Add(this);
			// Always true, even for a name never added; Unity's Play returns false when the
			// animation does not exist.
			return true;
		}

		// A clip's events are art of the scene file: the start's table names them ("AnimationClip/<clip>":
		// function and parameter, in pairs). They fire halfway through the clip, on the animated object.
		bool _fired;
		static readonly List<Animation> _ticking = new List<Animation>();

		internal static void Tick()
		{
			foreach (Animation a in _ticking.ToArray())
			{
				if (!a || a._playing == null || a._fired) { _ticking.Remove(a); continue; }
				if (!a.isActiveAndEnabled || Time.time - a._playing._startedAt < a._playing.length / 2f / Math.Max(0.0001f, Math.Abs(a._playing.speed))) continue;
				a._fired = true;
				FireClipEvents(a.gameObject, a._playing.name);
			}
		}

		internal static void FireClipEvents(GameObject go, string clip)
		{
			if (!Engine.PrefabComponents.TryGetValue("AnimationClip/" + clip, out string[] events)) return;
			for (int i = 0; i + 1 < events.Length; i += 2)
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					System.Reflection.MethodInfo m = Engine.FindMethod(mb.GetType(), events[i], 1);
					if (m == null) continue;
					Type p = m.GetParameters()[0].ParameterType;
					Engine.Send(mb, events[i], p.IsEnum ? Enum.Parse(p, events[i + 1]) : Convert.ChangeType(events[i + 1], p));
				}
		}

		public bool Play(PlayMode mode) { return Play(); }

		public bool Play(string animation, PlayMode mode) { return Play(animation); }

		/// <summary>
		/// Switches at once with no blend; Unity fades the new clip in over a short time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		// Starts the clip when the one playing ends; here the queue holds one clip.
		public AnimationState PlayQueued(string animation)
		{
			if (!isPlaying) Play(animation);
			else _queued = animation;
			return this[animation];
		}

		string _queued;

		void Update()
		{
			if (_queued != null && !isPlaying) { string q = _queued; _queued = null; Play(q); }
		}

		public void Stop() { _playing = null; }

		public void Stop(string name) { if (_playing != null && _playing.name == name) _playing = null; }

		/// <summary>
		/// Does nothing here; Unity applies the current states' pose to the object at once.
		/// </summary>
		public void Sample() { }

		public bool isPlaying
		{
			get
			{
				if (_playing == null) return false;
				if (_playing.wrapMode == WrapMode.Loop || (clip != null && clip.wrapMode == WrapMode.Loop)) return true;
				return Time.time - _playing._startedAt < _playing.length / Math.Max(0.0001f, Math.Abs(_playing.speed));
			}
		}

		public bool IsPlaying(string name) { return isPlaying && _playing.name == name; }

		public IEnumerator GetEnumerator() { return _states.Values.GetEnumerator(); }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public partial struct AnimatorStateInfo
	{
		internal int _hash;
		internal float _normalizedTime;
		internal float _length;

		public bool IsName(string name) { return Animator.StringToHash(name) == _hash; }
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
		public int shortNameHash { get { return _hash; } }
		/// <summary>
		/// Same as shortNameHash here; Unity's full path hash also covers the layer name.
		/// </summary>
		public int fullPathHash { get { return _hash; } }
		public bool loop { get { return false; } }
	}

	public partial class Animator : Behaviour
	{
		readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
		int _state;
		float _stateStart;

		public float speed { get; set; } = 1f;

		readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();

		// The controller's states carry the state machine behaviour the scripts look for; a state
		// entered by Play runs it (enter, then an update each frame) for its second.
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in _behaviours) if (b is T t) return t;
			// With no behaviour of type T, a new one is made and kept; Unity gives null when the
			// controller has none of that type.
			T made = ScriptableObject.CreateInstance<T>();
			_behaviours.Add(made);
			return made;
		}

		bool _entered = true;
		static readonly List<Animator> _playing = new List<Animator>();

		internal static void Tick()
		{
			foreach (Animator a in _playing.ToArray())
			{
				if (!a) { _playing.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				AnimatorStateInfo info = a.GetCurrentAnimatorStateInfo(0);
				// A state's clip events (the start's table, as an Animation's) fire halfway through it.
				if (!a._clipFired && info.normalizedTime >= 0.5f)
				{
					a._clipFired = true;
					if (_stateNames.TryGetValue(a._state, out string clip)) Animation.FireClipEvents(a.gameObject, clip);
				}
				bool enter = !a._entered;
				a._entered = true;
				foreach (StateMachineBehaviour b in a._behaviours.ToArray())
				{
					if (enter) b.OnStateEnter(a, info, 0);
					b.OnStateUpdate(a, info, 0);
				}
			}
		}

		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }

		/// <summary>
		/// Uses string.GetHashCode, which .NET Core can vary from one process to the next; Unity
		/// gives the same hash for a name on every run.
		/// </summary>
		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_stateNames[StringToHash(stateName)] = stateName;
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		static readonly Dictionary<int, string> _stateNames = new Dictionary<int, string>();
		bool _clipFired;

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			// The layer argument is ignored, and only one state is current; Unity plays the state
			// on the given layer.
			_state = stateNameHash;
			_clipFired = normalizedTime >= 0.5f;
			_stateStart = Time.time - normalizedTime / Math.Max(0.0001f, speed);
			_entered = false;
			if (!_playing.Contains(this)) _playing.Add(this);
		}

		/// <summary>
		/// A trigger here is a bool that stays set until ResetTrigger; Unity clears it when a
		/// transition uses it.
		/// </summary>
		public void SetTrigger(string name) { _bools[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { _bools[StringToHash(name)] = false; }
		public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }
		public bool GetBool(string name) { return _bools.TryGetValue(StringToHash(name), out bool v) && v; }
		public void SetInteger(string name, int value) { _ints[StringToHash(name)] = value; }
		public int GetInteger(string name) { return _ints.TryGetValue(StringToHash(name), out int v) ? v : 0; }
		public void SetFloat(string name, float value) { _floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { return _floats.TryGetValue(StringToHash(name), out float v) ? v : 0f; }

		// A state lasts one second of game time: normalizedTime passes 1 after it.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { _hash = _state, _length = 1f, _normalizedTime = (Time.time - _stateStart) * speed };
		}
	}

	public partial struct AnimatorTransitionInfo
	{
		public int userNameHash { get { return 0; } }
	}

	public abstract partial class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
