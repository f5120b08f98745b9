/*
 * Runs the club management screen. It has member, join and club tabs, and the buttons each tab
 * shows depend on the user's iGuildClass. SceneInit picks the starting tab from the tab type saved
 * in LSUIHandler. CustomInit then fills the club header from cached guild details and adds view
 * indices to each container. Button handlers cast button.marker to the private enums and then open
 * popups, store a mode in LSUIHandler before loading another club scene, or send server requests.
 * In every server callback, null means success and any other value is an error string shown in an
 * alert.
 */
using UnityEngine;

using TMPro;
using System;
public class ClubManagingLogic : LSSceneLogic
{
    [SerializeField]
	ClubInformation clubInformation = null;
	[SerializeField]
	GameObject clubSettingButton = null;
	[SerializeField]
	GameObject requestedMemberView = null;
	[SerializeField]
	UIImageLabel requestedMemberCountImageLabel = null;

	[SerializeField]
	UIViewContainer memboerViewContainer = null;
	[SerializeField]
	UIViewContainer joinViewContainer = null;
	[SerializeField]
	UIViewContainer clubViewContainer = null;

	[SerializeField]
	ClubTapButtons tapButtons = null;
	
	[SerializeField]
	ClubNamingPopup clubNamingPopup = null;
	[SerializeField]
	EmblemsPopupLogic emblemsPopupLogic = null;
    [SerializeField]
    ClubMinPointSettingPopup minPointSettingPopup = null;

    [SerializeField]
    UIView inputView = null;
    [SerializeField]
    ScrollableLabelView inputLabelView = null;

    /// <summary>
    /// Character limit passed to the greeting editor.
    /// </summary>
    private const int maxCommentLength = 140;

    protected override void SceneInit()
    {
		base.SceneInit ();
		SceneManager.Inst.SetDefaultBackbuttonDelegate ();

		// Arriving from the ClubMine scene always opens the member tab, overriding the saved
		// choice.
		if (SceneManager.Inst.beforeSceneName == "ClubMine") {
			LSUIHandler.Inst.clubSettingTapType = ClubSettingTapType.Member;
		}

		// An unrecognised tab type falls back to the member tab, the same as the Member case.
		switch (LSUIHandler.Inst.clubSettingTapType) 
		{
		case ClubSettingTapType.Member:
			tapButtons.ShowMemberTap ();
			break;
		case ClubSettingTapType.Join:
			tapButtons.ShowJoinTap ();
			break;
		case ClubSettingTapType.Club:
			tapButtons.ShowClubTap ();
			break;
		default:
			tapButtons.ShowMemberTap ();
			break;
		}

		tapButtons.SetMemerType(LSHandler.Inst.user.iGuildClass); 
		CustomInit ();
	}

	private void CustomInit()
	{
		long uidGuild = LSHandler.Inst.user.uidGuild;
		// The header is set only when details for the user's club are already cached; otherwise it
		// is left unchanged.
		if (uidGuild != 0 && LSHandler.Inst.guildInfoDetails.ContainsKey(uidGuild))
		{
			clubInformation.setData (LSHandler.Inst.guildInfoDetails [uidGuild].guild);
		}

		int iGuildClass = LSHandler.Inst.user.iGuildClass;
		
		SetClubView (iGuildClass);
		SetMemberView (iGuildClass);
		SetJoinView (iGuildClass);
	}

	/// <summary>
	/// Only class 1 adds views (0 to 3) to the club container; every other class adds none here.
	/// </summary>
	private void SetClubView(int iGuildClass)
	{
		switch (iGuildClass)
		{
		case 1:
			clubViewContainer.AddViews (new [] {0,1,2,3});
			break;
		default:
			break;
		}
	}

	private void SetJoinView(int iGuildClass)
	{		
		// Class 1 adds views 0, 1 and 2, class 2 adds 1 and 2, and any other class adds only 1.
		switch (iGuildClass)
		{
		case 1:
			joinViewContainer.AddViews (new []{0,1,2});
			break;
		case 2:
			joinViewContainer.AddViews (new []{1,2});
			break;
		default:
			joinViewContainer.AddViews (new []{1});
			break;
		}
		
		// Only classes 1 and 2 request the apply list. The badge is shown when at least one
		// application exists, and on error it is hidden before the alert appears.
		if (iGuildClass == 1 || iGuildClass == 2)
		{
			LSHandler.Inst.doGuildApplyList (doGuildApplyListResult => {
				if (doGuildApplyListResult == null)
				{
					int applyMemberCount = LSHandler.Inst.guildApplyList.Count;
					requestedMemberView.SetActive(applyMemberCount > 0);
					requestedMemberCountImageLabel.text = applyMemberCount.ToString ();
				}
				else 
				{
					requestedMemberView.SetActive(false);
					SSAlertView.ShowConfirmAlertView( (string)doGuildApplyListResult,null);
				}
			});
		}
	}
	
