using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The profile popup of a player: name and trophy, level, greeting and leader servant. It shows
/// the player's own profile (ShowMyInformation, where name and greeting can be changed), any other
/// player's (ShowFriendInformation) or a member of the player's club
/// (ShowGuildMemberInformation). Its menu buttons are the friend and club requests that fit the
/// two players and the screen that opened it (ClubType, and LSUIHandler.manageType on the club
/// member screen). Each request done is reported to touchButtonDelegate, and the popup then
/// hides; endOfHideAnimationDelegate runs once it has hidden.
/// </summary>
public class UserInformation : MonoBehaviour
{
	/// <summary>The screen that opens the popup.</summary>
	public enum ClubType
	{
		/// <summary>Friends, rankings, battle reports, club invitation.</summary>
		Default,
		/// <summary>The members of a club.</summary>
		ClubInformation,
		/// <summary>The club member screen (managing the club's members or managers).</summary>
		Dismiss,
		/// <summary>The applicants to the club.</summary>
		Join
	}

	/// <summary>What the club member screen manages.</summary>
	public enum ManageType
	{
		None,
		Member,
		Manager
	}

	public enum ButtonType
	{
		Confirm,
		FriendRequest,
		FriendAccept,
		FriendReject,
		FriendDismiss,
		ClubInvite,
		ClubJoinAccept,
		ClubJoinReject,
		ClubDismiss,
		ClubPassLeader,
		ClubRegisteManager,
		ClubDeregisteManager
	}

	public delegate void TouchButtonDelegateMethod(long uidFriend, ButtonType buttonType, string doResult);
	public delegate void EndOfHideAnimationDelegateMethod();

	private const int GuildClassMaster = 1;
	private const int GuildClassManager = 2;
	private const int maxNameLength = 12;
	private const int maxGreetingLength = 140;

	private enum InputButton
	{
		OK = 0,
		Cancel = 1
	}

	[SerializeField]
	private UIView informationView;
	[SerializeField]
	private UIView bridgeView;
	[SerializeField]
	private UserNameRollingView userNameRollingView;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private UILabel greetingLabel;
	[SerializeField]
	private ServantThumbnail leaderThumbnail;
	[SerializeField]
	private UILabel leaderLevelLabel;

	/// <summary>Buttons for the requests; each shows one ButtonType (its marker).</summary>
	[SerializeField]
	private List<UIButton> menuButtons = new List<UIButton>();
	[SerializeField]
	private UIButton messageButton;
	[SerializeField]
	private GameObject myMenuObject;

	[SerializeField]
	private UIView inputView;
	[SerializeField]
	private ScrollableLabelView inputLabelView;

	[SerializeField]
	private SendMessagePopUpView sendMessagePopUpView;
	[SerializeField]
	private ClubDismissPopupView clubDismissPopupView;

	public TouchButtonDelegateMethod touchButtonDelegate;
	public EndOfHideAnimationDelegateMethod endOfHideAnimationDelegate;

	private LSHandler.Friend _friend;
	private SendMessagePopUpView.MessageTyep _messageType;
	private bool _isEditName;

	#region Show / Hide

	public void InitMyInformation()
	{
		LSHandler.User user = LSHandler.Inst.user;
		_friend = null;

		int idLeader = 0;
		if (LSHandler.Inst.servants.ContainsKey(user.uidLeader))
			idLeader = LSHandler.Inst.servants[user.uidLeader].idServant;

		SetData(user.sName, user.idTrophyItem, user.iLV, user.sGreeting, idLeader, user.iLeaderLV);

		myMenuObject.SetActive(true);
		messageButton.gameObject.SetActive(false);
		SetMenuButtons(new List<ButtonType>());
	}

	public void ShowMyInformation(Action endOfShowAnimation)
	{
		Show(endOfShowAnimation);
	}

	public void ShowFriendInformation(LSHandler.Friend friend, ClubType clubType = ClubType.Default)
	{
		SetFriend(friend);

		List<ButtonType> buttonTypes = new List<ButtonType>();
		switch (clubType)
		{
			case ClubType.Join:
				buttonTypes.Add(ButtonType.ClubJoinAccept);
				buttonTypes.Add(ButtonType.ClubJoinReject);
				break;
			case ClubType.Dismiss:
				AddClubManageButtons(buttonTypes);
				break;
			default:
				AddFriendButtons(buttonTypes);
				if (clubType == ClubType.Default && IsClubStaff() && friend.uidGuild == 0)
					buttonTypes.Add(ButtonType.ClubInvite);
				break;
		}
		SetMenuButtons(buttonTypes);

		// Only friends can be written to from here.
		_messageType = SendMessagePopUpView.MessageTyep.ToFriend;
		messageButton.gameObject.SetActive(IsFriend(friend.uidFriend));

		Show(null);
	}

