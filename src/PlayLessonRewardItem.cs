/*
 * Shows a reward popup with the leader servant thumbnail, a title text and the item's thumbnail
 * and name, and runs endOfHideRewardItemAnimationDelegate after a tap hides it. _isEnableTouch is
 * true only from the end of the show animation until a hide starts, so taps during either
 * animation and repeated taps do nothing.
 */
using System;
using UnityEngine;

public class PlayLessonRewardItem : MonoBehaviour
{
	[SerializeField]
	private UIView playLessonRewardItemView;
	[SerializeField]
	private ServantThumbnail servantThumbnail;
	[SerializeField]
	private UILabel servantCommentLabel;
	[SerializeField]
	private ItemThumbnail itemThumbnail;
	[SerializeField]
	private UILabel itemNameLabel;

	private Boolean _isEnableTouch;

	public System.Action endOfHideRewardItemAnimationDelegate;

	public bool isShow
	{
		get
		{
			// This reports the active state of the object in the hierarchy, not whether the
			// popup's show animation has finished.
			return this.gameObject.activeInHierarchy;
		}
	}

	public void ShowRewardItemAnimation(int idItem, int itemCount)
	{
		SetItemData(idItem, itemCount);

		AnimationEffect.PopupShowAnimation(playLessonRewardItemView, delegate ()
		{
			_isEnableTouch = true;
        });
    }

	public void Hide()
	{
		if (!_isEnableTouch)
		{
			return;
		}

		_isEnableTouch = false;

		// The end callback goes through Invoke with a zero delay, so CallDelegate runs on a later
		// Unity invoke step rather than inside the animation callback.
		AnimationEffect.PopupHideAnimation(playLessonRewardItemView, delegate ()
		{
			//시간차로 언제든 도달할 수 있는 조건 필요
			this.Invoke("CallDelegate", 0f);
		});
	}

	private void SetItemData(Int32 idItem, Int32 itemCount)
	{
		servantThumbnail.setData(LSHandler.Inst.user.idLeaderServant, false, false);
		servantCommentLabel.text = DatatableManager.GetUIText(UIText.PLAYLESSON_REWARD_ITEM_TITLE);

		itemThumbnail.SetData(idItem);

		// A count of exactly 1 shows only the item name. Any other count is appended, for example
		// "name x 3".
		if (itemCount == 1)
		{
			itemNameLabel.text = DatatableManager.GetItemName(idItem);
		}
		else
		{
			itemNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} x {1}", DatatableManager.GetItemName(idItem), itemCount);
		}
	}

	private void TapPlayLessonRewardItemView(UITapGestureRecognizer tapGestureRecognizer)
	{
		Hide();
	}

	private void CallDelegate()
	{
		if (endOfHideRewardItemAnimationDelegate != null)
		{
			endOfHideRewardItemAnimationDelegate();
		}
	}
}
