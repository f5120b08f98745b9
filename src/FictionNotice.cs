using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The notice, shown once before the opening of a new account, that the story is fiction. Run
/// shows it for a few seconds, hides it and then goes on with the given action.
/// </summary>
public class FictionNotice : MonoSingle<FictionNotice>
{
	[SerializeField]
	private UIView noticeView;
	[SerializeField]
	private UILabel noticeLabel;
	[SerializeField]
	private float showSeconds = 3f;

	public void Run(Action endAction)
	{
		noticeLabel.text = DatatableManager.GetUIText(UIText.FICTION_NOTICE);
		StartCoroutine(RunRoutine(endAction));
	}

	private IEnumerator RunRoutine(Action endAction)
	{
		bool isShown = false;
		AnimationEffect.PopupShowAnimation(noticeView, () => { isShown = true; });
		while (!isShown)
			yield return null;

		yield return new WaitForSeconds(showSeconds);

		AnimationEffect.PopupHideAnimation(noticeView, endAction);
	}
}