	public void ShowGuildMemberInformation(LSHandler.Friend friend, SendMessagePopUpView.MessageTyep messageType, ClubType clubType = ClubType.ClubInformation)
	{
		SetFriend(friend);

		List<ButtonType> buttonTypes = new List<ButtonType>();
		if (clubType == ClubType.Dismiss)
			AddClubManageButtons(buttonTypes);
		else
			AddFriendButtons(buttonTypes);
		SetMenuButtons(buttonTypes);

		_messageType = messageType;
		messageButton.gameObject.SetActive(friend.uidFriend != LSHandler.Inst.user.uidUser);

		Show(null);
	}

	/// <summary>
	/// Hides the popup; with hideBridgeAnimation the dimmed background under it goes too, and the
	/// popup's object is switched off at the end.
	/// </summary>
	public void Hide(bool hideBridgeAnimation = false)
	{
		if (!gameObject.activeInHierarchy)
			return;

		if (hideBridgeAnimation)
			AnimationEffect.PopupHideAnimation(bridgeView);

		AnimationEffect.PopupHideAnimation(informationView, () =>
		{
			if (hideBridgeAnimation)
				gameObject.SetActive(false);

			if (endOfHideAnimationDelegate != null)
				endOfHideAnimationDelegate();
		});
	}

	private void Show(Action endOfShowAnimation)
	{
		gameObject.SetActive(true);
		inputView.gameObject.SetActive(false);
		AnimationEffect.PopupShowAnimation(bridgeView);
		AnimationEffect.PopupShowAnimation(informationView, endOfShowAnimation);
	}

	private void SetFriend(LSHandler.Friend friend)
	{
		_friend = friend;
		SetData(friend.sName, friend.idTrophyItem, friend.iLV, friend.sGreeting, friend.leader != null ? friend.leader.idServant : 0, friend.leader != null ? friend.leader.iLV : 0);
		myMenuObject.SetActive(false);
	}

	private void SetData(string name, int idTrophyItem, int level, string greeting, int idLeader, int leaderLevel)
	{
		userNameRollingView.SetData(name, idTrophyItem);
		levelLabel.text = level.ToString();
		greetingLabel.text = greeting;

		leaderThumbnail.gameObject.SetActive(idLeader != 0);
		if (idLeader != 0)
			leaderThumbnail.setData(idLeader);
		leaderLevelLabel.text = leaderLevel.ToString();
	}

	#endregion

	#region Menu buttons

	private bool IsFriend(long uid)
	{
		return LSHandler.Inst.friends.ContainsKey(uid) && LSHandler.Inst.friends[uid].iTrust != 0;
	}

	private bool IsClubStaff()
	{
		int guildClass = LSHandler.Inst.user.iGuildClass;
		return LSHandler.Inst.user.uidGuild != 0 && (guildClass == GuildClassMaster || guildClass == GuildClassManager);
	}

	/// <summary>
	/// A friend can be dismissed, a request to the player accepted or rejected, anyone else asked
	/// to be a friend.
	/// </summary>
	private void AddFriendButtons(List<ButtonType> buttonTypes)
	{
		long uid = _friend.uidFriend;
		if (uid == LSHandler.Inst.user.uidUser)
			return;

		if (IsFriend(uid))
		{
			buttonTypes.Add(ButtonType.FriendDismiss);
		}
		else if (LSHandler.Inst.friends.ContainsKey(uid))
		{
			buttonTypes.Add(ButtonType.FriendAccept);
			buttonTypes.Add(ButtonType.FriendReject);
		}
		else
		{
			buttonTypes.Add(ButtonType.FriendRequest);
		}
	}

