/*
 * Runs the servant change list screen. It builds the in-service rows from the ServantChange table,
 * narrows them by a saved filter bit mask, and feeds them to a table view whose cells call back
 * here when their change button is tapped. A tap is confirmed and sent to the server through
 * LSHandler. On success the server's reward list is split into the resulting servant uid and item
 * rewards, and a lazily created ServantChangePlayer animates them. Per-row material picks live in
 * LSUIHandler.Inst.dicSeletedServantChange and survive only a forward trip to the ReplaceServants
 * scene, together with the scroll offset.
 */
using System.Collections.Generic;
using static _Datatable;
using UnityEngine;

public class ServantChangeLogic : LSSceneLogic {

	[SerializeField] private UITableView servantChangeTableView;
	[SerializeField] private GameObject servantChangeTableVIewCellPrefab;
	[SerializeField] private UIButton filterButton;
	[SerializeField] private FilterAndSorterPopup filterAndSorterPopup;

	/// <summary>
	/// Created on the first successful change and reused afterwards; null until then.
	/// </summary>
	private ServantChangePlayer servantChangePlayer;
	private List<ServantChange> dataList = new List<ServantChange>();
	/// <summary>
	/// Subset of dataList that passes _filterState. The table view's count and cell data both index
	/// this list, so it must be rebuilt before any Reload after the filter changes.
	/// </summary>
	private List<ServantChange> _showDataList = new List<ServantChange>();
	/// <summary>
	/// Bit mask read back by SetUsedFilterState and written by SaveFilterState; 0 means no filter
	/// and leaves the filter button unselected.
	/// </summary>
	private int _filterState;

	protected override void SceneInit() {
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// The filter must be loaded before CustomInit, since FilteringList uses it to build the
		// visible rows.
		SetUsedFilterState(ref _filterState);		
		CustomInit();
		SetFilterButtonState();
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
		base.ShowAnimation(endOfShowAnimation, delegate() {

			// 이전에 머물렀던 스크롤 위치를 이어가기
			if(LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("ServantChange")) {
				// A saved offset exists only when the user left for ReplaceServants, so the list
				// returns to where it was instead of the top.
				servantChangeTableView.Reload(isInitPosition: false, isAnimation: true);
				servantChangeTableView.SetContentOffset(servantChangeTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY["ServantChange"]);
			} else {
				servantChangeTableView.Reload(isInitPosition: true, isAnimation: false);
			}
			
		});
	}

	protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation) {
		// Removing first keeps the later Add from meeting an existing key, and drops a stale
		// offset on every exit.
		LSUIHandler.Inst.dicTableViewPositionY.Remove("ServantChange");
		// 일시 저장할 씬일 경우에만
		if(SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next && SceneManager.Inst.nextSceneName == "ReplaceServants") {
			LSUIHandler.Inst.dicTableViewPositionY.Add("ServantChange", servantChangeTableView.GetContentOffset().y);
		} else {
			// 연출에서도 나온 게 아니면 원격 체크 리스트 삭제
			LSUIHandler.Inst.dicSeletedServantChange.Clear();
		}

		// The filter is saved on every exit, whichever scene comes next.
		SaveFilterState(_filterState);
		endOfHideAnimation();
	}
	
	private void makeDataList() {
		dataList.Clear();
		foreach(ServantChange data in Datatable.Inst.dtServantChange.Values) {
			// Only rows with OnService equal to 1 are listed; any other value hides the row.
			if(data.OnService == 1) dataList.Add(data);
		}
	}

    private void CustomInit(bool isInitPosition = false) {
		filterAndSorterPopup.SetConfirmButtonAction(TouchFilterAndSortPopupConfirmButton);

        makeDataList();
		FilteringList();

		// The delegates are set after the lists are built, so the first Reload in ShowAnimation
		// counts the filtered rows.
		servantChangeTableView.makeCellDelegate = MakeCell;
		servantChangeTableView.countOfCellDelegate = CountOfCell;
	}

	private void MakeServantChangePlayer(){
		if(servantChangePlayer != null) return;

		servantChangePlayer = Instantiate(Resources.Load<ServantChangePlayer>("prefab/animation/ServantChangePlayer")) as ServantChangePlayer;
		var prefabPos = servantChangePlayer.transform.localPosition;
		// The player is parented under _guideObject, keeping the prefab's x and y but with z
		// forced to -1100. It stays inactive until Play activates it.
		servantChangePlayer.transform.parent = _guideObject.transform;
		servantChangePlayer.transform.localPosition = new Vector3(prefabPos.x, prefabPos.y, -1100);
        servantChangePlayer.SetHideDelegate(delegate {
            HideServantChangePlayerDelegate();
        });
		servantChangePlayer.gameObject.SetActive(false);
	}

	private void HideServantChangePlayerDelegate() {
		// Runs when the player closes after its last reward. The back button is handed back and
		// the table reloads in place, so the used row shows that its selection was removed.
		LSUIHandler.Inst.fusionEndMateFlag = true;
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		servantChangeTableView.Reload(isInitPosition: false, isAnimation: false);
	}

	private void ServantChangePlayerBackButtonDelegate() {
		// Back presses during the animation go through Skip, which behaves like a tap on the
		// player.
		if(servantChangePlayer != null) servantChangePlayer.Skip();
	}

	private GameObject MakeCell(UITableView tableView, int index) {
		GameObject cell = null;
		// Only freshly instantiated cells get the change delegate; reused cells already carry it
		// from their first creation.
		cell = tableView.GetCellObjectInReusedPool(UIReusableCellType.ServantChangeCell.ToString());
		if(cell == null) {
			cell = Instantiate(servantChangeTableVIewCellPrefab);
			cell.gameObject.GetComponent<UITableViewServantChangeCell>().setChangeButtonDelegate(TouchChangeButtonDelegate);
		}

		// Data is set on every call, so a reused cell always shows the row at index.
		cell.gameObject.GetComponent<UITableViewServantChangeCell>().setData(_showDataList[index]);
		
		return cell;
	}

	private int CountOfCell(UITableView tableView) {
		return _showDataList.Count;
	}

	#region FilterAndSorter Button Action

	void SetFilterButtonState () {
		// default
		if (_filterState == 0) filterButton.isSelected = false; else filterButton.isSelected = true;
	}

	// servantChange를 필터링 해둔 리스트 작성
	void FilteringList () {

		_showDataList.Clear();

		// 필터 대상.
		foreach (var data in dataList) {

			// 필터
			if (FilterAndSorterPopup.CheckChangeTypeFilterBit(_filterState, data.FilterType)) {
				_showDataList.Add(data);
			}

		}
	}

	#endregion

	#region FilterAndSorter Popup Action

	void TouchFilterAndSortPopupConfirmButton (int filter, int sort, FilterRightCheckButton.CheckBoxState sortState) {
		// Confirming with the same filter does nothing, so the scroll position is kept; sort and
		// sortState are not used here.
		if (_filterState == filter) return;

		_filterState = filter;
		SetFilterButtonState();
		FilteringList();
		servantChangeTableView.Reload(isInitPosition: true, isAnimation: true);

	}

	#endregion

	private void TouchChangeButtonDelegate (int idServantChange) {
		
		// 어느 종류의 비석인가
		if (LSUIHandler.Inst.dicSeletedServantChange.ContainsKey(idServantChange) == false) return;

		// 선택한 서번트를 모았나
		long uidSelectedServant = LSUIHandler.Inst.dicSeletedServantChange[idServantChange];
		// If the selected uid is not among the owned servants, the tap is ignored without any
		// message.
		if (LSHandler.Inst.servants.ContainsKey(uidSelectedServant) == false) return;

		// 선택이 됐으면 그에 대한 서번트 아이디를 얻을 수 있다.
		int idSelectedServant = LSHandler.Inst.servants[uidSelectedServant].idServant;

		SSAlertView.ShowConfirmCancelAlertView(UIText.SERVANT_CHANGE_SELECT, delegate(UIAlertView obj) {

			// 서버에 변경 요청
			DoServantChange(idServantChange, uidSelectedServant, idSelectedServant);

		});
    }

	private void DoServantChange(int idServantChange, long uidSelectedServant, int idSelectedServant) {

		// The loading view is hidden at the start of the callback, on both success and failure.
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doServantChange(idServantChange, uidSelectedServant, delegate(object obj) {

			SceneManager.Inst.HideLoadingView();
			// A null result means success; anything else is cast to a string and shown as the
			// server's message.
			if(obj == null) {
				// 서버에서 성공적으로 수행했을 때
				LSUIHandler.Inst.dicSeletedServantChange.Remove(idServantChange);
				
				// Servant UID 받아옴
				// Servant UID만 받아오면 추출할 수 있는 형식임
				// 그러나 매번 뒤쳐지 걸 신경쓰는 것보다 리스트를 복제 후 삭제가 낫겠
				// 어차피 100개 넘지 않을 테니.
				long uidAfterServant = 0;

				// 복제한 리스트
				var clone = new List<LSHandler.Reward>(LSHandler.Inst.rewards);

				// Each RemoveAt(i--) steps the index back so the element shifted into slot i is
				// still checked. Rewards matching "Servant" with {0} give the new servant's uid
				// (the last match wins, and a failed parse leaves 0) and are dropped. Of the rest,
				// only those matching "Item" with {0, 1} stay and go to the player.
				for(int i = 0; i < clone.Count; i++) {
					if(LSHandler.isCorrectReward(clone[i], null, "Servant", new int[]{0})) {
						long.TryParse(clone[i].values[0], out uidAfterServant);
						// 보너스 보상이 아닌 원본 보상이 나올 때 and 타입을 찾았을 때
						// 원본 리스트에서 복제한 리스트에서 찾은 보상을 전부 지움
						clone.RemoveAt(i--);
					} else {
						if(!LSHandler.isCorrectReward(clone[i], null, "Item", new int[]{0, 1})) {
							// 서번트 보상이나 아이템 보상이 아니면 삭제
							clone.RemoveAt(i--);
						}
					}
				}

				// The change counter is bumped and uploaded with an empty callback, so its result
				// is not awaited.
				LSHandler.Inst.clientData.ServantChange_AccumulateCount++;
				LSHandler.Inst.doClientDataSet(delegate(object callback) {});
				
				// ServantChangePlayer 만들기
				MakeServantChangePlayer();
				
				// 비석 연출을 돌림.
				servantChangePlayer.Play(idSelectedServant, uidAfterServant, clone);
				// 뒤로 가기 사용 중지
				SceneManager.Inst.SetBackButtonDelegate(ServantChangePlayerBackButtonDelegate);

			} else {
				// 서버에서 알림 메세지를 띄워준 경우
				// 해당 알림 메세지를 띄워줌
				SSAlertView.ShowConfirmAlertView((string)obj);
			}
		});
	}
	
	#region - Touch Event

	private void TouchBackButton (UIButton button) {
		SceneManager.Inst.BackSceneAsync(1);
	}

	private void TouchFilterButton (UIButton button) {
		// The popup opens with the current mask and reports back through
		// TouchFilterAndSortPopupConfirmButton, wired in CustomInit.
		filterAndSorterPopup.ShowPopUp(_filterState);
	}
	
	private void TouchHelpButton (UIButton button) {
		// 튜토리얼
		if(TutorialManager.Inst) TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.ServantChangeHelp);
	}

	#endregion
}
