/*
 * Shows the user's own club: its information panel and a sortable table of members. On init it
 * enters the guild, fetches the guild details, then copies the member list into dataList, sorts it
 * and reloads the table. The table's delegates all index dataList, so dataList must be filled and
 * sorted before each Reload. The sort choice lives on LSUIHandler's shared sort data rather than
 * on this scene, so a later visit opens with the same order. Buttons here lead to the board,
 * management, ranking and reward scenes, and to a guild-wide message popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClubMineLogic : LSSceneLogic {
	[SerializeField]
    UITableView membersTableView;

	[SerializeField]
	GameObject clubMemberTableVIewCellPrefab;

	[SerializeField]
	ClubInformation clubInformation;

	[SerializeField]
	UIView ClubBoardNewImageView;

	[SerializeField]
	ClubPointPopupLogic clubPointPopupLogic;

	[SerializeField]
	UserInformation userInformation;

	[SerializeField]
	UserNameRollingViewGroup userNameRollingViewGroup;

	[SerializeField]
	UIButton messageButton;

	[SerializeField]
	SendMessagePopUpView sendMessagePopUpView;

	/// <summary>
	/// Backing list for every table delegate; it stays empty, and the table shows no rows, until
	/// guild details load without error.
	/// </summary>
	List<LSHandler.GuildFriend> dataList = new List<LSHandler.GuildFriend>();

	/// <summary>
	/// Reads and writes LSUIHandler.Inst.sceneSortData.clubMine directly, so a sort chosen here is
	/// still there when this scene is built again.
	/// </summary>
	private int currentSorter {
		get { return LSUIHandler.Inst.sceneSortData.clubMine; }
		set { LSUIHandler.Inst.sceneSortData.clubMine = value; }
	}

	private FilterRightCheckButton.CheckBoxState currentSorterState {
		get { return LSUIHandler.Inst.sceneSortData.clubMineState; }
		set { LSUIHandler.Inst.sceneSortData.clubMineState = value; }
	}


	public FilterAndSorterPopup sortingPopupview;

	protected override void SceneInit() {
		base.SceneInit();
		SceneManager.Inst.SetBackButtonDelegate(() => {
			TouchBackButton(null);
		});
		sortingPopupview.SetConfirmButtonAction(TouchConfirmButton);
		CustomInit();
	}
	/// <summary>
	/// Once the base show animation finishes, this runs the club-menu check; ClubMenuLogic decides
	/// what that check does.
	/// </summary>
	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
		base.ShowAnimation(endOfShowAnimation, () => {
			ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene();
		});
	}

	/// <summary>
	/// The cell delegates are wired before any data arrives, so the first Reload after loading can
	/// call them.
	/// </summary>
	private void CustomInit() {
		ClubBoardNewImageView.gameObject.SetActive(false);
        membersTableView.makeCellDelegate = MakeCell;
        membersTableView.countOfCellDelegate = CountOfCell;
        membersTableView.selectCellDelegate = SelectCellDelegate;
		// The message button appears only when iGuildClass is 1 or 2 and the user has a guild
		// (uidGuild not 0); in every other case it is hidden.
		if(LSHandler.Inst.user.iGuildClass == 1 || LSHandler.Inst.user.iGuildClass == 2) {
			if(LSHandler.Inst.user.uidGuild != 0) {
				messageButton.gameObject.SetActive(true);
			} else {
			    messageButton.gameObject.SetActive(false);
			}
		} else {
			messageButton.gameObject.SetActive(false);
		}

		// With uidGuild 0 nothing is requested and the table stays empty. Otherwise the loading
		// view is shown here and hidden on both the success path and the error path below.
		if(LSHandler.Inst.user.uidGuild != 0) {
			SceneManager.Inst.ShowLoadingView();
			LSHandler.Inst.doGuildEnter((error) => {
				if(error == null) {
					LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, (obj) => {
		                SceneManager.Inst.HideLoadingView();
						// The club-point popup appears only when the user's guild points equal
						// ClubSetting's entry value and are positive; for example, 10 points
						// against an entry value of 10 shows it, while 0 against 0 does not.
						if(LSHandler.Inst.user.iGuildPoint == ClubSetting.Inst.ClubPoint_Enter && LSHandler.Inst.user.iGuildPoint > 0) {
			                clubPointPopupLogic.ShowPopUp((_) => {});
			            }
						// A null obj means the details loaded; a non-null obj is shown as alert
						// text, and dataList keeps its previous contents.
						if(obj == null) {
							makeDataList();
						} else {
							SSAlertView.ShowConfirmAlertView((string)obj);
						}
						Sorting(currentSorter, currentSorterState);
						membersTableView.Reload(true);
						userNameRollingViewGroup.StartAnimation(true);
						// An exception from the achievement unlock is caught and logged as a
						// warning, so it cannot stop the scene from finishing its setup.
						try {
							STUserPlatformService.UnlockingJoinClubAchievement();
						} catch {
							Debug.LogWarning("GameCenter Error");
						}
		            });
				} else {
					SceneManager.Inst.HideLoadingView();
					SSAlertView.ShowConfirmAlertView((string)error);
				}
			});
		}
	}

	/// <summary>
	/// Fills the info panel and takes the member list from guildInfoDetails keyed by the user's
	/// uidGuild, so it assumes that entry was loaded by doGuildInfoDetail.
	/// </summary>
	private void makeDataList() {
		clubInformation.setData(LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].guild);
		dataList = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].users;
		Sorting(currentSorter, currentSorterState);
	}

	/// <summary>
	/// Reuses a pooled cell named "ClubMemberTableViewCell" when there is one and instantiates the
	/// prefab otherwise. Every cell made is added to the name-rolling group, whose animation starts
	/// after loading.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index) {
        GameObject gameObject = null;
        gameObject = tableView.GetCellObjectInReusedPool("ClubMemberTableViewCell");
        if(gameObject == null) {
            gameObject = Instantiate(clubMemberTableVIewCellPrefab);
        }
 		gameObject.gameObject.GetComponent<ClubMemberTableViewCell>().setData(dataList[index], true);
		userNameRollingViewGroup.Add(gameObject);
        return gameObject;
    }

	int CountOfCell(UITableView tableView) {
        return dataList.Count;
    }

	/// <summary>
	/// Users whose iGuildClass is 1 or 2 get the guild-member view, which allows a message to that
	/// one member; everyone else gets the friend view. In both cases the back button is rebound so
	/// that it first closes this view.
	/// </summary>
	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell) { 
		if(LSHandler.Inst.user.iGuildClass == 1 || LSHandler.Inst.user.iGuildClass == 2) {
			userInformation.ShowGuildMemberInformation(dataList[index].info, SendMessagePopUpView.MessageTyep.ToOneGuildMember, UserInformation.ClubType.ClubInformation);
		} else {
			userInformation.ShowFriendInformation(dataList[index].info, UserInformation.ClubType.ClubInformation);
		}
		SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
	}

    /// <summary>
    /// Closes the member view and restores the default back behaviour that SelectCellDelegate
    /// replaced.
    /// </summary>
    private void HideUserInformationView() {
        userInformation.Hide(true);
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}

	/// <summary>
	/// When ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene returns true, that call has taken over
	/// and this method loads nothing itself.
	/// </summary>
	void TouchInformationButton(UIButton button) {
		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}

		LSUIHandler.Inst.boardType = ClubBoardLogic.SceneType.Board;
		SceneManager.Inst.LoadSceneAsync("ClubBoard");
	}

	void TouchRankRewardButton(UIButton button) {
        SceneManager.Inst.LoadSceneAsync("ClubRankReward");
    }
	
	void TouchLeftRoundButton(UIButton button) {
		if(ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene()) {
			return;
		}

		SceneManager.Inst.LoadSceneAsync("ClubManaging");
	}

	void TouchRightRoundButton(UIButton button) {
		ClubRankingLogic.TouchRankingButtonFromOtherScene();
	}

	void TouchSortButton(UIButton button) {
		sortingPopupview.ShowPopUp(0, currentSorter, currentSorterState);
	}

	/// <summary>
	/// Returns true when the user already has a guild. It then shows an "already joined" alert
	/// whose confirm action refreshes the guild details and, on success, calls
	/// BackSceneAsync_Fake(int.MaxValue, true) before loading ClubMine. It returns false, showing
	/// nothing, when uidGuild is 0, so the caller can carry on.
	/// </summary>
	public static bool CheckAndLoadClubMineFromOtherScene()
	{
		if (LSHandler.Inst.user.uidGuild != (long)0)
		{
			SSAlertView.ShowConfirmAlertView(UIText.CLUB_INFO_ALREADY_JOIN_MESSAGE, delegate
			{
				SceneManager.Inst.ShowLoadingView();
				LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, delegate(object obj)
				{
					SceneManager.Inst.HideLoadingView();
					if (obj == null)
					{
						SceneManager.Inst.BackSceneAsync_Fake(int.MaxValue, true);
						SceneManager.Inst.LoadSceneAsync("ClubMine");
					}
					else
					{
						SSAlertView.ShowConfirmAlertView((string)obj, null);
					}
				});
			});
			return true;
		}
		return false;
	}

	/// <summary>
	/// SSSortMagician builds the key array for the chosen sort type and direction, and SortMagic
	/// then reorders dataList through the ref parameter.
	/// </summary>
	private void Sorting(int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState)
	{
		string[] array = SSSortMagician.SortString(sortType, sorterButtonState);
		SSSortMagician.SortMagic(ref dataList, array);
	}

	void TouchMessageButton(UIButton button) {
		// With fewer than two entries in dataList (0 or 1), an alert is shown instead of the guild
		// message popup.
		if(dataList.Count < 2) {
			SSAlertView.ShowConfirmAlertView(UIText.SERVER_ERROR_GUILD_MESSAGE);
		} else {
			sendMessagePopUpView.Show(0, SendMessagePopUpView.MessageTyep.ToGuild);
		}
	}

	/// <summary>
	/// Called by the sort popup's confirm button. When neither the sort type nor its state has
	/// changed, it returns without sorting or reloading. Otherwise it stores both values in the
	/// shared sort data, re-sorts and reloads the table.
	/// </summary>
	void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {	
		if(sortType == currentSorter && sorterButtonState == currentSorterState) return;

		currentSorter = sortType;
		currentSorterState = sorterButtonState;
		Sorting(currentSorter, currentSorterState);
		membersTableView.Reload(true, true);
	}
}
