/*
 * Runs the screen where the player picks servants to convert into altar energy. It builds a list
 * of owned servants from the global servant store, then narrows it into the displayed list in a
 * fixed order: filter bits, sorting, then name search. Touching a row either toggles the card's
 * selection or, in lock mode, toggles its lock. Each toggle updates a running energy projection
 * and the preview gauges. The charge button confirms the selected card IDs with the server through
 * doAltarDevote. Filter, lock-filter and search state are restored on init and saved before
 * leaving, and the sort choice lives in the shared sceneSortData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChargeLogic : LSSceneLogic {
	[SerializeField] UITableView selectTableView;
	[SerializeField] GameObject servantsTableVIewCellPrefab;
	[SerializeField] UILabel chargeRateLabel;
	[SerializeField] Gauge[] currentChargeGauges;
	[SerializeField] Gauge[] addChargeGauges;
	[SerializeField] UIButton lockButton;
	[SerializeField] UIButton lockFilterButton;
	[SerializeField] UIImageView lockImage;
	[SerializeField] FilterAndSorterPopup sortPopup;
	[SerializeField] UIButton chargeButton;
	[SerializeField] ServantsPopupLogic servantsPopupLogic;
	[SerializeField] UIButton filterButton;
	[SerializeField] UIView inputView;
	[SerializeField] ScrollableLabelView inputLabelView;

	/// <summary>
	/// dataList holds every eligible servant, _showDataList is the narrowed subset the table
	/// indexes by row, and dicSelectingCard maps each selected card ID to its current row index.
	/// </summary>
	List<ServantsInfo> dataList = new List<ServantsInfo>();
	List<ServantsInfo> _showDataList = new List<ServantsInfo>();
	Dictionary<long, int> dicSelectingCard = new Dictionary<long, int>();

	/// <summary>
	/// Counts selected cards whose Card_Rarity is above 2; when nonzero, the charge confirmation
	/// gets an extra warning prefix.
	/// </summary>
	int rareCardCountInSelectingCardList = 0;

	/// <summary>
	/// Starts at the user's current altar energy and is raised or lowered as cards are selected or
	/// deselected, giving the projected energy after charging.
	/// </summary>
	int TotalTSEnergy = 0;

	/// <summary>
	/// Filter bit mask, where 0 means no filter is set; SetFilterButtonState relies on that.
	/// </summary>
	int filterState = 0;

	string searchText = string.Empty;

	/// <summary>
	/// Stored on LSUIHandler's shared sort data rather than in this scene, so the chosen sort
	/// carries across scene loads.
	/// </summary>
	int currentSorter {
		get {
			return LSUIHandler.Inst.sceneSortData.charge;
		}
		set {
			LSUIHandler.Inst.sceneSortData.charge = value;
		}
	}

	FilterRightCheckButton.CheckBoxState currentSorterState {
		get {
			return LSUIHandler.Inst.sceneSortData.chargeState;
		}
		set {
			LSUIHandler.Inst.sceneSortData.chargeState = value;
		}
	}


	#region Initialize Methods

	protected override void SceneInit() {
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// The saved filter, lock-filter and search state must be restored before CustomInit,
		// because CustomInit builds the first list from them.
		SetUsedFilterState(ref filterState);
		SetUsedOneShotFilterData(ref lockFilterButton);
		SetUsedNameSerchState(ref searchText);
		if(searchText != string.Empty) { inputLabelView.text = searchText; }

		CustomInit(false);
		selectTableView.Reload(true, false);
	}

	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation) {
		// The saved state is what SceneInit reads back on the next visit.
		SaveFilterState(filterState);
		SaveOneShotFilterData(lockFilterButton);
		SaveNameSerchSate(searchText);

		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
	}

	/// <summary>
	/// While lock mode is on, this returns false and blocks the hide. Lock changes are saved to the
	/// server first. On success the callback turns lock mode off and performs the pending forward
	/// or back navigation itself; on failure it shows the error and the scene stays.
	/// </summary>
	public override bool WillHideScene() {
		if(lockButton.isSelected) {
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList((obj) => {
				SceneManager.Inst.HideLoadingView();

				if(obj == null) {
					lockButton.isSelected = !lockButton.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0f);

					if(SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next) {
						SaveNameSerchSate(searchText);
						SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
					} else {
						SceneManager.Inst.BackSceneAsync(1, true);
					}
				} else {
					SSAlertView.ShowConfirmAlertView((string)obj);
				}
			});
		}

		return !lockButton.isSelected;
	}

	/// <summary>
	/// Rebuilds dataList from all owned servants. It skips cards whose servant ID is not in the
	/// servant table, and cards that are exploring or are the leader.
	/// </summary>
	void makeDataList() {
		dataList.Clear();

		foreach(LSHandler.Servant card in LSHandler.Inst.servants.Values) {
			if(Datatable.Inst.dtServant.ContainsKey(card.idServant) == false)
				continue;

			if(card.isExploring || card.isLeader) {
				//임무중이거나 리더는 차지 불가
				continue;
			}

			ServantsInfo data = makeServantTypeData(card);
			dataList.Add(data);
		}
	}

	ServantsInfo makeServantTypeData(LSHandler.Servant card) {
		ServantsInfo data = new ServantsInfo(card);
		return data;
	}

	/// <summary>
	/// Resets the selection, rare count and projection, and disables the charge button. It then
	/// builds the list in the required order; the name search must come last because it removes
	/// rows from the already filtered and sorted list.
	/// </summary>
	void CustomInit(bool isInitPosition = false) {
		sortPopup.SetConfirmButtonAction(TouchConfirmButton);

		dicSelectingCard.Clear();
		rareCardCountInSelectingCardList = 0;
		chargeButton.isDisabled = true;
		chargeButton.Redraw();
		TotalTSEnergy = LSHandler.Inst.user.iAltarEnergy;

		float percent = LSUIHandler.Inst.fAltarEnergyPercent;
		chargeRateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} : {1:0.#}%", DatatableManager.GetUIText(UIText.CHARGE_CHARGE_RATE), percent);

		for(int i = 0; i < currentChargeGauges.Length; i++) {
			// Each gauge covers 100 percent. For example, with percent 150 the first gauge is full
			// at 100, the second shows 150-100=50, and a third shows max(0,-50)=0.
			currentChargeGauges[i].currentValue = percent < (i + 1) * 100 ? Mathf.Max(0f, percent - i * 100) : 100f;
		}

		for(int i = 0; i < addChargeGauges.Length; i++) {
			addChargeGauges[i].currentValue = 0;
		}

		makeDataList();
		FilteringList();
		Sorting();

		SetFilterButtonState();

		SetNameSearchFilter();

		selectTableView.makeCellDelegate = MakeCell;
		selectTableView.countOfCellDelegate = CountOfCell;
		selectTableView.selectCellDelegate = SelectCellDelegate;

		List<string> strRank = new List<string>();
		for(int i = 0; i < 10; ++i) {
			if(Datatable.Inst.dtUIText.ContainsKey(501 + i)) {
				strRank.Add(Datatable.Inst.dtUIText[501 + i].Text);
			}
		}
	}

	/// <summary>
	/// Reuses a pooled cell when one is available. If this row's card is selected, its stored row
	/// index is updated, since refiltering or sorting can move it.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index) {
		GameObject cellObj = null;

		cellObj = tableView.GetCellObjectInReusedPool("ServantsCell");

		if(cellObj == null)
			cellObj = Instantiate(servantsTableVIewCellPrefab);

		cellObj.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);

		if(dicSelectingCard.ContainsKey(_showDataList[index].cardID)) {
			dicSelectingCard[_showDataList[index].cardID] = index;
		}

		return cellObj;
	}

	int CountOfCell(UITableView tableView) {
		return _showDataList.Count;
	}

	/// <summary>
	/// Does nothing while ServantDetail scene data is present.
	/// </summary>
	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell) {
		if(LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail"))
			return;

		// EXP bonus is the card's EXP times AddTSEnergyCoeff, later truncated to an int.
		var exp = 0f;
		if(LSHandler.Inst.servants.ContainsKey(_showDataList[index].cardID))
			exp = LSHandler.Inst.servants[_showDataList[index].cardID].iEXP * (float)GameSetting.Inst.AddTSEnergyCoeff;

		if(!lockButton.isSelected) {
			//잠금(락) 모드가 아닐 때
			if(_showDataList[index].bLock)
				return;

			_showDataList[index].isSelecting = !_showDataList[index].isSelecting;

			if(_showDataList[index].isSelecting) {
				dicSelectingCard.Remove(_showDataList[index].cardID);
				// Removing before adding keeps Dictionary.Add from throwing on a duplicate key.
				dicSelectingCard.Add(_showDataList[index].cardID, index);

				// If the servant ID is missing from the table, the selection still toggles but
				// neither the energy nor the rare count changes.
				if(Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID)) {
					if(Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2) {
						rareCardCountInSelectingCardList++;
					}

					// Energy for a card is BaseTSEnergy × iFusion + (int)exp. For example, base
					// 10, fusion 3 and exp 25.7 give 30+25=55.
					int iAddTSEnergy = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].BaseTSEnergy * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion + (int)exp;

					// While the charge buff is active, the bonus is rounded and added on top. With
					// the example's 55 and a Value of 0.2, round(11)+55 gives 66.
					if(ChargeBuff()) {
						TotalTSEnergy += Mathf.RoundToInt((float)(iAddTSEnergy * Datatable.Inst.dtMateReward[24].Value)) + iAddTSEnergy;
					} else {
						TotalTSEnergy += iAddTSEnergy;
					}
				}
			} else {
				dicSelectingCard.Remove(_showDataList[index].cardID);

				if(Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID)) {
					if(Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2) {
						rareCardCountInSelectingCardList--;
					}

					var iAddTSEnergy = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].BaseTSEnergy * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion + (int)exp;

					if(ChargeBuff()) {
						TotalTSEnergy -= Mathf.RoundToInt((float)(iAddTSEnergy * Datatable.Inst.dtMateReward[24].Value)) + iAddTSEnergy;
					} else {
						TotalTSEnergy -= iAddTSEnergy;
					}
				}
			}
		} else {
			//잠금(락) 모드일 때
			_showDataList[index].bLock = LSHandler.Inst.LockAndUnlockServant(_showDataList[index].cardID);

			//잠겼는데 선택된 상태면
			if(_showDataList[index].isSelecting) {
				// Whichever way the lock toggled, a card that was selected is deselected and its
				// energy contribution is subtracted, mirroring the deselect path above.
				_showDataList[index].isSelecting = !_showDataList[index].isSelecting;
				dicSelectingCard.Remove(_showDataList[index].cardID);

				if(Datatable.Inst.dtServant.ContainsKey(_showDataList[index].ServantID)) {
					if(Datatable.Inst.dtServant[_showDataList[index].ServantID].Card_Rarity > 2) {
						rareCardCountInSelectingCardList--;
					}

					var iAddTSEnergy = Datatable.Inst.dtServantType[Datatable.Inst.dtServant[_showDataList[index].ServantID].typeID].BaseTSEnergy * LSHandler.Inst.servants[_showDataList[index].cardID].iFusion + (int)exp;

					if(ChargeBuff()) {
						TotalTSEnergy -= Mathf.RoundToInt((float)(iAddTSEnergy * Datatable.Inst.dtMateReward[24].Value)) + iAddTSEnergy;
					} else {
						TotalTSEnergy -= iAddTSEnergy;
					}
				}
			}
		}

		// The preview percent comes from the projected total and uses the same 100-per-gauge split
		// as the current gauges.
		float percent = LSUIHandler.Inst.GetAltarEnergyPercent(TotalTSEnergy);
		chargeRateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} : {1:0.#}%", DatatableManager.GetUIText(UIText.CHARGE_CHARGE_RATE), percent);

		for(int i = 0; i < addChargeGauges.Length; i++) {
			addChargeGauges[i].currentValue = percent < (i + 1) * 100 ? Mathf.Max(0f, percent - i * 100) : 100f;
		}

		//차지 버튼 비활성화
		if(dicSelectingCard.Count > 0) {
			// The charge button is enabled only while at least one card is selected.
			chargeButton.isDisabled = false;
		} else {
			chargeButton.isDisabled = true;
		}

		// Redraws the touched cell so its selected and locked marks match the data.
		cell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
	}

	void TouchFilterButton(UIButton button) {
		sortPopup.ShowPopUp(filterState, currentSorter, currentSorterState);
	}

	/// <summary>
	/// Rebuilds _showDataList from dataList. Locked cards are hidden while the lock filter button
	/// is selected. A card stays only if the attribute, rarity and skill bits all match and either
	/// its attack or its HP multiple bit matches.
	/// </summary>
	void FilteringList() {
		_showDataList.Clear();
		foreach(var data in dataList) {
			if(lockFilterButton.isSelected && data.bLock)
				continue;

			if(FilterAndSorterPopup.CheckAttributeFilterBit(filterState, data.Attribute) && FilterAndSorterPopup.CheckRarityFilterBit(filterState, (int)data.Card_Rarity) && FilterAndSorterPopup.CheckSkillFilterBit(filterState, data.skillType)) {
				if(FilterAndSorterPopup.CheckMultipleFilterBit(filterState, data.AkMultipleValue) || FilterAndSorterPopup.CheckMultipleFilterBit(filterState, data.HpMultipleValue)) {
					_showDataList.Add(data);
				}
			}
		}
	}

	void Sorting() {
		// Sort keys come from the current sorter and state, and _showDataList is sorted in place.
		string[] sortingArgument = SSSortMagician.SortString(currentSorter, currentSorterState);

		SSSortMagician.SortMagic(ref _showDataList, sortingArgument);
	}

	void SetFilterButtonState() {
		if(filterState == 0) {
			filterButton.isSelected = false;
		} else {
			filterButton.isSelected = true;
		}
	}

	void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	/// <summary>
	/// 차지 버튼 터치시
	/// </summary>
	void TouchChargeButton(UIButton button) {
		// The confirmation message is text 3405, prefixed with text 3404 when any rare card is
		// selected; any missing text entry is simply left out.
		string str = string.Empty;
		if(Datatable.Inst.dtUIText.ContainsKey(3405)) {
			str = Datatable.Inst.dtUIText[3405].Text; //한번 선택 후 되돌릴 수 없습니다. 계속하시겠습니까?
		}

		if(rareCardCountInSelectingCardList > 0) {
			if(Datatable.Inst.dtUIText.ContainsKey(3404)) {
				str = LSUIHandler.Inst.StringBuilderAppendFormat("{0} {1}", Datatable.Inst.dtUIText[3404].Text, str); //고레어리티 카드가 포함되어 있습니다.
			}
		}

		List<ServantsInfo> showData = new List<ServantsInfo>();
		// Picks selected cards from dataList rather than _showDataList, so cards hidden by the
		// current filter still appear in the popup.
		showData = dataList.FindAll((ServantsInfo obj) => {
			return dicSelectingCard.ContainsKey(obj.cardID);
		});

		servantsPopupLogic.ShowPopUp(str, ref showData, true, (int buttonIndex) => {
			// Button index 0 is the confirm choice.
			if(buttonIndex == 0) {
				SceneManager.Inst.ShowLoadingView(0.3f);

				List<long> idxCards = new List<long>();
				foreach(long cardId in dicSelectingCard.Keys) {
					idxCards.Add(cardId);
				}

				// Saves the energy before charging so the altar scene can animate from it.
				LSUIHandler.Inst.altar.energyBeforeCharge = LSHandler.Inst.user.iAltarEnergy;

				// Captures the projection now. If the server's resulting energy exceeds it, the
				// charge is flagged as great.
				var t = TotalTSEnergy;

				LSHandler.Inst.doAltarDevote(idxCards.ToArray(), (obj) => {
					if(obj == null) {
						//연출 출력
						LSUIHandler.Inst.altar.isGreatCharge = t < LSHandler.Inst.user.iAltarEnergy;
						LSUIHandler.Inst.altar.type = LSUIHandler.Altar.Type.Charge;

						//제단으로 이동
						SceneManager.Inst.BackSceneAsync(1, true);
					} else {
						SSAlertView.ShowConfirmAlertView((string)obj);
					}

					// The loading view is hidden on both the success and error paths.
					SceneManager.Inst.HideLoadingView();
				});
			}
		});
	}

	void TouchHelpButton(UIButton button) {
		if(TutorialManager.Inst != null) {
			TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.AltarHelp, 0);
		}
	}

	/// <summary>
	/// 잠금 기능을 활성화/비활성화
	/// </summary>
	void TouchLockButton(UIButton button) {
		// Turning lock mode off waits for the server save and leaves the mode on if saving fails.
		// Turning it on is local only.
		if(button.isSelected) { //잠금 비활성화시 현재 상태를 서버에 저장
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList((obj) => {
				if(obj == null) {
					button.isSelected = !button.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0f);
				} else {
					SSAlertView.ShowConfirmAlertView((string)obj);
				}

				SceneManager.Inst.HideLoadingView();
			});
		} else { //잠금 활성화시
			button.isSelected = !button.isSelected;
			lockImage.ChangeAlphaAnimation(0.3f, 0.9f);
		}
	}

	/// <summary>
	/// Iterates over a copy of the lock list, because removing from the list while enumerating it
	/// would throw. It drops IDs of servants no longer owned and then uploads client data. Callers
	/// treat a null callback argument as success and any other value as a message string.
	/// </summary>
	void saveLockingServantList(Action<object> afterEndAction = null) {
		foreach(var cardIdx in new List<long>(LSHandler.Inst.clientData.lockingServantList)) {
			if(!LSHandler.Inst.servants.ContainsKey(cardIdx)) {
				LSHandler.Inst.clientData.lockingServantList.Remove(cardIdx);
			}
		}

		LSHandler.Inst.doClientDataSet(afterEndAction);
	}

	/// <summary>
	/// 잠금된 카드만 표시 기능을 활성화/비활성화
	/// </summary>
	void TouchLockFilterButton(UIButton button) {
		// Reruns the same filter, sort and search sequence as CustomInit without rebuilding
		// dataList, so selection flags on the entries are kept.
		button.isSelected = !button.isSelected;
		FilteringList();
		Sorting();
		SetNameSearchFilter();
		selectTableView.Reload(true, true);
	}

	void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {
		// If nothing changed, it returns early and skips the rebuild and reload.
		if(currentSorterState == sorterButtonState && filterState == filterBitMask && currentSorter == sortType) {
			return;
		}

		filterState = filterBitMask;
		currentSorter = sortType;
		currentSorterState = sorterButtonState;

		FilteringList();
		Sorting();

		SetFilterButtonState();

		SetNameSearchFilter();

		selectTableView.Reload(true, true);
	}

	#endregion

	/// <summary>
	/// The buff counts as active only when the user has the effect named by dtMateReward[24] and
	/// the server time is before its finish.
	/// </summary>
	bool ChargeBuff() {
		//차지 에너지 추가 버프
		if(LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[24].Effect_ID) && LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[24].Effect_ID].iFinish) {
			return true;
		}
		return false;
	}

	#region Search Methods

	void TouchSearchFilterButton(UIButton button) {
		// Opens the search input only when no on-screen keyboard is showing. The field is reset to
		// empty with a 30-character limit.
		if(TouchScreenKeyboard.visible == false) {
			inputLabelView.Init(string.Empty, 30, true, true);
			ShowInputViewAnimation();
		}
	}

	void ShowInputViewAnimation() {
		if(inputView.gameObject.activeInHierarchy == true)
			return;

		float originalPositionX = inputView.transform.localPosition.x;
		float originalPositionY = inputView.transform.localPosition.y;

		inputView.gameObject.SetActive(true);
		// The view is shifted 500 up and then animated back to its original position, so it slides
		// in.
		inputView.MovePosition(0f, 500f, 0f);

		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY);
	}

	void HideInputViewAnimation() {
		if(inputView.gameObject.activeInHierarchy == false)
			return;

		float originalPositionX = inputView.transform.localPosition.x;
		float originalPositionY = inputView.transform.localPosition.y;
		float originalPositionZ = inputView.transform.localPosition.z;

		// After sliding out, the position is restored so the next show starts from the original
		// spot.
		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY + 500f, UIView.AnimationCurveOption.EaseOut, endCallback: () => {
			inputView.gameObject.SetActive(false);
			inputView.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);
		});
	}

	/// <summary>
	/// Keeps only rows whose name contains the search text, ignoring case. The i-- revisits the
	/// index after a removal. An empty search leaves the list unchanged.
	/// </summary>
	void SetNameSearchFilter() {
		if(searchText.Length == 0)
			return;

		for(int i = 0; i < _showDataList.Count; i++) {
			if(_showDataList[i].servantName.ToLower().Contains(searchText.ToLower()) == false) {
				_showDataList.RemoveAt(i);
				i--;
			}
		}

		inputLabelView.text = searchText;
		selectTableView.Reload(true, true);
	}

	void TouchInputViewButton(UIButton button) {
		inputLabelView.HideKeyboard();
		// Marker 0 applies the search and marker 1 cancels it.
		if(button.marker == 0) {
			if(searchText.Equals(inputLabelView.text)) {
				HideInputViewAnimation();
				return;
			}

			// Text that is empty or only whitespace clears the search and restores the full
			// filtered list.
			if(inputLabelView.text.Trim().Length == 0) {
				searchText = string.Empty;
				HideInputViewAnimation();
				FilteringList();
				Sorting();
				selectTableView.Reload(true, true);
				return;
			}

			// Refilters from scratch so the new search does not narrow the previous search's
			// results.
			FilteringList();
			Sorting();

			bool result = false;

			for(int i = 0; i < _showDataList.Count; i++) {
				if(_showDataList[i].servantName.ToLower().Contains(inputLabelView.text.ToLower()) == false) {
					_showDataList.RemoveAt(i);
					i--;
				} else {
					result = true;
				}
			}

			searchText = inputLabelView.text;

			HideInputViewAnimation();

			// When no name matched, the search is cleared, the unsearched list is restored, and an
			// alert is shown.
			if(result == false) {
				searchText = string.Empty;
				FilteringList();
				Sorting();
				SSAlertView.ShowConfirmAlertView(UIText.SERVANTS_SEARCH_EMPTY);
			}

			selectTableView.Reload(true, true);

		} else if(button.marker == 1) {
			HideInputViewAnimation();
		}
	}

	#endregion
}
