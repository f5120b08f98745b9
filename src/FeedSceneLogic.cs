/*
 * Runs the feed list screen. On init it hooks callbacks into the shared feed data and battle
 * updates, builds a full feed list plus a filtered list that backs the table view, and polls the
 * usable feed count every second. Taps on cells are routed by feed type to server reward, remove
 * or open requests, or to other scenes and popups. Row removal is deferred: uids are queued
 * through RemoveFeed and later applied by RemoveCell, which is mostly called from server
 * callbacks. Leaving the scene unhooks the callbacks and saves the filter state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FeedSceneLogic : LSSceneLogic
{
	/// <summary>
	/// Mirrors the table's multiple-selection flag. While it is true, cell taps, the get-all button
	/// and the filter button do nothing.
	/// </summary>
	private bool _isDeleteMode
	{
		get
		{
			return this.feedTableView.isMultipleSelection;
		}
	}

	/// <summary>
	/// The filter state is restored before MakeFeedData because _showFeedList is built from it. The
	/// table delegates are set before ShowAnimation's callback calls Reload.
	/// </summary>
	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		LSUIHandler.Inst.feedData.addFeedDelegate = new LSUIHandler.FeedData.AddFeedDelegateMethod(this.AddFeed);
		LSUIHandler.Inst.feedData.removeFeedDelegate = new LSUIHandler.FeedData.RemoveFeedDelegateMethod(this.OnRemoveFeed);
		// Unsubscribed again in WillHideScene with an equal delegate, so each subscription is
		// removed when the scene hides.
		LSHandler.Inst.battles.OnUpdated += new Action<long, LSHandler.Battle>(this.OnUpdatedBattle);
		LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
		this.SetUsedFilterState(ref this._filterState);
		this.MakeFeedData();
		this.SetFilterButtonState();
		this.feedTableView.makeCellDelegate = new UITableView.MakeCellDelegateMethod(this.MakeCell);
		this.feedTableView.countOfCellDelegate = new UITableView.CountOfCellDelegateMethod(this.CountOfCell);
		this.feedTableView.selectCellDelegate = new UITableView.SelectCellDelegateMethod(this.SelectCell);
		this.filterAndSorterPopup.SetConfirmButtonAction(new Action<int, int, FilterRightCheckButton.CheckBoxState>(this.TouchFilterAndSortPopupConfirmButton));
		this.UpdateFeedCountImageLabel();
		// Unity calls the method by its name string, once now and then every second, so renaming
		// UpdateFeedCountImageLabel silently stops the polling.
		base.InvokeRepeating("UpdateFeedCountImageLabel", 0f, 1f);
		if (TutorialManager.Inst)
		{
			TopBar.Inst.ShowAnimation(true, 0.3f);
			BottomBar.Inst.ShowAnimation(true, 0.3f);
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
		}
		Mate.Inst.mateslice.ShowMateSlice();
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// The table reload and the name rolling start only once the base show animation has
		// finished.
		base.ShowAnimation(endOfShowAnimation, delegate()
		{
			this.feedTableView.Reload(true, false);
			this.userNameRollingViewGroup.StartAnimation(false);
		});
	}

	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		Mate.Inst.mateslice.HideMateSlice();
		// Saved here so the next SceneInit restores the same filter through SetUsedFilterState.
		this.SaveFilterState(this._filterState);
		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
	}

	/// <summary>
	/// Clears the feed hooks first. When the pending move is Back to ReadyForClubRaidBattle,
	/// Servants or CrystalCharge, it resets the team kind, starts loading Home instead and returns
	/// false rather than the base result.
	/// </summary>
	public override bool WillHideScene()
	{
		LSUIHandler.Inst.feedData.addFeedDelegate = null;
		LSUIHandler.Inst.feedData.removeFeedDelegate = null;
		LSHandler.Inst.battles.OnUpdated -= new Action<long, LSHandler.Battle>(this.OnUpdatedBattle);
		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back && SceneManager.Inst.nextSceneName == "ReadyForClubRaidBattle")
		{
			LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
			SceneManager.Inst.LoadSceneAsync("Home");
			return false;
		}
		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back && SceneManager.Inst.nextSceneName == "Servants")
		{
			LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
			SceneManager.Inst.LoadSceneAsync("Home");
			return false;
		}
		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back && SceneManager.Inst.nextSceneName == "CrystalCharge")
		{
			LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
			SceneManager.Inst.LoadSceneAsync("Home");
			return false;
		}
		return base.WillHideScene();
	}

	/// <summary>
	/// Records the previous count before reading the new one. The initial -1 means the first call
	/// only records a value. While the reload button is visible, no diff is computed. When the
	/// count changes (for example from 5 to 6), the usable feeds minus those already in _feedList,
	/// compared by the Feed type's equality, are each passed to AddFeed.
	/// </summary>
	private void UpdateFeedCount()
	{
		int feedCount = this._feedCount;
		this._feedCount = LSHandler.Inst.UseableFeedCount();
		if (this.reloadButton.gameObject.activeSelf)
		{
			return;
		}
		if (feedCount != -1 && feedCount != this._feedCount)
		{
			HashSet<LSHandler.Feed> hashSet = new HashSet<LSHandler.Feed>(LSUIHandler.Inst.feedData.UseableFeed());
			foreach (LSHandler.Feed item in this._feedList)
			{
				hashSet.Remove(item);
			}
			if (hashSet.Count > 0)
			{
				foreach (LSHandler.Feed feed in hashSet)
				{
					this.AddFeed(feed);
				}
			}
		}
	}

	private void UpdateFeedCountImageLabel()
	{
		this.UpdateFeedCount();
		if (LSHandler.Inst.user.isExceedFeed)
		{
			this.feedCountImageLabel.fontColor = this.feedCountOverColor;
		}
		else
		{
			this.feedCountImageLabel.fontColor = this.feedCountNormalColor;
		}
		// Shows usable and maximum counts, for example "12/30", in the over-limit colour when the
		// user's isExceedFeed is set.
		this.feedCountImageLabel.text = string.Format("{0}/{1}", LSHandler.Inst.UseableFeedCount(), LSHandler.Inst.user.FeedMaxCount);
	}

	/// <summary>
	/// Rebuilds _feedList from filter 0, the value used here to fetch the full list. Server-side
	/// removals are then sent for stale feeds. RemoveUnusedFeed prunes the list by ref and returns
	/// uids to claim in one batch whose result is ignored. _showFeedList is then derived from the
	/// pruned list with the current filter.
	/// </summary>
	private void MakeFeedData()
	{
		TutorialManager.CheckAndStartFeedScene();
		
		this._feedList = LSUIHandler.Inst.feedData.GetFeedList(0, null, false);
		
		this.RemoveUnusedFriendFeed();
		
		List<long> list = LSUIHandler.Inst.RemoveUnusedFeed(ref this._feedList);
		if (list.Count != 0)
		{
			LSHandler.Inst.doFeedReward(list.ToArray(), delegate(object doFeedRewardResult)
			{
			});
		}
		this._showFeedList = LSUIHandler.Inst.feedData.GetFeedList(this._filterState, this._feedList, false);
	}

	/// <summary>
	/// Only feeds whose iStart is not later than the server time are checked. The matching uids are
	/// sent in one remove request, but this method does not take them out of _feedList itself.
	/// </summary>
	private void RemoveUnusedFriendFeed()
	{
		List<long> list = new List<long>();
		for (int i = 0; i < this._feedList.Count; i++)
		{
			if (this._feedList [i].iStart <= LSHandler.Inst.serverTime) {
				if (this._feedList [i].isExpired) {
					try {
						// The hard cast throws for any feed that is not a FeedBattle, and the
						// catch below then handles it as a possible Custom Popup feed. An expired
						// battle is removed when its enemy is Irregular or its state is End.
						if (((LSHandler.FeedBattle)this._feedList [i]).enemyType == (int)EnemyType.Irregular) {
							list.Add (this._feedList [i].uidFeed);
						} else if (this._feedList [i].iState == (int)ServerFeedState.End) {				
							list.Add (this._feedList [i].uidFeed);
						}
					} catch {
						try {
							if (this._feedList [i].idFeed == (int)ServerFeedType.Custom) {
								LSHandler.FeedCustom feedCustom = (LSHandler.FeedCustom)this._feedList [i];
								if (feedCustom.customType == (int)CustomFeedType.Popup) {
									list.Add (this._feedList [i].uidFeed);
								}
							}
						} catch {
							Debug.LogError ("FriendFeedRemoveError");
						}
					}
				} else
				{
					// The && chain stops before the cast when uidBattle is 0 or the battle is
					// still held in LSHandler's battles. Only Exceptional enemies go on to the
					// sData checks.
					if (this._feedList[i].uidBattle != 0L && !LSHandler.Inst.battles.ContainsKey((long)this._feedList[i].uidBattle) && ((LSHandler.FeedBattle)this._feedList[i]).enemyType == (int)EnemyType.Exceptional)
					{
						// For "lesson" or "explore" feeds, both attack HP and enemy HP must be
						// above zero. For "friend" feeds, only attack HP above zero decides.
						if (this._feedList[i].sData.IndexOf("lesson") != -1 || this._feedList[i].sData.IndexOf("explore") != -1)
						{
							if (((LSHandler.FeedBattle)this._feedList[i]).iAttackHP > 0 && ((LSHandler.FeedBattle)this._feedList[i]).enemyCurrentHP > 0)
							{
								list.Add(this._feedList[i].uidFeed);
							}
						}
						else if (this._feedList[i].sData.IndexOf("friend") != -1 && ((LSHandler.FeedBattle)this._feedList[i]).iAttackHP > 0)
						{
							if (((LSHandler.FeedBattle)this._feedList[i]).enemyCurrentHP > 0)
							{
								list.Add(this._feedList[i].uidFeed);
							}
							else
							{
								list.Add(this._feedList[i].uidFeed);
							}
						}
					}
				}
			}
		}
		if (list.Count != 0)
		{
			// The callback ignores the result, so a failed request leaves no trace here.
			LSHandler.Inst.doFeedRemove(list.ToArray(), delegate(object dofeedRewardResult)
			{
			});
		}
	}

	/// <summary>
	/// Feeds whose sData contains "raid" or "members" never trigger the reload prompt. When
	/// showReloadFlag is false, the call only re-arms it, so one arriving feed is absorbed after
	/// get-all or delete. Otherwise the reload button pops up if hidden.
	/// </summary>
	private void AddFeed(LSHandler.Feed feed)
	{
		if (feed.sData.IndexOf ("raid") != -1) {
			return;
		}

		if (feed.sData.IndexOf ("members") != -1) {
			return;
		}

		if (this.showReloadFlag)
		{
			if (!this.reloadButton.gameObject.activeSelf)
			{
				AnimationEffect.PopupShowAnimation(this.reloadButton, null);
			}
		}
		else
		{
			this.showReloadFlag = true;
		}
	}

	private void OnRemoveFeed(long uidFeed)
	{
		this.RemoveFeed(uidFeed, true); 
	}

	/// <summary>
	/// Only queues the uid. Rows change when RemoveCell runs, and a uid may be queued more than
	/// once.
	/// </summary>
	private void RemoveFeed(long uidFeed, bool isForce)
	{
		if (this._ableRemove || isForce)
		{
			this._removeList.Add(uidFeed);
		}
	}

	/// <summary>
	/// Forwards every battle update to each visible battle cell. Cells without that component are
	/// skipped.
	/// </summary>
	private void OnUpdatedBattle(long uidBattle, LSHandler.Battle battle)
	{
		foreach (UITableView.CellInformation cellInformation in this.feedTableView.showCells)
		{
			UITableViewFeedBattleCell component = cellInformation.cellObject.GetComponent<UITableViewFeedBattleCell>();
			if (component != null)
			{
				component.UpdateBattle(uidBattle);
			}
		}
	}

	/// <summary>
	/// Applies the queued uids to both lists and animates the rows out, then empties the queue even
	/// if nothing matched.
	/// </summary>
	private void RemoveCell()
	{

		if (this._removeList.Count != 0)
		{
			// Row indexes are gathered before anything is removed, because each RemoveAt shifts
			// later items. For example, removing A and C from [A,B,C] must report rows 0 and 2,
			// not 0 and 1.
			List<int> list = new List<int>();
			foreach (long uidFeed in this._removeList)
			{
				int showIndex = this._showFeedList.FindIndex(
					(LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
				if (showIndex != -1)
				{
					list.Add(showIndex);
				}
			}
			foreach (long uidFeed in this._removeList)
			{
				int index = this._feedList.FindIndex((LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
				if (index != -1)
				{
					this._feedList.RemoveAt(index);
				}
				index = this._showFeedList.FindIndex(
					(LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
				if (index != -1)
				{
					this._showFeedList.RemoveAt(index);
				}
			}
			if (list.Count != 0)
			{
				this.feedTableView.RemoveCell(list.ToArray(), UITableView.UITableAnimationDirection.Bottom);
			}
		}
		this._removeList.Clear();
	}

	/// <summary>
	/// The empty view depends on the unfiltered _feedList, so a filter that hides every feed shows
	/// no empty view. The row count is the filtered count.
	/// </summary>
	private int CountOfCell(UITableView tableView)
	{
		
		if (this._feedList.Count == 0)
		{
			AnimationEffect.PopupShowAnimation(this.emptyFeedView, null);
		}
		else
		{
			this.emptyFeedView.gameObject.SetActive(false);
		}
		return this._showFeedList.Count;
	}

	/// <summary>
	/// First tries the table's reuse pool by cell name and instantiates the matching prefab only on
	/// a miss. In-app product custom feeds use the goods cell and prefab.
	/// </summary>
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject gameObject = null;
		LSHandler.Feed feed = this._showFeedList[index];
		switch (feed.idFeed)
		{
		case (int)ServerFeedType.Item:
			gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedItemCell");
			break;
		case (int)ServerFeedType.Battle:
			gameObject = tableView.GetCellObjectInReusedPool ("UITableViewFeedBattleCell");
			break;
		case (int)ServerFeedType.Notice:
			gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedNoticeCell");
			break;
		case (int)ServerFeedType.Goods:
			gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedGoodsCell");
			break;
		case (int)ServerFeedType.Custom:
		{
			LSHandler.FeedCustom feedCustom = (LSHandler.FeedCustom)feed;
			switch (feedCustom.customType)
			{
			case (int)CustomFeedType.Popup:
				gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedPopupCell");
				break;
			case (int)CustomFeedType.VideoAD:
				gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedVideoADCell");
				break;
			case (int)CustomFeedType.InAppProduct:
				gameObject = tableView.GetCellObjectInReusedPool("UITableViewFeedGoodsCell");
				break;
			}
			break;
		}
		}
		if (gameObject == null)
		{
			switch (feed.idFeed)
			{
			case (int)ServerFeedType.Item:
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedItemPrefab);
				break;
			case (int)ServerFeedType.Battle:
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedBattlePrefab);
				break;
			case (int)ServerFeedType.Notice:
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedNoticePrefab);
				break;
			case (int)ServerFeedType.Goods:
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedGoodsPrefab);
				break;
			case (int)ServerFeedType.Custom:
			{
				LSHandler.FeedCustom feedCustom = (LSHandler.FeedCustom)feed;
				switch (feedCustom.customType)
				{
				case (int)CustomFeedType.Popup:
					gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedPopupPrefab);
					break;
				case (int)CustomFeedType.VideoAD:
					gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedVideoADPrefab);
					break;
				case (int)CustomFeedType.InAppProduct:
					gameObject = UnityEngine.Object.Instantiate<GameObject>(this.feedGoodsPrefab);
					break;
				}
				break;
			}
			}
		}
		// Every feed cell type is set up through the shared UITableViewFeedCell component and
		// registered with the name rolling group.
		gameObject.GetComponent<UITableViewFeedCell>().SetData(feed);
		this.userNameRollingViewGroup.Add(gameObject);
		return gameObject;
	}

	/// <summary>
	/// A feed that is expired or no longer in LSHandler's feeds takes the removal path instead of
	/// its normal action.
	/// </summary>
	private void SelectCell(UITableView tableView, int index, UITableViewCell cell)
	{
		if (this._isDeleteMode)
		{
			return;
		}
		if (this._showFeedList[index].isExpired || !LSHandler.Inst.feeds.ContainsKey(this._showFeedList[index].uidFeed))
		{
			this.SelectFeedRemove(this._showFeedList[index], index);
			return;
		}
		LSHandler.Feed feed = this._showFeedList[index];
		switch (feed.idFeed)
		{
		case (int)ServerFeedType.Item:
		case (int)ServerFeedType.Notice:
		case (int)ServerFeedType.Goods:
			this.SelectFeedItemAndFeedNoticeAndGoods(this._showFeedList[index], index);
			break;
		case (int)ServerFeedType.Battle:
			this.SelectFeedBattle(this._showFeedList[index], index);
			break;
		case (int)ServerFeedType.Custom:
		{
			LSHandler.FeedCustom feedCustom = (LSHandler.FeedCustom)feed;
			switch (feedCustom.customType)
			{
			case (int)CustomFeedType.Popup:
				this.SelectFeedCustomPopup((LSHandler.FeedCustomPopup)feedCustom, index);
				break;
			case (int)CustomFeedType.VideoAD:
				this.SelectFeedVideoAD(this._showFeedList[index], index, cell);
				break;
			case (int)CustomFeedType.InAppProduct:
				this.SelectFeedItemInappProduct(this._showFeedList[index], index);
				break;
			}
			break;
		}
		}
	}

	/// <summary>
	/// When the server still holds the feed, an Exceptional battle is claimed with a reward request
	/// and anything else is removed. RemoveCell in the callback only acts on uids already in
	/// _removeList, and nothing in this branch queues this feed. When the server no longer holds
	/// it, the row is queued and removed at once.
	/// </summary>
	private void SelectFeedRemove(LSHandler.Feed feed, int index)
	{
		if (LSHandler.Inst.feeds.ContainsKey(feed.uidFeed))
		{
			this._ableRemove = true;
		
			SceneManager.Inst.ShowLoadingView(0.3f);
			if (feed.idFeed == (int)ServerFeedType.Battle && ((LSHandler.FeedBattle)feed).enemyType == (int)EnemyType.Exceptional)
			{
				LSHandler.Inst.doFeedReward(feed.uidFeed, new Action<object> (this.ResultFeedRewardAndFeedRemove));
			}
			else
			{
				
				LSHandler.Inst.doFeedRemove(feed.uidFeed, new Action<object> (this.ResultFeedRewardAndFeedRemove));
			}
		}
		else
		{
			this.RemoveFeed(feed.uidFeed, true);
			this.RemoveCell();
		}
	}

	private void ResultFeedRewardAndFeedRemove(object result)
	{
		SceneManager.Inst.HideLoadingView();
		this._ableRemove = false;
		this.RemoveCell();
	}

	/// <summary>
	/// A null result means success. A Notice whose type is "pack" shows the reward screen, and
	/// every other success shows the item popup. A non-null result is cast to string and shown as
	/// an alert.
	/// </summary>
	private void SelectFeedItemAndFeedNoticeAndGoods(LSHandler.Feed feed, int index)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		this._ableRemove = true;
		LSHandler.Inst.doFeedReward(feed.uidFeed, delegate(object doFeedRewardResult)
		{
			SceneManager.Inst.HideLoadingView();
			this._ableRemove = false;
			this.RemoveCell();
			if (doFeedRewardResult == null)
			{
				if (feed.idFeed == (int)ServerFeedType.Notice)
				{
					if (((LSHandler.FeedNotice)feed).type == "pack")
					{
						MonoSingle<DarkBravatiaRewardScreen>.mThis.Show(LSHandler.Inst.rewards, delegate ()
						{
						}, null);
					}
					else
					{
						this.itemPopupView.Show(LSHandler.Inst.rewards, false, true);
					}
				}
				else
				{
					this.itemPopupView.Show(LSHandler.Inst.rewards, false, true);
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)doFeedRewardResult, null);
			}
		});
	}

	/// <summary>
	/// If the error text equals either server text for an already-owned package, a follow-up remove
	/// request is sent. Only when that succeeds are queued rows removed and the table reloaded.
	/// </summary>
	private void SelectFeedItemInappProduct(LSHandler.Feed feed, int index)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		this._ableRemove = true;
		LSHandler.Inst.doFeedReward(feed.uidFeed, delegate(object doFeedRewardResult)
		{
			SceneManager.Inst.HideLoadingView();
			this._ableRemove = false;
			this.RemoveCell();
			if (doFeedRewardResult == null)
			{
				if (LSHandler.Inst.rewards != null)
				{
					this.itemPopupView.Show(LSHandler.Inst.rewards, false, true);
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)doFeedRewardResult, null);
				if (((string)doFeedRewardResult).Equals(DatatableManager.GetServerErrorText("INVALID_ALREADY_PACKAGESHOP")) || ((string)doFeedRewardResult).Equals(DatatableManager.GetServerErrorText("INVALID_ALREADY_LEVELUPPACK")))
				{
					SceneManager.Inst.ShowLoadingView(0.3f);
					this._ableRemove = true;
					LSHandler.Inst.doFeedRemove(feed.uidFeed, delegate(object doFeedRemoveResult)
					{
						SceneManager.Inst.HideLoadingView();
						this._ableRemove = false;
						if (doFeedRemoveResult == null)
						{
							this.RemoveCell();
							this.feedTableView.Reload(true, true);
						}
					});
				}
			}
		});
	}

	/// <summary>
	/// A battle feed in End state is opened on the server, and then every visible battle cell
	/// receives OpenFeed with this feed. Any other state hands the feed to ReadyForBattle and loads
	/// that scene.
	/// </summary>
	private void SelectFeedBattle(LSHandler.Feed feedBattle, int index)
	{
		if (feedBattle.iState == (int)ServerFeedState.End)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
			LSHandler.Inst.doFeedOpen(feedBattle.uidFeed, delegate(object doFeedOpenResult)
			{
				SceneManager.Inst.HideLoadingView();
				if (doFeedOpenResult == null)
				{
					foreach (UITableView.CellInformation cellInformation in this.feedTableView.showCells)
					{
						UITableViewFeedBattleCell component = cellInformation.cellObject.GetComponent<UITableViewFeedBattleCell>();
						if (component != null)
						{
							component.OpenFeed(feedBattle);
						}
					}
				}
				else
				{
					SSAlertView.ShowConfirmAlertView((string)doFeedOpenResult, null);
				}
			});
		}
		else
		{
			// The as-cast stores null if the feed is not a FeedBattle.
			LSUIHandler.Inst.readyForBattleData.feedBattle = (feedBattle as LSHandler.FeedBattle);
			SceneManager.Inst.LoadSceneAsync("ReadyForBattle");
		}
	}

	private void SelectFeedCustomPopup(LSHandler.FeedCustomPopup feedCustomPopup, int index)
	{
		// The uid is captured so the popup's close callback can check, after the fact, whether the
		// feed has left LSHandler's feeds.
		long uidFeed = feedCustomPopup.uidFeed;
		if (LSHandler.Inst.feeds.ContainsKey(uidFeed))
		{
			BottomBar.Inst.ShowHomePopup(feedCustomPopup.idPopup, delegate()
			{
				if (!LSHandler.Inst.feeds.ContainsKey(uidFeed))
				{
					this.RemoveCell(); 
				}
			});
		}
		else
		{
			this.RemoveCell();
		}
	}

	/// <summary>
	/// Needs the tapped cell to carry the video cell component. The feed is removed on the server
	/// first, and the ad runs only if that succeeds. The per-result callback plays the success or
	/// fail animation and continues through nextStep. The final callback hides loading, shows the
	/// outcome alert and applies queued removals.
	/// </summary>
	private void SelectFeedVideoAD(LSHandler.Feed feed, int index, UITableViewCell cell)
	{
		UITableViewFeedVideoADCell videoADCell = cell.GetComponent<UITableViewFeedVideoADCell>();
		if (videoADCell == null)
		{
			return;
		}
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFeedRemove(feed.uidFeed, delegate(object doFeedRemoveResult)
		{
			SceneManager.Inst.HideLoadingView();
			if (doFeedRemoveResult != null)
			{
				return;
			}
			
			SceneManager.Inst.ShowLoadingView(0.3f);
			FeedVideoADManager.Show(delegate(FeedVideoADManager.VideoErrorType errorType, Action nextStep)
			{
				if (errorType == FeedVideoADManager.VideoErrorType.NoError)
				{
					videoADCell.PlaySuccessAnimation(delegate
					{
						nextStep.Invoke();
					});
				}
				else
				{
					videoADCell.PlayFailAnimation(delegate
					{
						nextStep.Invoke();
					});
				}
			}, delegate(bool success)
			{
				SceneManager.Inst.HideLoadingView();
				if (success)
				{
					SSAlertView.ShowConfirmAlertView(UIText.FEED_VIDEOAD_SHOW_SUCCESS_TITLE, null);
				}
				else
				{
					SSAlertView.ShowConfirmAlertView(UIText.FEED_VIDEOAD_FAIL_TITLE, null);
				}
				this.RemoveCell();
			});
		});
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	/// <summary>
	/// Queues expired or server-unknown feeds for removal. It collects Item feeds, and Battle feeds
	/// that need a reward or ended before the fight, into one batch reward. For example, with
	/// [expired notice, item, battle needing no reward], only the item is claimed and the notice is
	/// queued.
	/// </summary>
	private void TouchGetAllItemButton(UIButton button)
	{
		if (this._isDeleteMode)
		{
			return;
		}
		this.showReloadFlag = false;
		List<LSHandler.Feed> list = new List<LSHandler.Feed>();
		List<long> rewardUids = new List<long>();
		bool removedAny = false;
		for (int i = 0; i < this._feedList.Count; i++)
		{
			LSHandler.Feed feed = this._feedList[i];
			if (feed.isExpired || !LSHandler.Inst.feeds.ContainsKey(feed.uidFeed))
			{
				removedAny = true;
				this.RemoveFeed(feed.uidFeed, true);
			}
			else if (feed.idFeed == (int)ServerFeedType.Item || (feed.idFeed == (int)ServerFeedType.Battle && (((LSHandler.FeedBattle)feed).isNeedReward || (feed.idFeed == (int)ServerFeedType.Battle && ((LSHandler.FeedBattle)feed).isEndBeforeEnterFight))))
			{
				list.Add(feed);
				rewardUids.Add(feed.uidFeed);
			}
		}
		// With nothing to claim, rows are removed only if something was queued, and no request is
		// sent.
		if (rewardUids.Count <= 0)
		{
			if (removedAny)
			{
				this.RemoveCell();
			}
			return;
		}
		SceneManager.Inst.ShowLoadingView(0.3f);
		this._ableRemove = true;
		LSHandler.Inst.doFeedReward(rewardUids.ToArray(), delegate(object doFeedRewardResult)
		{
			SceneManager.Inst.HideLoadingView();
			this._ableRemove = false;
			this.RemoveCell();
			if (doFeedRewardResult == null)
			{
				this.itemPopupView.Show(LSHandler.Inst.rewards, false, true);
			}
			else
			{
				SSAlertView.ShowConfirmAlertView((string)doFeedRewardResult, null);
			}
		});
	}

	private void TouchDeleteMode(UIButton button)
	{
		if (this._isDeleteMode)
		{
			this.ChangeNormalMode(button);
		}
		else
		{
			this.SetDeleteMode(button);
		}
	}

	/// <summary>
	/// Turns on multiple selection and fades the delete overlay to 0.9 alpha over 0.3 seconds.
	/// </summary>
	private void SetDeleteMode(UIButton button)
	{
		this.feedTableView.SetMultipleSelecttion(true);
		this.deleteModeImageView.StopAllAnimation(true);
		this.deleteModeImageView.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		button.isSelected = true;
	}

	/// <summary>
	/// Of the selected rows, only battle feeds with Irregular or Intruder enemies are deleted, and
	/// other selections are dropped. With none left, it leaves delete mode at once. Otherwise it
	/// asks for confirmation with the count, and both answers leave delete mode.
	/// </summary>
	private void ChangeNormalMode(UIButton button)
	{
		int[] selectedCellIndexes = this.feedTableView.selectedCellIndexes;
		List<long> deleteFeeds = new List<long>();
		for (int i = 0; i < selectedCellIndexes.Length; i++)
		{
			// Selected indexes refer to rows of _showFeedList, the list that backs the table.
			LSHandler.FeedBattle feedBattle = this._showFeedList[selectedCellIndexes[i]] as LSHandler.FeedBattle;
			if (feedBattle != null)
			{
				if (feedBattle.enemyType == (int)EnemyType.Irregular || feedBattle.enemyType == (int)EnemyType.Intruder)
				{
					deleteFeeds.Add(feedBattle.uidFeed);
				}
			}
		}
		if (deleteFeeds.Count <= 0)
		{
			this.SetNormalMode(button);
			return;
		}
		this.showReloadFlag = false;
		string message = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.FEED_SELECTED_REMOVE_MESSAGE), new object[]
		{
			deleteFeeds.Count
		});
		SSAlertView.ShowConfirmCancelAlertView(message, delegate(UIAlertView alertView)
		{
			this.SetNormalMode(button);
			SceneManager.Inst.ShowLoadingView(0.3f);
			this._ableRemove = true;
			LSHandler.Inst.doFeedRemove(deleteFeeds.ToArray(), delegate(object doFeedRemoveResult)
			{
				SceneManager.Inst.HideLoadingView();
				this._ableRemove = false;
				this.RemoveCell();
			});
		}, delegate(UIAlertView alertView)
		{
			this.SetNormalMode(button);
		});
	}

	private void SetNormalMode(UIButton button)
	{
		this.feedTableView.SetMultipleSelecttion(false);
		this.deleteModeImageView.StopAllAnimation(true);
		this.deleteModeImageView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		button.isSelected = false;
	}

	/// <summary>
	/// The button shows as selected for any filter other than 0.
	/// </summary>
	private void SetFilterButtonState()
	{
		if (this._filterState == 0)
		{
			this.filterButton.isSelected = false;
		}
		else
		{
			this.filterButton.isSelected = true;
		}
	}

	private void TouchFilterButton(UIButton button)
	{
		if (this._isDeleteMode)
		{
			return;
		}
		this.filterAndSorterPopup.ShowPopUp(this._filterState);
	}

	/// <summary>
	/// The sort arguments are not used. Choosing the current filter again changes nothing.
	/// Otherwise the shown list is rebuilt from _feedList and the table reloads.
	/// </summary>
	private void TouchFilterAndSortPopupConfirmButton(int filter, int sort, FilterRightCheckButton.CheckBoxState sortState)
	{
		if (this._filterState == filter)
		{
			return;
		}
		this._filterState = filter;
		this._showFeedList = LSUIHandler.Inst.feedData.GetFeedList(this._filterState, this._feedList, false);
		this.SetFilterButtonState();
		this.feedTableView.Reload(true, true);
		this.userNameRollingViewGroup.StartAnimation(false);
	}

	/// <summary>
	/// Hides the reload prompt and rebuilds both lists from the shared feed data before reloading.
	/// </summary>
	private void TouchReloadButton(UIButton button)
	{
		AnimationEffect.PopupHideAnimation(this.reloadButton, null);
		this.MakeFeedData();
		this.feedTableView.Reload(true, true);
		this.userNameRollingViewGroup.StartAnimation(false);
	}

	private void TouchGoSpotButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("MapSpots");
	}

	
	[SerializeField]
	private UIButton filterButton;

	[SerializeField]
	private UITableView feedTableView;

	[SerializeField]
	private UIImageLabel feedCountImageLabel;

	[SerializeField]
	private GameObject feedItemPrefab;

	[SerializeField]
	private GameObject feedBattlePrefab;

	[SerializeField]
	private GameObject feedNoticePrefab;

	[SerializeField]
	private GameObject feedPopupPrefab;

	[SerializeField]
	private GameObject feedVideoADPrefab;

	[SerializeField]
	private GameObject feedGoodsPrefab;

	[SerializeField]
	private FilterAndSorterPopup filterAndSorterPopup;

	[SerializeField]
	private ItemPopupView itemPopupView;

	[SerializeField]
	private UIButton reloadButton;

	[SerializeField]
	private UIView emptyFeedView;

	[SerializeField]
	private UserNameRollingViewGroup userNameRollingViewGroup;

	[SerializeField]
	private UIImageView deleteModeImageView;

	/// <summary>
	/// Every feed kept after pruning in MakeFeedData. The empty view and get-all work on this list.
	/// </summary>
	private List<LSHandler.Feed> _feedList;

	/// <summary>
	/// The filtered subset of _feedList. Its indexes are the table's row indexes.
	/// </summary>
	private List<LSHandler.Feed> _showFeedList;

	/// <summary>
	/// Uids waiting for RemoveCell to take them out of both lists and the table.
	/// </summary>
	private List<long> _removeList = new List<long>();

	/// <summary>
	/// Set while a reward or remove request is pending and cleared in its callback. RemoveFeed also
	/// queues when it is set.
	/// </summary>
	private bool _ableRemove;

	private int _filterState;

	private Color feedCountNormalColor = new Color(1f, 1f, 1f, 1f);

	private Color feedCountOverColor = new Color(1f, 0f, 0f, 1f);

	/// <summary>
	/// The -1 sentinel makes the first UpdateFeedCount call record the count without diffing.
	/// </summary>
	private int _feedCount = -1;

	/// <summary>
	/// When false, the next AddFeed call only sets it back to true instead of showing the reload
	/// button.
	/// </summary>
	private bool showReloadFlag = true;



}
