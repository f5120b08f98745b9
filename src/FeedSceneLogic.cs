using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

// Token: 0x020001E2 RID: 482
public class FeedSceneLogic : LSSceneLogic
{
	// Token: 0x17000332 RID: 818
	// (get) Token: 0x06000DE0 RID: 3552 RVA: 0x0004D039 File Offset: 0x0004B239
	private bool _isDeleteMode
	{
		get
		{
			return this.feedTableView.isMultipleSelection;
		}
	}

	// Token: 0x06000DE1 RID: 3553 RVA: 0x0004D048 File Offset: 0x0004B248
	protected override void SceneInit()
	{
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		LSUIHandler.Inst.feedData.addFeedDelegate = new LSUIHandler.FeedData.AddFeedDelegateMethod(this.AddFeed);
		LSUIHandler.Inst.feedData.removeFeedDelegate = new LSUIHandler.FeedData.RemoveFeedDelegateMethod(this.OnRemoveFeed);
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
		base.InvokeRepeating("UpdateFeedCountImageLabel", 0f, 1f);
		if (TutorialManager.Inst)
		{
			TopBar.Inst.ShowAnimation(true, 0.3f);
			BottomBar.Inst.ShowAnimation(true, 0.3f);
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.StudentCouncilPoint);
		}
		Mate.Inst.mateslice.ShowMateSlice();
	}

	// Token: 0x06000DE2 RID: 3554 RVA: 0x0004D16A File Offset: 0x0004B36A
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, delegate()
		{
			this.feedTableView.Reload(true, false);
			this.userNameRollingViewGroup.StartAnimation(false);
		});
	}

	// Token: 0x06000DE3 RID: 3555 RVA: 0x0004D188 File Offset: 0x0004B388
	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		Mate.Inst.mateslice.HideMateSlice();
		this.SaveFilterState(this._filterState);
		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
	}

	// Token: 0x06000DE4 RID: 3556 RVA: 0x0004D1A8 File Offset: 0x0004B3A8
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

	// Token: 0x06000DE5 RID: 3557 RVA: 0x0004D2C4 File Offset: 0x0004B4C4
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

	// Token: 0x06000DE6 RID: 3558 RVA: 0x0004D444 File Offset: 0x0004B644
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
		this.feedCountImageLabel.text = string.Format("{0}/{1}", LSHandler.Inst.UseableFeedCount(), LSHandler.Inst.user.FeedMaxCount);
	}

	// Token: 0x06000DE7 RID: 3559 RVA: 0x0004D4C8 File Offset: 0x0004B6C8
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

	// Token: 0x06000DE8 RID: 3560 RVA: 0x0004D588 File Offset: 0x0004B788
	private void RemoveUnusedFriendFeed()
	{
		List<long> list = new List<long>();
		for (int i = 0; i < this._feedList.Count; i++)
		{
			if (this._feedList [i].iStart <= LSHandler.Inst.serverTime) {
				if (this._feedList [i].isExpired) {
					try {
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
					if (this._feedList[i].uidBattle != 0L && !LSHandler.Inst.battles.ContainsKey((long)this._feedList[i].uidBattle) && ((LSHandler.FeedBattle)this._feedList[i]).enemyType == (int)EnemyType.Exceptional)
					{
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
			LSHandler.Inst.doFeedRemove(list.ToArray(), delegate(object dofeedRewardResult)
			{
			});
		}
	}

	// Token: 0x06000DE9 RID: 3561 RVA: 0x0004D99C File Offset: 0x0004BB9C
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

	// Token: 0x06000DEA RID: 3562 RVA: 0x0004D9F3 File Offset: 0x0004BBF3
	private void OnRemoveFeed(long uidFeed)
	{
		this.RemoveFeed(uidFeed, true); 
	}

	// Token: 0x06000DEB RID: 3563 RVA: 0x0004DA02 File Offset: 0x0004BC02
	private void RemoveFeed(long uidFeed, bool isForce)
	{
		if (this._ableRemove || isForce)
		{
			this._removeList.Add(uidFeed);
		}
	}

	// Token: 0x06000DEC RID: 3564 RVA: 0x0004DA18 File Offset: 0x0004BC18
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

	// Token: 0x06000DED RID: 3565 RVA: 0x0004DA88 File Offset: 0x0004BC88
	private void RemoveCell()
	{

		if (this._removeList.Count != 0)
		{
			List<int> list = new List<int>();
			using (List<long>.Enumerator enumerator = this._removeList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					long uidFeed = enumerator.Current;

					int num = this._showFeedList.FindIndex(
						(LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
					if (num != -1)
					{
						list.Add(num);
					}
				}
			}
			using (List<long>.Enumerator enumerator2 = this._removeList.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					long uidFeed = enumerator2.Current;
					int num2 = this._feedList.FindIndex((LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
					if (num2 != -1)
					{
						this._feedList.RemoveAt(num2);
					}
					num2 = this._showFeedList.FindIndex(
						(LSHandler.Feed oneFeed) => oneFeed.uidFeed == uidFeed);
					if (num2 != -1)
					{
						this._showFeedList.RemoveAt(num2);
					}
				}
			}
			if (list.Count != 0)
			{
				this.feedTableView.RemoveCell(list.ToArray(), UITableView.UITableAnimationDirection.Bottom);
			}
		}
		this._removeList.Clear();
	}

	// Token: 0x06000DEE RID: 3566 RVA: 0x0004DB4C File Offset: 0x0004BD4C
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

	// Token: 0x06000DEF RID: 3567 RVA: 0x0004DBB8 File Offset: 0x0004BDB8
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
		gameObject.GetComponent<UITableViewFeedCell>().SetData(feed);
		this.userNameRollingViewGroup.Add(gameObject);
		return gameObject;
	}

	// Token: 0x06000DF0 RID: 3568 RVA: 0x0004DD54 File Offset: 0x0004BF54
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

	// Token: 0x06000DF1 RID: 3569 RVA: 0x0004DE60 File Offset: 0x0004C060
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

	// Token: 0x06000DF2 RID: 3570 RVA: 0x0004DF19 File Offset: 0x0004C119
	private void ResultFeedRewardAndFeedRemove(object result)
	{
		SceneManager.Inst.HideLoadingView();
		this._ableRemove = false;
		this.RemoveCell();
	}

	// Token: 0x06000DF3 RID: 3571 RVA: 0x0004DF38 File Offset: 0x0004C138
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

	// Token: 0x06000DF4 RID: 3572 RVA: 0x0004DF89 File Offset: 0x0004C189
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

	// Token: 0x06000DF5 RID: 3573 RVA: 0x0004DFD0 File Offset: 0x0004C1D0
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
			LSUIHandler.Inst.readyForBattleData.feedBattle = (feedBattle as LSHandler.FeedBattle);
			SceneManager.Inst.LoadSceneAsync("ReadyForBattle");
		}
	}

	// Token: 0x06000DF6 RID: 3574 RVA: 0x0004E01C File Offset: 0x0004C21C
	private void SelectFeedCustomPopup(LSHandler.FeedCustomPopup feedCustomPopup, int index)
	{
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

	// Token: 0x06000DF7 RID: 3575 RVA: 0x0004E084 File Offset: 0x0004C284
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

	// Token: 0x06000DF8 RID: 3576 RVA: 0x0004E0FE File Offset: 0x0004C2FE
	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	// Token: 0x06000DF9 RID: 3577 RVA: 0x0004E10C File Offset: 0x0004C30C
	private void TouchGetAllItemButton(UIButton button)
	{
		if (this._isDeleteMode)
		{
			return;
		}
		this.showReloadFlag = false;
		List<LSHandler.Feed> list = new List<LSHandler.Feed>();
		List<long> list2 = new List<long>();
		bool flag = false;
		for (int i = 0; i < this._feedList.Count; i++)
		{
			LSHandler.Feed feed = this._feedList[i];
			if (feed.isExpired || !LSHandler.Inst.feeds.ContainsKey(feed.uidFeed))
			{
				flag = true;
				this.RemoveFeed(feed.uidFeed, true);
			}
			else if (feed.idFeed == (int)ServerFeedType.Item || (feed.idFeed == (int)ServerFeedType.Battle && (((LSHandler.FeedBattle)feed).isNeedReward || (feed.idFeed == (int)ServerFeedType.Battle && ((LSHandler.FeedBattle)feed).isEndBeforeEnterFight))))
			{
				list.Add(feed);
				list2.Add(feed.uidFeed);
			}
		}
		if (list2.Count <= 0)
		{
			if (flag)
			{
				this.RemoveCell();
			}
			return;
		}
		SceneManager.Inst.ShowLoadingView(0.3f);
		this._ableRemove = true;
		LSHandler.Inst.doFeedReward(list2.ToArray(), delegate(object doFeedRewardResult)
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

	// Token: 0x06000DFA RID: 3578 RVA: 0x0004E205 File Offset: 0x0004C405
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

	// Token: 0x06000DFB RID: 3579 RVA: 0x0004E224 File Offset: 0x0004C424
	private void SetDeleteMode(UIButton button)
	{
		this.feedTableView.SetMultipleSelecttion(true);
		this.deleteModeImageView.StopAllAnimation(true);
		this.deleteModeImageView.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		button.isSelected = true;
	}

	// Token: 0x06000DFC RID: 3580 RVA: 0x0004E268 File Offset: 0x0004C468
	private void ChangeNormalMode(UIButton button)
	{
		int[] selectedCellIndexes = this.feedTableView.selectedCellIndexes;
		List<long> deleteFeeds = new List<long>();
		for (int i = 0; i < selectedCellIndexes.Length; i++)
		{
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

	// Token: 0x06000DFD RID: 3581 RVA: 0x0004E374 File Offset: 0x0004C574
	private void SetNormalMode(UIButton button)
	{
		this.feedTableView.SetMultipleSelecttion(false);
		this.deleteModeImageView.StopAllAnimation(true);
		this.deleteModeImageView.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		button.isSelected = false;
	}

	// Token: 0x06000DFE RID: 3582 RVA: 0x0004296A File Offset: 0x00040B6A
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

	// Token: 0x06000DFF RID: 3583 RVA: 0x0004E3B8 File Offset: 0x0004C5B8
	private void TouchFilterButton(UIButton button)
	{
		if (this._isDeleteMode)
		{
			return;
		}
		this.filterAndSorterPopup.ShowPopUp(this._filterState);
	}

	// Token: 0x06000E00 RID: 3584 RVA: 0x0004E3D4 File Offset: 0x0004C5D4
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

	// Token: 0x06000E01 RID: 3585 RVA: 0x0004E43A File Offset: 0x0004C63A
	private void TouchReloadButton(UIButton button)
	{
		AnimationEffect.PopupHideAnimation(this.reloadButton, null);
		this.MakeFeedData();
		this.feedTableView.Reload(true, true);
		this.userNameRollingViewGroup.StartAnimation(false);
	}

	// Token: 0x06000E02 RID: 3586 RVA: 0x0004E469 File Offset: 0x0004C669
	private void TouchGoSpotButton(UIButton button)
	{
		SceneManager.Inst.LoadSceneAsync("MapSpots");
	}

	
	[SerializeField]
	private UIButton filterButton;

	// Token: 0x04000E49 RID: 3657
	[SerializeField]
	private UITableView feedTableView;

	// Token: 0x04000E4A RID: 3658
	[SerializeField]
	private UIImageLabel feedCountImageLabel;

	// Token: 0x04000E4B RID: 3659
	[SerializeField]
	private GameObject feedItemPrefab;

	// Token: 0x04000E4C RID: 3660
	[SerializeField]
	private GameObject feedBattlePrefab;

	// Token: 0x04000E4D RID: 3661
	[SerializeField]
	private GameObject feedNoticePrefab;

	// Token: 0x04000E4E RID: 3662
	[SerializeField]
	private GameObject feedPopupPrefab;

	// Token: 0x04000E4F RID: 3663
	[SerializeField]
	private GameObject feedVideoADPrefab;

	// Token: 0x04000E50 RID: 3664
	[SerializeField]
	private GameObject feedGoodsPrefab;

	// Token: 0x04000E51 RID: 3665
	[SerializeField]
	private FilterAndSorterPopup filterAndSorterPopup;

	// Token: 0x04000E52 RID: 3666
	[SerializeField]
	private ItemPopupView itemPopupView;

	// Token: 0x04000E53 RID: 3667
	[SerializeField]
	private UIButton reloadButton;

	// Token: 0x04000E54 RID: 3668
	[SerializeField]
	private UIView emptyFeedView;

	// Token: 0x04000E55 RID: 3669
	[SerializeField]
	private UserNameRollingViewGroup userNameRollingViewGroup;

	// Token: 0x04000E56 RID: 3670
	[SerializeField]
	private UIImageView deleteModeImageView;

	// Token: 0x04000E57 RID: 3671
	private List<LSHandler.Feed> _feedList;

	// Token: 0x04000E58 RID: 3672
	private List<LSHandler.Feed> _showFeedList;

	// Token: 0x04000E59 RID: 3673
	private List<long> _removeList = new List<long>();

	// Token: 0x04000E5A RID: 3674
	private bool _ableRemove;

	// Token: 0x04000E5B RID: 3675
	private int _filterState;

	// Token: 0x04000E5C RID: 3676
	private Color feedCountNormalColor = new Color(1f, 1f, 1f, 1f);

	// Token: 0x04000E5D RID: 3677
	private Color feedCountOverColor = new Color(1f, 0f, 0f, 1f);

	// Token: 0x04000E5E RID: 3678
	private int _feedCount = -1;

	// Token: 0x04000E5F RID: 3679
	private bool showReloadFlag = true;



}
