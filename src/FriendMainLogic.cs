/*
 * Runs the friend menu scene, which shows badge counts for pending friend requests and new
 * messages and sends button taps to the friend list, search or message scenes. When the player
 * arrives from Home, both badges are filled during SceneInit. From any other scene they are hidden
 * in SceneInit and filled only after ShowAnimation ends, through the callback passed to the base
 * animation. Leaving the scene hides both badges before the hide animation starts.
 */
using UnityEngine;

public class FriendMainLogic : LSSceneLogic
{
	[SerializeField]
	private UIView requestedFriendCountView;
	[SerializeField]
	private UIImageLabel requestedFriendCountImageLabel;

	[SerializeField]
	private UIView receiveMessageCountView;
	[SerializeField]
	private UIImageLabel receiveMessageCountImageLabel;

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// 홈에서 넘어오는 경우에만 갱신한다. //
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			// ShowAnimation이 끝난 뒤 갱신하므로 여기서는 하지 않는다. //
			requestedFriendCountView.gameObject.SetActive(false);
			receiveMessageCountView.gameObject.SetActive(false);
		}
		else
		{
			MakeRequestedFriendCount();
			MakeReceiveMessageCount();
		}
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		if (SceneManager.Inst.beforeSceneName != "Home")
		{
			// On this path the lambda replaces endedShowAnimationEvent, so the badges are rebuilt
			// once the show animation has ended.
			base.ShowAnimation(endOfShowAnimation, () =>
			{
				MakeRequestedFriendCount();
				MakeReceiveMessageCount();
			});
		}
		else
		{
			base.ShowAnimation(endOfShowAnimation, endedShowAnimationEvent);
		}
	}

	protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
	{
		// 뷰 갱신하기 전에 먼저 숨겨둔다. //
		requestedFriendCountView.gameObject.SetActive(false);
		receiveMessageCountView.gameObject.SetActive(false);

		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
	}

	// 카운트들을 만든다. //
	void MakeRequestedFriendCount()
	{
		// A count of zero hides the badge instead of showing "0". Any other count is shown as
		// plain text, e.g. 3 shows "3".
		if (LSHandler.Inst.CountOfRequestedFriend() == 0)
		{
			requestedFriendCountView.gameObject.SetActive(false);
		}
		else
		{
			requestedFriendCountView.gameObject.SetActive(true);
			requestedFriendCountImageLabel.text = LSHandler.Inst.CountOfRequestedFriend().ToString();
		}
	}

	void MakeReceiveMessageCount()
	{
		if (LSUIHandler.Inst.messageData.countOfNewMessage == 0)
		{
			receiveMessageCountView.gameObject.SetActive(false);
		}
		else
		{
			receiveMessageCountView.gameObject.SetActive(true);
			receiveMessageCountImageLabel.text = LSUIHandler.Inst.messageData.countOfNewMessage.ToString();
		}
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	void TouchFriendButton(UIButton button)
	{
		// Markers 0 and 1 both load FriendList and differ only in the friendType set just before
		// loading. Any other marker does nothing.
		switch (button.marker)
		{
			case 0: // 친구 목록 //
				LSUIHandler.Inst.friendData.friendType = LSUIHandler.FriendData.Type.Friend;
				SceneManager.Inst.LoadSceneAsync("FriendList");
				break;
			case 1: // 받은 요청 //
				LSUIHandler.Inst.friendData.friendType = LSUIHandler.FriendData.Type.FriendRequest;
				SceneManager.Inst.LoadSceneAsync("FriendList");
				break;
			case 2: // 신청자 찾기 //
				SceneManager.Inst.LoadSceneAsync("FriendSearch");
				break;
			case 3: // 메세지 //
				SceneManager.Inst.LoadSceneAsync("Message");
				break;
		}
	}
}
