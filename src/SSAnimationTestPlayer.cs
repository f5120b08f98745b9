/*
 * Debug GUI that lists every clip on an Animation as a button and plays it, plus one button per
 * configured pattern that plays a sequence of clips in order. Clips are gathered once in Start.
 * OnGUI redraws two columns of buttons each frame, each column starting at the top. Before any
 * play, the listed particle systems get a fresh random seed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using STExtensions;

public class SSAnimationTestPlayer : MonoBehaviour
{
	/// <summary>
	/// Positions and sizes are screen percentages that DrawButton scales, so a 22 by 10 button on a
	/// 1000 by 500 screen is 220 by 50 pixels.
	/// </summary>
	private Vector2 initPosition = new Vector2(2f, 2f);
	private Vector2 currentPosition = new Vector2(0f, 0f);
	private Vector2 buttonSize = new Vector2(22f, 10f);
	private Vector2 buttonTerm = new Vector2(2f, 2f);

	[SerializeField]
	private Animation _animation = null;

	[SerializeField]
	private List<string> _playPattern = new List<string>();

    // 이펙트가 불릴 때마다 Random.seed를 설정해줘야 합니다!
    // 이펙트에는 Particle System만 붙일 수 있다고 가정합니다.
    [SerializeField]
    private List<ParticleSystem> _randomParticles = new List<ParticleSystem>();

	private List<AnimationClip> _animationClips = new List<AnimationClip>();

	private void Awake()
	{
		if (_animation == null)
			_animation = GetComponent<Animation>();
	}

	private void Start()
	{
		_animationClips = new List<AnimationClip>();

		if (_animation == null)
			return;

		foreach (AnimationState state in _animation)
			_animationClips.Add(state.clip);
	}

	private void OnGUI()
	{
		if (_animation == null)
			return;

		currentPosition = initPosition;
		foreach (AnimationClip clip in _animationClips)
		{
			if (DrawButtonMenu(string.Format("{0} 재생하기", clip.name)))
			{
				_animation.Stop();
                foreach (ParticleSystem particle in _randomParticles)
                {
                    if (particle != null)
                        particle.randomSeed = (uint)AL.Util.RandInt();
                }
				_animation.Play(clip.name);
			}
		}

		// pattern Play
		currentPosition = new Vector2(buttonSize.x + buttonTerm.x, initPosition.y);

		foreach (string pattern in _playPattern)
		{
			// Each pattern is a comma-separated list of clip indexes such as "0,2,1". Values that
			// ContainsIndex rejects are dropped, and int.Parse throws on non-numeric text.
			string[] patternTupleValues = pattern.Split(',');
			List<int> patternValue = new List<int>();

			for (int i = 0; i < patternTupleValues.Length; i++)
			{
				int value = int.Parse(patternTupleValues[i]);
				if (_animationClips.ContainsIndex(value))
					patternValue.Add(value);
			}

			// A pattern with no usable index is skipped, so later patterns still get their
			// button.
			if (patternValue.Count < 1)
				continue;

			if (DrawButtonMenu("패턴 재생하기"))
			{
                _animation.Stop();
                foreach (ParticleSystem particle in _randomParticles)
                {
                    if (particle != null)
                        particle.randomSeed = (uint)AL.Util.RandInt();
                }
				StartCoroutine(Play(patternValue));
			}
		}
	}

	private IEnumerator Play(List<int> patternValue)
	{
		for (int i = 0; i < patternValue.Count; i++)
		{
			int index = patternValue[i];
			_animation.Play(_animationClips[index].name);

			// Waits frame by frame until the clip ends before starting the next one.
			while (_animation.isPlaying)
			{
				yield return 0;
			}
		}
	}

	private bool DrawButtonMenu(string title)
	{
		bool isClick = DrawButton(new Rect(currentPosition.x, currentPosition.y, buttonSize.x, buttonSize.y), title);
		currentPosition += new Vector2(0, buttonSize.y + buttonTerm.y);
		return isClick;
	}

	protected bool DrawButton(Rect rect, string title)
	{
		Rect adjustRect = new Rect(
			rect.x * Screen.width * 0.01f,
			rect.y * Screen.height * 0.01f,
			rect.width * Screen.width * 0.01f,
			rect.height * Screen.height * 0.01f);

		return GUI.Button(adjustRect, title);
	}
}