	/// <summary>
	/// On the club member screen the master passes the lead or dismisses a member, a manager
	/// dismisses a student; managing managers, the master makes or unmakes one.
	/// </summary>
	private void AddClubManageButtons(List<ButtonType> buttonTypes)
	{
		int myClass = LSHandler.Inst.user.iGuildClass;
		int memberClass = _friend.iGuildClass;
		if (_friend.uidFriend == LSHandler.Inst.user.uidUser)
			return;

		switch (LSUIHandler.Inst.manageType)
		{
			case ManageType.Member:
				if (myClass == GuildClassMaster)
				{
					buttonTypes.Add(ButtonType.ClubPassLeader);
					buttonTypes.Add(ButtonType.ClubDismiss);
				}
				else if (myClass == GuildClassManager && memberClass != GuildClassMaster && memberClass != GuildClassManager)
				{
					buttonTypes.Add(ButtonType.ClubDismiss);
				}
				break;
			case ManageType.Manager:
				if (myClass == GuildClassMaster)
					buttonTypes.Add(memberClass == GuildClassManager ? ButtonType.ClubDeregisteManager : ButtonType.ClubRegisteManager);
				break;
			default:
				AddFriendButtons(buttonTypes);
				break;
		}
	}

	private void SetMenuButtons(List<ButtonType> buttonTypes)
	{
		for (int i = 0; i < menuButtons.Count; i++)
		{
			bool isShow = i < buttonTypes.Count;
			menuButtons[i].gameObject.SetActive(isShow);
			if (!isShow)
				continue;

			menuButtons[i].marker = (int)buttonTypes[i];
			menuButtons[i].SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(GetButtonTitle(buttonTypes[i])));
		}
	}

	private static UIText GetButtonTitle(ButtonType buttonType)
	{
		switch (buttonType)
		{
			case ButtonType.FriendRequest: return UIText.USER_INFO_FRIEND_REQUEST;
			case ButtonType.FriendAccept: return UIText.USER_INFO_FRIEND_APPLY;
			case ButtonType.FriendReject: return UIText.USER_INFO_FRIEND_REJECT;
			case ButtonType.FriendDismiss: return UIText.USER_INFO_FRIEND_REMOVE;
			case ButtonType.ClubInvite: return UIText.USER_INFO_CLUB_INVITE;
			case ButtonType.ClubJoinAccept: return UIText.USER_INFO_CLUB_APPLY;
			case ButtonType.ClubJoinReject: return UIText.USER_INFO_CLUB_REJECT;
			case ButtonType.ClubDismiss: return UIText.USER_INFO_CLUB_DISMISS_LONG;
			case ButtonType.ClubPassLeader: return UIText.USER_INFO_CLUB_PASS_LEADER;
			case ButtonType.ClubRegisteManager: return UIText.USER_INFO_CLUB_REGISTE_MANAGER;
			case ButtonType.ClubDeregisteManager: return UIText.USER_INFO_CLUB_DEREGISTE_MANAGER;
			default: return UIText.ALERT_BUTTON_CONFIRM;
		}
	}

	private void TouchMenuButton(UIButton button)
	{
		long uid = _friend.uidFriend;
		ButtonType buttonType = (ButtonType)button.marker;

		switch (buttonType)
		{
			case ButtonType.Confirm:
				Hide(true);
				break;
			case ButtonType.FriendRequest:
				if (LSHandler.Inst.CountOfFriend() >= LSHandler.Inst.user.FriendMaxCount)
				{
					SSAlertView.ShowConfirmAlertView(UIText.FRIEND_MAX_FRIEND_MESSAGE);
					return;
				}
				SendRequest(buttonType, cb => LSHandler.Inst.doFriendRequest(uid, cb));
				break;
			case ButtonType.FriendAccept:
				if (LSHandler.Inst.CountOfFriend() >= LSHandler.Inst.user.FriendMaxCount)
				{
					SSAlertView.ShowConfirmAlertView(UIText.FRIEND_MAX_ACCEPT_FRIEND_MESSAGE);
					return;
				}
				SendRequest(buttonType, cb => LSHandler.Inst.doFriendAccept(uid, cb));
				break;
			case ButtonType.FriendReject:
				SendRequest(buttonType, cb => LSHandler.Inst.doFriendDismiss(uid, cb));
				break;
			case ButtonType.FriendDismiss:
				SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_FRIEND_CONFIRM_REMOVE, alertView =>
				{
					SendRequest(buttonType, cb => LSHandler.Inst.doFriendDismiss(uid, cb));
				});
				break;
			case ButtonType.ClubInvite:
				SendRequest(buttonType, cb => LSHandler.Inst.doGuildInviteReq(uid, cb));
				break;
			case ButtonType.ClubJoinAccept:
				SendRequest(buttonType, cb => LSHandler.Inst.doGuildApplyAccept(uid, cb));
				break;
			case ButtonType.ClubJoinReject:
				SendRequest(buttonType, cb => LSHandler.Inst.doGuildApplyRefuse(new long[] { uid }, cb));
				break;
			case ButtonType.ClubDismiss:
				clubDismissPopupView.Show(_friend, () => { ReportAndHide(buttonType); });
				break;
			case ButtonType.ClubPassLeader:
				SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_CLUB_PASS_LEADER_CONFIRM, alertView =>
				{
					SendRequest(buttonType, cb => LSHandler.Inst.doGuildLeader(uid, cb));
				});
				break;
			case ButtonType.ClubRegisteManager:
				SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_CLUB_REGISTE_MANAGER_CONFIRM, alertView =>
				{
					SendRequest(buttonType, cb => LSHandler.Inst.doGuildManager(uid, ReloadClub(cb)));
				});
				break;
			case ButtonType.ClubDeregisteManager:
				SSAlertView.ShowConfirmCancelAlertView(UIText.USER_INFO_CLUB_DEREGISTE_MANAGER_CONFIRM, alertView =>
				{
					SendRequest(buttonType, cb => LSHandler.Inst.doGuildManagerKickOut(uid, ReloadClub(cb)));
				});
				break;
		}
	}

	/// <summary>
	/// A change of managers is not applied to the cached club by its request: the club's details
	/// are fetched again before cb is told the result.
	/// </summary>
	private Action<object> ReloadClub(Action<object> cb)
	{
		return (object result) =>
		{
			if (result != null)
			{
				cb(result);
				return;
			}
			LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, cb);
		};
	}

	private void SendRequest(ButtonType buttonType, Action<Action<object>> request)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		request((object result) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (result == null)
				ReportAndHide(buttonType);
			else
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result));
		});
	}

	private void ReportAndHide(ButtonType buttonType)
	{
		if (touchButtonDelegate != null)
			touchButtonDelegate(_friend.uidFriend, buttonType, null);

		Hide(true);
	}

	private void TouchMessageButton(UIButton button)
	{
		sendMessagePopUpView.Show(_friend.uidFriend, _messageType);
	}

	#endregion

	#region My information: name and greeting

	// The leader on the player's own profile: the servant list picks a new one (leaderSet) and
	// comes back here.
	private void TouchLeaderButton(UIButton button)
	{
		LSUIHandler.Inst.dicSceneData[nameof(UserInformation)] = LSHandler.Inst.user.uidLeader;
		SceneManager.Inst.LoadSceneAsync("Servants");
	}

	// The trophy on the player's own profile: the item list picks another (trophySet).
	private void TouchTrophyButton(UIButton button)
	{
		LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.Trophy;
		SceneManager.Inst.LoadSceneAsync("MyItem");
	}

	private void TouchChangeNameButton(UIButton button)
	{
		_isEditName = true;
		inputLabelView.Init(LSHandler.Inst.user.sName, maxNameLength, true, true);
		inputView.gameObject.SetActive(true);
	}

	private void TouchChangeGreetingButton(UIButton button)
	{
		_isEditName = false;
		inputLabelView.Init(LSHandler.Inst.user.sGreeting, maxGreetingLength, true, true);
		inputView.gameObject.SetActive(true);
	}

	private void TouchInputViewButton(UIButton button)
	{
		inputLabelView.HideKeyboard();
		if (button.marker != (int)InputButton.OK)
		{
			inputView.gameObject.SetActive(false);
			return;
		}

		string text = inputLabelView.text;
		if (!string.IsNullOrEmpty(DatatableManager.GetTextFilter(text)))
		{
			SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_CHANGE_FILTER_REJECT, null);
			return;
		}
		if (_isEditName && text.Length < 2)
		{
			SSAlertView.ShowConfirmAlertView(UIText.STARTMENU_INVALIDNICKNAME);
			return;
		}

		Action<object> done = (object result) =>
		{
			SceneManager.Inst.HideLoadingView();
			if (result != null)
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result));
				return;
			}
			inputView.gameObject.SetActive(false);
			InitMyInformation();
		};

		SceneManager.Inst.ShowLoadingView(0.3f);
		if (_isEditName)
			LSHandler.Inst.doNameSet(text, done);
		else
			LSHandler.Inst.doGreetingSet(text, done);
	}

	#endregion
}