	private void SetMemberView(int iGuildClass)
	{
		// Class 1 adds views 0, 1 and 2, class 2 adds 0, 2 and 3, and any other class adds 2 and
		// 3.
		switch (iGuildClass)
		{
		case 1:
			memboerViewContainer.AddViews (new []{0,1,2});
			break;
		case 2:
			memboerViewContainer.AddViews (new []{0,2,3});
			break;
		default:
			memboerViewContainer.AddViews (new []{2,3});
			break;
		}
	}
	protected override void ShowAnimation (Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// The caller's endedShowAnimationEvent is replaced by the club menu check once the show
		// animation ends.
		base.ShowAnimation (endOfShowAnimation, () => {
			ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene();
		});
	}
    #region Event Delegate
    /// <summary>
    /// Each value is compared against button.marker after a cast, so it must equal the marker set
    /// on its button.
    /// </summary>
    private enum ClubMenuButton : int				//公会信息管理菜单按钮值
    {
        ChangeClubName = 0,
        Emblem = 1,
        SetMinPoint = 2,
        Dropout = 3
    }

	private enum JoinMenuButton : int					//加入公会菜单按钮值
	{
		WriteGreeting = 0,
        Invite = 1,
		ManageApplicant = 2
	}
	private enum MemberMenuButton : int					//成员管理菜单按钮值
	{
		MemberManage = 0,
		ManagerManage = 1,
		MemberLog = 2,
		Dropout = 3
	}

	void TouchBackButton(UIButton button)
	{
        SceneManager.Inst.BackSceneAsync(1);
    }
	
