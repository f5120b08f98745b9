/*
 * Plays show and hide transitions for a UI element by moving its anchored position, fading its
 * CanvasGroup, or both; show and hide choose their types separately. Each transition runs as a
 * coroutine: child animators in the prepare list play together and are awaited, then this
 * element's own tweens finish, then the after list plays, then the callback runs. m_ShowState goes
 * Hide, ToShow, Show when showing and ToHide, Hide when hiding. Starting either transition first
 * cancels whatever is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using LitJson;

public class TweenUIAnimator : MonoTransObject
{
	public enum AniType
	{
		MovePos,
		Fade,
		Both,
	}

	[SerializeField]
	public AniType m_ShowAnitype;

	[SerializeField]
	public Vector2 m_ShowPreparePos;

	[SerializeField]
	public Vector2 m_ShowPos;

	public LeanTweenType m_ShowTween = LeanTweenType.linear;

	public float m_ShowTime = 0.3f;

	[SerializeField]
	public AniType m_HideAnitype;

	[SerializeField]
	public Vector2 m_HidePos;

	public LeanTweenType m_HideTween = LeanTweenType.linear;

	public float m_HideTime = 0.3f;

	// ChildUIAnimator
	[SerializeField]
	public List<TweenUIAnimator> m_PrepareShowList;
	[SerializeField]
	public List<TweenUIAnimator> m_AfterShowList;
	[SerializeField]
	public List<TweenUIAnimator> m_PrepareHideList;
	[SerializeField]
	public List<TweenUIAnimator> m_AfterHideList;

	public enum ShowStates
	{
		Hide,
		ToShow,
		Show,
		ToHide,
	}

	// private
	private ShowStates m_ShowState;

	public ShowStates ShowState
	{
		get { return m_ShowState; }
	}

	private int m_MoveTweenID;

	private int m_FadeTweenID;

	private UnityEngine.Coroutine m_Routine;

	private CanvasGroup m_Group;
	/// <summary>
	/// The anchored position captured in Awake is the resting spot that fade-only shows use.
	/// </summary>
	private Vector2 m_InitPos;

	public bool IsShow
	{
		get
		{
			return m_ShowState == ShowStates.Show || m_ShowState == ShowStates.ToShow;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_Group = gameObject.GetOrAddComponent<CanvasGroup>();
		m_InitPos = m_Rc.anchoredPosition;
		// Places the element in its pre-show pose at startup, so the first Show starts from there.
		PrepareShow();
	}

	public void StopTween()
	{
		// An interrupted routine neither runs its callback nor reaches its final state. The next
		// routine sets the state itself.
		m_MoveTweenID.cancelTween();
		m_FadeTweenID.cancelTween();

		if (m_Routine != null)
		{
			StopCoroutine(m_Routine);
			m_Routine = null;
		}
	}

	Rect CanvasLocalRect()
	{
		RectTransform canvasRc = m_Trans.parent.GetComponent<RectTransform>();
		// Uses only this element's size: a sizeDelta of 200 by 100 gives a rect at (100, 50) sized
		// 200 by 100.
		return new Rect(new Vector2(m_Rc.sizeDelta.x * 0.5f, m_Rc.sizeDelta.y * 0.5f), m_Rc.sizeDelta);
	}

	Vector2 CanvasSize()
	{
		RectTransform canvasRc = m_Trans.parent.GetComponent<RectTransform>();
		// Returns the parent RectTransform's sizeDelta, so the parent must have one.
		return canvasRc.sizeDelta;
	}

	void PrepareShow()
	{
		// Input stays off until a show begins.
		m_Group.blocksRaycasts = false;

		if (m_ShowAnitype == AniType.Both)
		{
			m_Rc.anchoredPosition = m_ShowPreparePos;
			m_Group.alpha = 0.0f;
		}
		else if (m_ShowAnitype == AniType.MovePos)
		{
			m_Rc.anchoredPosition = m_ShowPreparePos;
			m_Group.alpha = 1.0f;
		}
		else if (m_ShowAnitype == AniType.Fade)
		{
			m_Rc.anchoredPosition = m_InitPos;
			m_Group.alpha = 0.0f;
		}
	}









	public UnityEngine.Coroutine Show(Action _endCB = null)
	{
		StopTween();

		// The object is activated because a coroutine cannot start on an inactive one. Hide never
		// deactivates it.
		gameObject.SetActive(true);

		m_Routine = StartCoroutine(ShowRoutine(_endCB));

		return m_Routine;
	}

	IEnumerator AnimatorsShows(List<TweenUIAnimator> aniList)
	{
		// Starts every child's transition at once and then waits for all of them. The pooled list
		// is returned only after the wait.
		List<UnityEngine.Coroutine> routineList = ListPool<UnityEngine.Coroutine>.Get();
		for (int i = 0; i < aniList.Count; i++)
		{
			var r = aniList[i].Show(null);
			routineList.Add(r);
		}

		yield return CoroutineAssist.Wait(routineList);
		ListPoolHelper.ReleasePoolList(routineList);
	}

	IEnumerator AnimatorsHides(List<TweenUIAnimator> aniList)
	{
		List<UnityEngine.Coroutine> routineList = ListPool<UnityEngine.Coroutine>.Get();
		for (int i = 0; i < aniList.Count; i++)
		{
			var r = aniList[i].Hide(null);
			routineList.Add(r);
		}

		yield return CoroutineAssist.Wait(routineList);
		ListPoolHelper.ReleasePoolList(routineList);
	}

	IEnumerator ShowRoutine(Action _endCB)
	{
		m_ShowState = ShowStates.ToShow;

		m_Group.blocksRaycasts = true;

		if (m_PrepareShowList.IsExistList())
			yield return StartCoroutine(AnimatorsShows(m_PrepareShowList));

		if (m_ShowAnitype == AniType.MovePos || m_ShowAnitype == AniType.Both)
		{
			// Snaps back to the prepare position so a show that interrupts a hide still starts
			// from the same point. For Both, this also zeroes alpha before the fade.
			PrepareShow();
			// Ignoring time scale keeps the transition running while the game's time scale is
			// slowed or zero.
			m_MoveTweenID = LeanTween.move(m_Rc, m_ShowPos, m_ShowTime).setEase(m_ShowTween).setIgnoreTimeScale(true).uniqueId;
		}

		if (m_ShowAnitype == AniType.Fade || m_ShowAnitype == AniType.Both)
		{
			m_FadeTweenID = LeanTween.value(gameObject, 0.0f, 1.0f, m_ShowTime).setEase(m_ShowTween)
					.setIgnoreTimeScale(true).setOnUpdate((float a) => m_Group.alpha = a).uniqueId;			
		}

		// Waits until both tweens stop. An ID left over from an earlier tween was already
		// cancelled in StopTween.
		while (m_MoveTweenID.IsTweening() || m_FadeTweenID.IsTweening())
			yield return null;


		if (m_AfterShowList.IsExistList())
			yield return StartCoroutine(AnimatorsShows(m_AfterShowList));

		if (_endCB != null)
			_endCB();

		m_ShowState = ShowStates.Show;

		m_Group.blocksRaycasts = true;
	}





	public UnityEngine.Coroutine Hide(Action _endCB = null)
	{
		StopTween();

		m_Routine = StartCoroutine(HideRoutine(_endCB));

		return m_Routine;
	}

	IEnumerator HideRoutine(Action _endCB)
	{
		// Input is cut off as soon as a hide begins, just as a show enables it when it begins.
		m_Group.blocksRaycasts = false;

		m_ShowState = ShowStates.ToHide;

		if (m_PrepareHideList.IsExistList())
			yield return StartCoroutine(AnimatorsHides(m_PrepareHideList));

		if (m_HideAnitype == AniType.MovePos || m_HideAnitype == AniType.Both)
			m_MoveTweenID = LeanTween.move(m_Rc, m_HidePos, m_HideTime).setEase(m_HideTween).setIgnoreTimeScale(true).uniqueId;

		if (m_HideAnitype == AniType.Fade || m_HideAnitype == AniType.Both)
		{
			// The fade always runs from 1 to 0, even if alpha was lower when the hide began.
			m_FadeTweenID = LeanTween.value(gameObject, 1.0f, 0.0f, m_HideTime).setEase(m_HideTween)
					.setOnUpdate((float a) => m_Group.alpha = a).setIgnoreTimeScale(true).uniqueId;
		}

		while (m_MoveTweenID.IsTweening() || m_FadeTweenID.IsTweening())
			yield return null;

		if (m_AfterHideList.IsExistList())
			yield return StartCoroutine(AnimatorsHides(m_AfterHideList));
		
		if (_endCB != null)
			_endCB();
		m_ShowState = ShowStates.Hide;
	}
}
