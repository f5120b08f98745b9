/*
 * Plays scripted animation sequences on a set of child Animators from one text command. Play
 * parses the text into one queue of steps per Animator in _playDatas. PlayAnimation takes the head
 * step of a queue: a clip name is played, a Delay step waits in a coroutine, and an Event step is
 * passed to the event delegate. Each step moves on to the next through EndState, which is called
 * either by a state machine behaviour when a clip ends or by the Delay coroutine. When a queue
 * runs dry, the end delegate is given the Animator's name, and a new Play first skips every known
 * Animator to the end of its sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using STExtensions;
using UnityEngine;

public class ScenarioAnimationPlayer : MonoBehaviour {
	#region Delegate Methods

	/// <summary>
	/// Optional listeners set through the Set...Delegate methods; the Call... wrappers below skip
	/// any that are null.
	/// </summary>
	private Action<string> _endAnimationDelegate;
	private Action<string, string> _playAnimationClipDelegate;
	private Action<string, string> _animationEventDelegate;

	#endregion

	/// <summary>
	/// Step prefixes: "Delay2.5" waits 2.5 seconds, "Event" plus a name passes that name to the
	/// event delegate, and anything else is taken as a state name.
	/// </summary>
	private const string DelayCommand = "Delay";
	private const string EventCommand = "Event";

	[SerializeField]
	private List<Animator> _animatorList = new List<Animator>();

	/// <summary>
	/// _animators is a name lookup built lazily from _animatorList, _playDatas holds each
	/// Animator's remaining steps, and _delayCoroutines holds the running wait so a skip can stop
	/// it.
	/// </summary>
	private Dictionary<string, Animator> _animators = new Dictionary<string, Animator>();
	private Dictionary<Animator, List<string>> _playDatas = new Dictionary<Animator, List<string>>();
	private Dictionary<Animator, Coroutine> _delayCoroutines = new Dictionary<Animator, Coroutine>();

	/// <summary>
	/// Editor context-menu helper: replaces the list with the Animators found on this object and
	/// its children, and GetComponentsInChildren without includeInactive leaves out inactive ones.
	/// </summary>
	[ContextMenu("Fill Animator")]
	private void FillAnimator() {
		Animator[] fillAnimators = transform.GetComponentsInChildren<Animator>();
		_animatorList.Clear();
		for (int i = 0; i < fillAnimators.Length; ++i) {
			_animatorList.Add(fillAnimators[i]);
		}
	}

	/// <summary>
	/// Stays hidden until the first Play call activates it.
	/// </summary>
	void Awake() {
		gameObject.SetActive(false);
	}

	public void Play(string data) {
		gameObject.SetActive(true);
		// Finishes whatever the previous command left running before its queues are replaced.
		Skip();

		if (data.IsEmpty()) {
			return;
		}
		// Because every space and newline is stripped, names and steps can't contain spaces.
		data = data.Replace(" ", string.Empty);
		data = data.Replace(Environment.NewLine, string.Empty);
		string[] dataStrings = data.Split(';');
		string animatorName = null;
		string[] parameters = null;

		// Animators from earlier commands keep their entry with an empty list, so the final loop
		// still visits them and reports them as ended at once.
		foreach (KeyValuePair<Animator, List<string>> pair in _playDatas) {
			pair.Value.Clear();
		}
		for (int i = 0; i < dataStrings.Length; ++i) {
			if (dataStrings[i].IsEmpty()) {
				continue;
			}
			// Each ';'-separated segment names one Animator and its steps; an unknown name gives
			// null and MakePlayData drops the segment, and a later segment for the same Animator
			// replaces an earlier one.
			parameters = ScenarioManager.GetParameter(dataStrings[i], out animatorName);
			MakePlayData(GetPlayAnimator(animatorName), parameters);
		}
		foreach (KeyValuePair<Animator, List<string>> pair in _playDatas) {
			PlayAnimation(pair.Key);
		}
	}

	public void SetEndAnimationDelegate(Action<string> endAnimationDelegate) {
		_endAnimationDelegate = endAnimationDelegate;
	}

	public void SetPlayAnimationClipDelegate(Action<string, string> playAnimationClipDelegate) {
		_playAnimationClipDelegate = playAnimationClipDelegate;
	}

	public void SetAnimationEventDelegate(Action<string, string> animationEventDelegate) {
		_animationEventDelegate = animationEventDelegate;
	}

	private void CallEndAnimationDelegate(string animatorName) {
		if (_endAnimationDelegate != null) {
			_endAnimationDelegate(animatorName);
		}
	}

	private void CallPlayAnimationClipDelegate(string animatorName, string clipName) {
		if (_playAnimationClipDelegate != null) {
			_playAnimationClipDelegate(animatorName, clipName);
		}
	}

	private void CallAnimationEventDelegate(string animatorName, string eventName) {
		if (_animationEventDelegate != null) {
			_animationEventDelegate(animatorName, eventName);
		}
	}

	/// <summary>
	/// The name map is built on first use only, so later edits to _animatorList are not seen while
	/// the map is non-empty.
	/// </summary>
	private Animator GetPlayAnimator(string title) {
		if (_animators.Count <= 0) {
			MakeAnimatorData();
		}
		if (_animators.ContainsKey(title)) {
			return _animators[title];
		}
		return null;
	}

	private void MakeAnimatorData() {
		_animators.Clear();
		for (int i = 0; i < _animatorList.Count; ++i) {
			if (_animatorList[i] == null) {
				continue;
			}
			// If two GameObjects share a name, the later Animator in the list wins.
			_animators[_animatorList[i].name] = _animatorList[i];

			STStateMachineBehaviour stBehaviour = _animatorList[i].GetBehaviour<STStateMachineBehaviour>();
			if (stBehaviour != null) {
				// Hooks EndState so that the behaviour's end-of-state callback advances this
				// Animator's queue.
				stBehaviour.endState = EndState;
			}
		}
	}

	private void Skip() {
		foreach (KeyValuePair<Animator, List<string>> pair in _playDatas) {
			SkipAnimation(pair.Key);
		}
	}

	private void MakePlayData(Animator animator, string[] parameters) {
		if (animator == null) {
			return;
		}
		if (!_playDatas.ContainsKey(animator)) {
			_playDatas[animator] = new List<string>();
		}
		_playDatas[animator].Clear();
		_playDatas[animator].AddRange(parameters);
	}

	private void PlayAnimation(Animator animator) {
		// A missing or empty queue marks the end of the sequence.
		if (animator == null || !_playDatas.ContainsKey(animator) || _playDatas[animator] == null || _playDatas[animator].Count <= 0) {
			CallEndAnimationDelegate(animator.name);
			return;
		}
		string playData = _playDatas[animator][0];
		// Steps are consumed from the front, one per call.
		_playDatas[animator].RemoveAt(0);
		if (playData.StartsWith(DelayCommand)) {
			float DelayValue = 1.0f;
			// For example, "Delay0.5" leaves "0.5", while a bare "Delay" or unparsable text falls
			// back to 1 second.
			playData = playData.Remove(0, DelayCommand.Length);
			if (!float.TryParse(playData, out DelayValue)) {
				DelayValue = 1.0f;
			}
			_delayCoroutines[animator] = StartCoroutine(Delay(DelayValue, animator));
		} else if (playData.StartsWith(EventCommand)) {
			playData = playData.Remove(0, EventCommand.Length);
			CallAnimationEventDelegate(animator.name, playData);
			// A zero wait moves to the next step through the coroutine instead of calling
			// PlayAnimation recursively from here.
			_delayCoroutines[animator] = StartCoroutine(Delay(0.0f, animator));
		} else {
			CallPlayAnimationClipDelegate(animator.name, playData);
			// Starts the state on layer 0 at normalized time 0; the next step runs when the
			// behaviour reports that the state has ended.
			animator.Play(playData, 0, 0.0f);
		}
	}

	private void SkipAnimation(Animator animator) {
		// With nothing queued, only a state still marked as playing is jumped to normalized time
		// 1.
		if (animator == null || !_playDatas.ContainsKey(animator) || _playDatas[animator] == null || _playDatas[animator].Count <= 0) {
			STStateMachineBehaviour stBehaviour = animator.GetBehaviour<STStateMachineBehaviour>();
			if (stBehaviour != null && stBehaviour.isPlaying) {
				animator.Play(stBehaviour.fullPathHash, 0, 1.0f);
			}
			return;
		}
		// The last clip the sequence would have reached is shown in its end pose, and Event steps
		// are passed over so they never fire during a skip.
		string playData = _playDatas[animator].FindLast(p => !p.StartsWith(EventCommand));
		_playDatas[animator].Clear();
		if (_delayCoroutines.ContainsKey(animator)) {
			StopCoroutine(_delayCoroutines[animator]);
		}
		// If the last non-Event step is a Delay, or there is none, nothing is posed.
		if (playData == null || playData.StartsWith(DelayCommand)) {
			return;
		}
		animator.Play(playData, 0, 1.0f);
	}

	private IEnumerator Delay(float delayTime, Animator animator) {
		yield return new WaitForSeconds(delayTime);
		// Removed before EndState, since EndState may store a new coroutine for the same Animator.
		_delayCoroutines.Remove(animator);
		EndState(animator, default(AnimatorStateInfo));
	}

	#region AnimatorStateInfo Methods

	private void StartState(Animator animator, AnimatorStateInfo stateInfo) {
	}

	private void EndState(Animator animator, AnimatorStateInfo stateInfo) {
		PlayAnimation(animator);
	}

	#endregion
}