	void TouchClubManagingButton (UIButton button)
    {
    	switch ((ClubMenuButton)button.marker) 
    	{
    		case ClubMenuButton.ChangeClubName:												//公会号码/名称变更
				// When the popup closes, the header is refreshed from cached details, with the
				// same guard as CustomInit.
				clubNamingPopup.Show (()=>{
					long uidGuild = LSHandler.Inst.user.uidGuild;
					if (uidGuild != 0 && LSHandler.Inst.guildInfoDetails.ContainsKey(uidGuild))
					{
						clubInformation.setData (LSHandler.Inst.guildInfoDetails [uidGuild].guild);
					}
				});
				break;
			case ClubMenuButton.Emblem:														//标识设置
				emblemsPopupLogic.ShowPopUp (() =>{});
				break;
			case ClubMenuButton.SetMinPoint:												//活动个数设置
                // The minimum point can be changed only on the configured weekday, checked against
                // the server's day of week.
                if (ClubSetting.Inst.ClubMinPointSettingDay == LSHandler.Inst.serverDayOfWeek)
                {
                    minPointSettingPopup.Show(() => {

                        SceneManager.Inst.ShowLoadingView(0.3f);
                        // After the popup succeeds, doGuildEnter and then doGuildInfoDetail run in
                        // turn. The loading view is hidden at the end of that chain, or
                        // immediately if entering fails.
                        LSHandler.Inst.doGuildEnter((object error) =>
                        {
                            if (error == null)
                            {
                                LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, (obj) =>
                                {
                                    SceneManager.Inst.HideLoadingView();
                                    SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_SUCCESS), null);
                                });
                            }
                            else
                            {
                                SceneManager.Inst.HideLoadingView();
                                SSAlertView.ShowConfirmAlertView((string)error, null);
                            }
                        });
                    });
                }
                else
                {
                    string tempText = DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_NOT_SUBMIT_DAY);
                    string valueText;
                    // Builds the message naming the allowed day. Day 0 uses the Sunday text, and
                    // days 1 to 6 are offset from the Monday id: day 3, for example, reads
                    // CLUB_MINPOINT_SETTING_POPUP_MON + 2, so those ids must be consecutive. Any
                    // other value shows an empty alert.
                    switch (ClubSetting.Inst.ClubMinPointSettingDay)
                    {
                        case 0:
                            valueText = LSUIHandler.Inst.StringBuilderAppendFormat(tempText, DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_SUN));
                            break;
                        case 1://mon
                        case 2://tue
                        case 3://wed
                        case 4://thu
                        case 5://fri
                        case 6://sat
                            valueText = LSUIHandler.Inst.StringBuilderAppendFormat(tempText, DatatableManager.GetUIText(UIText.CLUB_MINPOINT_SETTING_POPUP_MON + (ClubSetting.Inst.ClubMinPointSettingDay - 1)));//Ex) Mon
                            break;
                        default:
                            valueText = string.Empty;
                            break;
                    }
                    SSAlertView.ShowConfirmAlertView(valueText, null);
                }
				break;
			case ClubMenuButton.Dropout:													//脱退/解散
				TouchClubClosingButton(button);
				break;
    	}
	}

	void TouchJoinManagingButton(UIButton button)
	{
		switch ((JoinMenuButton)button.marker) 
		{
		case JoinMenuButton.WriteGreeting:
            TouchWriteGreeting();
            break;
        case JoinMenuButton.Invite:
            SceneManager.Inst.LoadSceneAsync ("ClubInvite");
            break;
        case JoinMenuButton.ManageApplicant:
            // Sets memberType before loading ClubMember, the same scene the member tab loads with
            // the member type.
            LSUIHandler.Inst.memberType = ClubMemberLogic.MemberType.MemberType_Applicant;
			SceneManager.Inst.LoadSceneAsync ("ClubMember");
			break;
		}
	}

	void TouchMemberManagingButton(UIButton button)     //成员管理
	{
		switch ((MemberMenuButton)button.marker)
		{
		case MemberMenuButton.MemberManage:		//成员管理
			// The two member entries load ClubMember with the same memberType and differ only in
			// manageType.
			LSUIHandler.Inst.memberType = ClubMemberLogic.MemberType.MemberType_Member;
			LSUIHandler.Inst.manageType = UserInformation.ManageType.Member;
			SceneManager.Inst.LoadSceneAsync ("ClubMember");
			break;
		case MemberMenuButton.ManagerManage:		//管理员
			LSUIHandler.Inst.memberType = ClubMemberLogic.MemberType.MemberType_Member;
			LSUIHandler.Inst.manageType = UserInformation.ManageType.Manager;
			SceneManager.Inst.LoadSceneAsync ("ClubMember");
			break;
		case MemberMenuButton.MemberLog:			//公会信息板   
			// boardType is stored before ClubBoard loads so that the log view is selected.
			LSUIHandler.Inst.boardType = ClubBoardLogic.SceneType.Log;
			SceneManager.Inst.LoadSceneAsync ("ClubBoard");
			break;
		case MemberMenuButton.Dropout:				//脱退/解散
			TouchClubClosingButton(button);
			break;
		}
	}

	void TouchClubClosingButton(UIButton button)	//脱退/解散
	{
		// Class 1 can close the club only when the cached user list for the club has at most one
		// entry. Classes 2 and 3 leave the club, and any other class falls through to the club
		// menu check.
		int iGuildClass = LSHandler.Inst.user.iGuildClass;
		switch (iGuildClass) 
		{
		case 1:			//对于会长原因
			// Indexes the details dictionary directly, so the club's details must already be
			// cached.
			if (LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].users.Count > 1)
			{
				SSAlertView.ShowConfirmAlertView(UIText.CLUB_MANAGING_CANT_CLOSING_EXIST_MEMBER, null);

			}
			else
			{
				SSAlertView.ShowConfirmCancelAlertView (UIText.CLUB_MANAGING_ALERT_CLOSING, alertView =>
					{
						LSHandler.Inst.doGuildDelete (doGuildDeleteResult =>{
							if (doGuildDeleteResult == null)
							{
								// On success the point sum is zeroed locally, the scene stack is
								// unwound with int.MaxValue, and ClubMenu is loaded.
								LSHandler.Inst.user.iGuildPointSum = 0;

								SceneManager.Inst.BackSceneAsync_Fake (int.MaxValue);
								SceneManager.Inst.LoadSceneAsync ("ClubMenu");
							}
							else
							{
								SSAlertView.ShowConfirmAlertView ((string)doGuildDeleteResult,null);
							}
						});
					},null);
			}
			break;
		case 2:			//成员 
		case 3:
			SSAlertView.ShowConfirmCancelAlertView(UIText.CLUB_MANAGING_ALERT_DROPOUT,alertView =>
			{
				LSHandler.Inst.doGuildDropOut (doGuildDropOutResult =>{
					if (doGuildDropOutResult == null)
					{
						// Same clean-up as after a club deletion.
						LSHandler.Inst.user.iGuildPointSum = 0;

						SceneManager.Inst.BackSceneAsync_Fake (int.MaxValue);
						SceneManager.Inst.LoadSceneAsync ("ClubMenu");
					}
					else
					{
						SSAlertView.ShowConfirmAlertView ((string)doGuildDropOutResult,null);
					}
				});
			},null);
			break;
		default:
			ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene();
			break;
		}
	}

    /// <summary>
    /// This parameterless overload only loads the ClubSetting scene; the overload below handles
    /// buttons tagged with a ClubSettingViewMarker.
    /// </summary>
    void TouchClubSettingButton()
    {
        SceneManager.Inst.LoadSceneAsync("ClubSetting");
    }

    void TouchHelpButton(UIButton button)
    {
        LSUIHandler.Inst.clubHelpType = ClubHelpType.Help;

        SceneManager.Inst.LoadSceneAsync("ClubHelp");
    }
       void TouchClubSettingButton(UIButton button)
    {
		if (ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene())
			return;
		
		// Both popups rerun CustomInit when they close, which re-reads the header and adds the
		// container views again.
		switch ((ClubSettingViewMarker)button.marker) 
		{
		case ClubSettingViewMarker.ClubName:
			clubNamingPopup.Show (()=>{
				CustomInit ();
			});
			break;
		case ClubSettingViewMarker.EmblemHistory:
			emblemsPopupLogic.ShowPopUp (()=>{
				CustomInit ();
			});
			break;
		}
    }
    #endregion
     
    private void TouchWriteGreeting()
    {
        long uidGuild = LSHandler.Inst.user.uidGuild;
        // Ignored while the editor is already showing. The editor is prefilled with the current
        // greeting, which needs the club's details in the cache.
        if (!inputView.gameObject.activeInHierarchy)
        {
            inputLabelView.Init(LSHandler.Inst.guildInfoDetails[uidGuild].guild.sGreeting, maxCommentLength, true, true);

            ShowInputViewAnimation();
        }
    }
    private void TouchInputViewButton(UIButton button)
    {
        // The keyboard is hidden first for both OK and Cancel.
        inputLabelView.HideKeyboard();
        if (button.marker == (int)BottomButtonMakerIndex.OK)
        {
            // A non-empty filter result rejects the text with an alert, and no request is sent.
            if (!string.IsNullOrEmpty(DatatableManager.GetTextFilter(inputLabelView.text)))
            {
                SSAlertView.ShowConfirmAlertView(UIText.USER_INFO_CHANGE_FILTER_REJECT, null);
                return;
            }

            SceneManager.Inst.ShowLoadingView(0.3f);
            LSHandler.Inst.doGuildSetGreeting(inputLabelView.text, (object doGuildSetGreeting) =>
            {
                if (doGuildSetGreeting == null)
                {
                    // Club details are reloaded after saving so the cached greeting is current;
                    // only then does the editor close.
                    LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, (obj) =>
                    {
                        SceneManager.Inst.HideLoadingView();
                        HideInputViewAnimation();
                        SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.CLUB_BOARD_WRITE_SUCCESS), null);

                    });
                }
                else
                {
                    // On error the loading view stays up until the alert is dismissed, and then
                    // the editor is shown again.
                    SSAlertView.ShowConfirmAlertView((string)doGuildSetGreeting, alertView =>
                    {
                        ShowInputViewAnimation();
                        SceneManager.Inst.HideLoadingView();
                    });
                }
            });
        }
        else if (button.marker == (int)BottomButtonMakerIndex.Cancel)
        {
            HideInputViewAnimation();
        }
    }

    /// <summary>
    /// No animation runs; both helpers only toggle the input view's active state.
    /// </summary>
    private void ShowInputViewAnimation()
    {
        inputView.gameObject.SetActive(true);
    }

    private void HideInputViewAnimation()
    {
        inputView.gameObject.SetActive(false);
    }
}
