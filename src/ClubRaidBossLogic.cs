/*
 * Lists club raid boss feeds under three tabs (not joined, joined, cleared) in one table view.
 * MakeFeedData sorts the boss feed list into three lists, and tapType picks which one MakeCell,
 * CountOfCell and SelectCell read, so the lists must be rebuilt before each Reload. The chosen tab
 * comes from LSUIHandler on init and is saved back in WillHideScene only when the next scene is
 * ReadyForClubRaidBattle, so returning from a battle restores it. Selecting a row stores its feed
 * and opens the battle-ready scene, and the get-all button claims rewards for every cleared feed
 * at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClubRaidBossLogic : LSSceneLogic {
	[SerializeField]
    UITableView raidBossNewTableView;

	[SerializeField] UITableView raidBossPartTableView;
    [SerializeField] UITableView raidBossClearTableView;
    [SerializeField] GameObject raidBossTableViewPrefab;
	/// <summary>
	/// Badge objects indexed like TapType: 0 for UnPart, 1 for Part, 2 for Clear; each is turned on
	/// while its list has entries.
	/// </summary>
	[SerializeField] List<GameObject> exclamationMarkList = new List<GameObject>();
	[SerializeField] List<ServantThumbnail> dailyBuffServantThumbnailList;

	List<LSHandler.Feed> _feedList;
	List<LSHandler.Feed> _showFeedList = new List<LSHandler.Feed>();
	List<LSHandler.Feed> _UnPartList = new List<LSHandler.Feed>();
	List<LSHandler.Feed> _PartList = new List<LSHandler.Feed>();
	List<LSHandler.Feed> _ClearList = new List<LSHandler.Feed>();

	public enum TapType : int {
		UnPart = 0,
		Part = 1,
		Clear = 2,
	}
	TapType tapType;

	[SerializeField]
	TapButtons tapButtons;

	[SerializeField]
	ItemPopupView itemPopupView;

	[SerializeField]
	UIButton getAllButton;

	protected override void SceneInit() {
		base.SceneInit();
		// Each saved tab value maps to one TapButtons call: UnPart to ShowCommonTap, Part to
		// ShowSoundTap, Clear to ShowPushTap.
		tapType = LSUIHandler.Inst.raidBossTapType;

		if (tapType == TapType.UnPart) {
			tapButtons.ShowCommonTap();
		} else if (tapType == TapType.Part) {
			tapButtons.ShowSoundTap();
		} else if (tapType == TapType.Clear) {
			tapButtons.ShowPushTap();
		}

		LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, (obj) => {
			SceneManager.Inst.HideLoadingView();
		});

		// CustomInit runs before the table delegates are assigned; the table is reloaded again
		// further down, after they are set.
		CustomInit();
		raidBossNewTableView.makeCellDelegate = MakeCell;
        raidBossNewTableView.countOfCellDelegate = CountOfCell;
        raidBossNewTableView.selectCellDelegate = SelectCell;
		tapButtons.SetTapButtonDelegate(TapButtonAction);

		// Builds the distinct servant typeIDs the user owns, so that a daily-buff servant can be
		// flagged when no owned servant shares its type.
		typeIDList.Clear();
		foreach (int uid in LSHandler.Inst.servants.Keys)
		{
			if (typeIDList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.servants[uid].idServant].typeID))
				continue;

			typeIDList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[uid].idServant].typeID);
		}
		// When any daily buff exists, the first three entries fill the three thumbnails. The flag
		// passed is true when that buff servant's typeID is not in typeIDList.
		if (LSHandler.Inst.dailyBuff.Count != 0)
		{
			dailyBuffServantThumbnailList[0].GetComponent<ServantThumbnail>().setTodayDailyBuffServantData(LSHandler.Inst.dailyBuff[0], !typeIDList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[0]].typeID));
			dailyBuffServantThumbnailList[1].GetComponent<ServantThumbnail>().setTodayDailyBuffServantData(LSHandler.Inst.dailyBuff[1], !typeIDList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[1]].typeID));
			dailyBuffServantThumbnailList[2].GetComponent<ServantThumbnail>().setTodayDailyBuffServantData(LSHandler.Inst.dailyBuff[2], !typeIDList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.dailyBuff[2]].typeID));
		}

		// Clears the servant team and servant scene data and the raid edit flag.
		LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
		LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
		LSUIHandler.Inst.raidEditFlag = false;

		raidBossNewTableView.Reload(true, true);
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

		if(TutorialManager.Inst) {
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
		}
	}

	/// <summary>
	/// Saves the current tab only when heading into ReadyForClubRaidBattle; any other exit resets
	/// it to UnPart. A get-all button left at alpha 0 is also deactivated here.
	/// </summary>
	public override bool WillHideScene() {
		if(SceneManager.Inst.nextSceneName == "ReadyForClubRaidBattle") {
			LSUIHandler.Inst.raidBossTapType = tapType;
		} else {
			LSUIHandler.Inst.raidBossTapType = TapType.UnPart;
		}

		if(getAllButton.alpha == 0) {
			getAllButton.gameObject.SetActive(false);
		}
		return true;
	}

	/// <summary>
	/// Indexes 0 to 2 map to the TapType values of the same number. Any other index keeps the
	/// current tab but still rebuilds and reloads.
	/// </summary>
	void TapButtonAction(int index) {
		switch (index) {
			case 0:
				tapType = TapType.UnPart;
				break;
			case 1:
				tapType = TapType.Part;
				break;
			case 2:
				tapType = TapType.Clear;
				break;
		}
		CustomInit();
	}

	void CustomInit() {
		MakeFeedData();
		raidBossNewTableView.Reload(true, true);
	}

	/// <summary>
	/// All three lists are cleared and rebuilt from scratch on each call. The "raid" and "members"
	/// checks on sData are independent, so a feed whose sData contains both words is classified by
	/// each block.
	/// </summary>
	void MakeFeedData() {
		_ClearList.Clear();
		_UnPartList.Clear();
		_PartList.Clear();
		_feedList = LSUIHandler.Inst.feedData.GetBossFeedList(0, null);	
		_showFeedList.Clear();

		foreach (LSHandler.Feed feed in _feedList)
		{
			if (feed.sData.IndexOf("raid") != -1)
			{
				// An ended or expired raid feed goes to Clear only when its iCount is not "0" and
				// it is a battle feed whose enemy HP is below 1. An active raid feed goes to
				// UnPart when iCount is "0" and to Part otherwise.
				if (feed.iState == (int)ServerFeedState.End || feed.isExpired)
				{
					if (GetSData("iCount", feed) != "0")
					{
						if (feed.idFeed == (int)ServerFeedType.Battle && (feed as LSHandler.FeedBattle).enemyCurrentHP < 1)
							_ClearList.Add(feed);
					}
				}
				else
				{
					if (GetSData("iCount", feed) == "0")
						_UnPartList.Add(feed);
					else
						_PartList.Add(feed);
				}
			}
			if (feed.sData.IndexOf("members") != -1)
			{
				if (feed.iState == (int)ServerFeedState.End || feed.isExpired)
				{
					if (GetSData("iCount", feed) != "0")
						_ClearList.Add(feed);
				}
				else
				{
					if (GetSData("iCount", feed) == "0")
					{
						long iExpire = feed.iExpire;
						// The time left is clamped at 0, treated as milliseconds and divided by
						// 1000. An unjoined members feed is listed only once those seconds are at
						// most RaidBattleExpireSec minus RaidBattleBroadcastDelaySec. For example,
						// with 3600 and 600, a feed with 3200 s left is held back and one with
						// 3000 s left is listed.
						long expireMilliSeconds = (long)Mathf.Max(0f, iExpire - LSHandler.Inst.serverTime);
						long num = expireMilliSeconds / 1000;
						if (num <= GameSetting.Inst.RaidBattleExpireSec - GameSetting.Inst.RaidBattleBroadcastDelaySec)
						{
							_UnPartList.Add(feed);
						}
					}
					else
						_PartList.Add(feed);
				}
			}
		}

		// The get-all button is shown, with alpha reset to 1, only when there is something to
		// claim.
		if(_ClearList.Count > 0) {
			getAllButton.alpha = 1;
			getAllButton.gameObject.SetActive(true);
		} else {
			getAllButton.gameObject.SetActive(false);
		}

		if(_UnPartList.Count > 0) {
			exclamationMarkList[0].SetActive(true);
		} else {
			exclamationMarkList[0].SetActive(false);
		}

		if(_PartList.Count > 0) {
			exclamationMarkList[1].SetActive(true);
		} else {
			exclamationMarkList[1].SetActive(false);
		}

		if(_ClearList.Count > 0) {
			exclamationMarkList[2].SetActive(true);
		} else {
			exclamationMarkList[2].SetActive(false);
		}
	}

	/// <summary>
	/// Decodes the feed's JSON sData on every call and returns the value stored under key as a
	/// string, which callers compare with "0".
	/// </summary>
	private string GetSData(string key, LSHandler.Feed feed)
	{
		return (AL.Util.JsonDecode(feed.sData) as IDictionary)[key].ToString();
	}

	List<int> typeIDList = new List<int>();

	/// <summary>
	/// Reuses a pooled "UITableViewRaidBossListCell" when there is one, then fills it from the list
	/// of the current tab at the same index that CountOfCell counted.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index) {
        GameObject gameObject = null;
        gameObject = tableView.GetCellObjectInReusedPool("UITableViewRaidBossListCell");
        if(gameObject == null) {
            gameObject = Instantiate(raidBossTableViewPrefab);
        }
		
		switch (tapType) {
			case TapType.UnPart: 
				tapType = TapType.UnPart;
				gameObject.GetComponent<UITableViewRaidBossListCell>().SetData(_UnPartList[index]);
				break;
			case TapType.Part: 
				tapType = TapType.Part;
				gameObject.GetComponent<UITableViewRaidBossListCell>().SetData(_PartList[index]);
				break;
			case TapType.Clear: 
				tapType = TapType.Clear;
				gameObject.GetComponent<UITableViewRaidBossListCell>().SetData(_ClearList[index]);
				break;
		}
        return gameObject;
    }

    /// <summary>
    /// Opens the battle-ready scene for the row's feed from the current tab's list, then refreshes
    /// the get-all button from the Clear list.
    /// </summary>
    void SelectCell(UITableView tableView, int index, UITableViewCell cell) {
		switch (tapType) {
			case TapType.UnPart :
				SelectFeedBattle(_UnPartList[index], index);		
				break;
			case TapType.Part : 
				SelectFeedBattle(_PartList[index], index);		
				break;
			case TapType.Clear :
				SelectFeedBattle(_ClearList[index], index);		
				break;
		}

		if(_ClearList.Count > 0) {
			getAllButton.alpha = 1;
			getAllButton.gameObject.SetActive(true);
		} else {
			getAllButton.gameObject.SetActive(false);
		}
	}

	private void SelectFeedBattle(LSHandler.Feed feedBattle, int index){

		// The as cast stores null when the selected feed is not a FeedBattle.
		LSUIHandler.Inst.readyForBattleData.feedBattle = feedBattle as LSHandler.FeedBattle;
		SceneManager.Inst.LoadSceneAsync("ReadyForClubRaidBattle");
	}

    /// <summary>
    /// Returns 0 for any tapType outside the three known tabs.
    /// </summary>
    int CountOfCell(UITableView tableView) {
		switch (tapType) {
			case TapType.UnPart : 
				return _UnPartList.Count;
			case TapType.Part : 
				return _PartList.Count;
			case TapType.Clear :
				return _ClearList.Count;
		}
		return 0;
    }

	void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}

	void TouchRaidSummonButton(UIButton button) {
		SceneManager.Inst.LoadSceneAsync("ClubRaidSummon");
	}

	void TouchGetAllItemButton() {
		List<LSHandler.Feed> observerFeedList = new List<LSHandler.Feed>();
		List<long> uidFeedList = new List<long>();
		// Collects the uidFeed of every cleared feed; with none, it returns before any request is
		// made.
		for(int i = 0; i < _ClearList.Count; ++i) {
			LSHandler.Feed feed = _ClearList[i];
			observerFeedList.Add(feed);
			uidFeedList.Add(feed.uidFeed);
		}

		if(uidFeedList.Count <= 0) return;

		SceneManager.Inst.ShowLoadingView();
        // The lists are rebuilt whether or not the reward call succeeds. A null result shows
        // LSHandler's rewards in the item popup, and anything else is shown as alert text.
        LSHandler.Inst.doFeedReward(uidFeedList.ToArray(), (doFeedRewardResult) => {
			SceneManager.Inst.HideLoadingView();
			CustomInit();
            if(doFeedRewardResult == null) {
				itemPopupView.Show(LSHandler.Inst.rewards);
            } else {
                SSAlertView.ShowConfirmAlertView((string)doFeedRewardResult);
            }
        });
	}
}
