/*
 * Drives the servant list scene. It works as a plain roster with lock editing, as a picker for one
 * squad, alliance or raid-alliance slot, or as a multi-select for exploration, depending on which
 * keys are present in LSUIHandler.Inst.dicSceneData. CustomInit builds dataList from owned
 * servants through MakeDataList, then narrows and orders it into _showDataList with FilteringList,
 * Sorting and SetNameSearchFilter, always in that order. The table view reads only _showDataList.
 * Filter bits, sorter, search text and scroll offset are saved when the scene hides and restored
 * in SceneInit and ShowAnimation. Cell taps either toggle locks, write into the team arrays held
 * by clientData, or collect servants for the explore popup.
 */
using System;
using System.Collections.Generic;
using static _Datatable;
using UnityEngine;
using UnityEngine.UI;

public class ServantsLogic : LSSceneLogic {
	[SerializeField] private UITableView servantsTableView;
	[SerializeField] private GameObject servantsTableVIewCellPrefab;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private FilterAndSorterPopup sortPopup; //서번트 리스트의 정렬 및 필터 팝업
	[SerializeField] private UIView rightButtonView; //서번트 리스트의 가장 우측 뷰
	[SerializeField] private UIButton rightButton;
	[SerializeField] private UILabel rightButtonLabel;
    [SerializeField] private UIButton levelMaxFilterButton; //레벨 맥스 필터링 버튼
    [SerializeField] private UIButton lockButton;
	[SerializeField] private UIImageView lockImage;

	//--- 일촉 탐색 상태일 때 표시됨
	[SerializeField] private GameObject rightBackgroundImageView;
	[SerializeField] private UIImageLabel rightCountLabel;
    //--- ServantsPopupLogic 는 팝업속성을 가지는 탐색popup
	[SerializeField] private ServantsPopupLogic servantPopup;
    //--- 부장 설정 팝업
    [SerializeField] private SelectLeaderPopupLogic selectLeaderPopup;

    [SerializeField] private UIButton filterButton; //필터 버튼
	[SerializeField] private UIView inputView; //검색 입력 뷰
	[SerializeField] private ScrollableLabelView inputLabelView;
	
	/// <summary>
	/// Every owned servant that has a datatable row and survives the mode-based exclusions of
	/// MakeDataList. FilteringList always restarts from this list, so clearing a filter never needs
	/// a rebuild from LSHandler.
	/// </summary>
	private List<ServantsInfo> dataList = new List<ServantsInfo>();
	/// <summary>
	/// The filtered, sorted and name-searched subset the table view indexes. Cell indices passed to
	/// the delegates refer into this list, so every change to it is followed by a Reload.
	/// </summary>
	private List<ServantsInfo> _showDataList = new List<ServantsInfo>();
	/// <summary>
	/// Unique ids already placed in the team being edited. usingServantList below holds servant
	/// type ids from that team and is used to hide other copies of a type that is already placed.
	/// </summary>
	private List<long> usingCardList = new List<long>();
	private List<int> usingServantList = new List<int>();
	/// <summary>
	/// Holds a reference to clientData's squad list (SQUAD) or to one alliance's squad list
	/// (ALLIANCE), not a copy, so writes through tempSquad change clientData directly.
	/// </summary>
	private List<long[]> tempSquad = new List<long[]>();
	/// <summary>
	/// Servants picked for exploration. ShowExplorePopup pads it with Blank or BuyExploreSlot
	/// entries before showing the popup and clears it once a popup button is pressed.
	/// </summary>
	private List<ServantsInfo> selectedCardList = new List<ServantsInfo>();
	private string searchText = string.Empty;
	private int raidServantId;

	/// <summary>
	/// Kept on LSUIHandler.Inst.sceneSortData rather than in a field, so the chosen sorter survives
	/// leaving and re-entering the scene.
	/// </summary>
	private int currentSorter {
		get {
			return LSUIHandler.Inst.sceneSortData.servants;
		}
		set {
			LSUIHandler.Inst.sceneSortData.servants = value;
		}
	}

	private FilterRightCheckButton.CheckBoxState currentSorterState {
		get {
			return LSUIHandler.Inst.sceneSortData.servantsState;
		}
		set {
			LSUIHandler.Inst.sceneSortData.servantsState = value;
		}
	}

	/// <summary>
	/// Bit mask from the filter popup. Zero means no filter bits are set, and SetFilterButtonState
	/// then shows the filter button unselected.
	/// </summary>
	private int filterState;

	/// <summary>
	/// Restores the saved filter bits, level-max button state and search text before CustomInit
	/// runs, so the first list built already reflects them.
	/// </summary>
	protected override void SceneInit() {
		base.SceneInit();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		SetUsedFilterState(ref filterState);
		SetUsedOneShotFilterData(ref levelMaxFilterButton);
		SetUsedNameSerchState(ref searchText);
		// Only a non-empty restored search is written into the input label; an empty one leaves
		// the label as it is.
		if (searchText != string.Empty) {
			inputLabelView.text = searchText;
		}
		CustomInit();
	}

	/// <summary>
	/// After the base animation, restores the scroll offset saved by
	/// HideAnimationBeforeLoadNewScene. "SelectServants" is used only in picker mode (both team
	/// keys present) and "Servants" only in roster mode (neither present), so a stored offset never
	/// leaks across modes. The list is reloaded before the offset is set, and reloaded once more in
	/// every case.
	/// </summary>
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent) {
		base.ShowAnimation(endOfShowAnimation, () => {
			if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("SelectServants") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
				servantsTableView.Reload(false, true);
				servantsTableView.SetContentOffset(servantsTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY["SelectServants"], false);
			} else if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("Servants") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") == false && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant") == false) {
                servantsTableView.Reload(false, true);
				servantsTableView.SetContentOffset(servantsTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY["Servants"], false);
			}

            servantsTableView.Reload(true, false);
		});
	}

	/// <summary>
	/// While lock mode is on, it first saves the lock list and returns false so the scene stays. On
	/// success the callback turns lock mode off and re-issues the pending forward load or back
	/// navigation itself. On failure it shows the returned message and the scene stays, still in
	/// lock mode.
	/// </summary>
	public override bool WillHideScene() {
        if (lockButton.isSelected == true) {
            SceneManager.Inst.ShowLoadingView(0.3f);
            saveLockingServantList(obj => {
                SceneManager.Inst.HideLoadingView();
                if (obj == null) {
                    lockButton.isSelected = !lockButton.isSelected;
                    lockImage.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut);

                    if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next) {
                        SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
                    } else {
                        SceneManager.Inst.BackSceneAsync();
                    }
                } else {
                    UIAlertView.ShowAlert((string)obj, new string[] { Datatable.Inst.dtUIText.ContainsKey(1000) ? Datatable.Inst.dtUIText[1000].Text : "Confirm" });
                }
            });
        }

        // Going back to ReadyForClubRaidBattle with no recorded previous scene is redirected to
        // Home, and the original navigation is cancelled.
        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back && SceneManager.Inst.nextSceneName == "ReadyForClubRaidBattle" && SceneManager.Inst.beforeSceneName == string.Empty) {
            SceneManager.Inst.LoadSceneAsync("Home");
            return false;
        }

        // False while lock mode is on, because the save callback above performs the navigation
        // once the server accepts the lock list.
        return !lockButton.isSelected;
    }

	/// <summary>
	/// Saves the scroll offset only on forward navigation, so that returning from a detail scene
	/// lands at the same spot. Each key is removed before Add because Dictionary.Add throws on an
	/// existing key. Going back out of picker mode drops both team keys, so the next entry opens as
	/// a roster. Filter, search and level-max state are saved in every case before
	/// endOfHideAnimation is called.
	/// </summary>
	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation) {
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			LSUIHandler.Inst.dicTableViewPositionY.Remove("SelectServants");
			if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next) {
			    LSUIHandler.Inst.dicTableViewPositionY.Add("SelectServants", servantsTableView.GetContentOffset().y);
			} else if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back) {
				LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
				LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
			}
		} else {
			LSUIHandler.Inst.dicTableViewPositionY.Remove("Servants");
			if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next) {
				LSUIHandler.Inst.dicTableViewPositionY.Add("Servants", servantsTableView.GetContentOffset().y);
			}
		}

		SaveFilterState(filterState);
        SaveNameSerchSate(searchText);
        SaveOneShotFilterData(levelMaxFilterButton);
        endOfHideAnimation();
	}

	/// <summary>
	/// Rebuilds dataList and both usage lists from scratch, so it can be called again without
	/// leftovers.
	/// </summary>
	private void MakeDataList() {
		dataList.Clear();
		usingCardList.Clear();
		usingServantList.Clear();

		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD) {
				// SQUAD: every id in the chosen squad goes to usingCardList. Every member's type
				// except the one at the target slot goes to usingServantList, so the servant being
				// replaced does not block its own type.
				if (LSUIHandler.Inst.clientData.currentSquads.Count >= LSUIHandler.Inst.dicSceneData["Servants_Team"] && LSUIHandler.Inst.clientData.currentSquads[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"]].Length >= LSUIHandler.Inst.dicSceneData["Servants_Servant"]) {
					foreach (long l in LSUIHandler.Inst.clientData.currentSquads[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"]]) {
						usingCardList.Add(l);
						if (l != LSUIHandler.Inst.clientData.currentSquads[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"]][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]]) {
							if (LSHandler.Inst.servants.ContainsKey(l) && Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[l].idServant)) {
								usingServantList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[l].idServant].typeID);
							}
						}
					}
				}
			} else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE) {
				// ALLIANCE: Servants_Team packs the alliance index times 1000 plus the squad
				// index. For example 2003 gives alliance 2 (2003 / 1000) and squad 3 (2003 %
				// 1000). Every squad of that alliance contributes, and only the id sitting in the
				// target slot is left out of usingServantList.
				if (LSUIHandler.Inst.clientData.currentAlliance.Count >= (int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000 && LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000].Count >= (int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000 && LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000].Length >= (int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]) {
					for (int i = 0; i < LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000].Count; i++) {
						foreach (long l in LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000][i]) {
							usingCardList.Add(l);
							if (l != LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]]) {
								if (LSHandler.Inst.servants.ContainsKey(l) && Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[l].idServant)) {
									usingServantList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[l].idServant].typeID);
								}
							}
						}
					}
				}
			} else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
				// RAIDALLIANCE: every non-zero slot across every raid alliance counts as in use,
				// with no slot excepted. Zero marks an empty slot.
				List<List<long[]>> tempRaidSquad = LSUIHandler.Inst.clientData.currentRaidAlliance;
				for (int i = 0; i < tempRaidSquad.Count; i++) {
					for (int j = 0; j < tempRaidSquad[i].Count; j++) {
						for (int k = 0; k < tempRaidSquad[i][j].Length; k++) {
							if (tempRaidSquad[i][j][k] != 0) {
								usingCardList.Add(tempRaidSquad[i][j][k]);
								if (Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[tempRaidSquad[i][j][k]].idServant)) {
									usingServantList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[tempRaidSquad[i][j][k]].idServant].typeID);
								}
							}
						}
					}
				}
			}
		}

		foreach (LSHandler.Servant card in LSHandler.Inst.servants.Values) {
			// Servants with no datatable row are skipped in every mode.
			if (Datatable.Inst.dtServant.ContainsKey(card.idServant)) {
				//서번트 팀 바꾸기 중이라면 이미 스쿼드에 사용중인 서번트는 제외
				if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
					// In raid mode, a servant is hidden when another servant of the same type is
					// placed and this one is not. Servants that are already placed stay visible so
					// they can be moved. The explore check below applies only when the type is not
					// in use.
					if (usingServantList.Contains(Datatable.Inst.dtServant[card.idServant].typeID)) {
						if (usingCardList.Contains(card.uidServant) == false) {
							continue;
						}
					} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants") && card.isExploring) {
						continue;
					}
				} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
					// Squad and alliance picker: the same same-type rule without the raid-wide
					// scope.
					if (usingServantList.Contains(Datatable.Inst.dtServant[card.idServant].typeID) && usingCardList.Contains(card.uidServant) == false) {
						continue;
					}
				} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants") && card.isExploring) {
					continue;
				}
				dataList.Add(makeServantTypeData(card));
			}
		}
	}

	private ServantsInfo makeServantTypeData(LSHandler.Servant card) {
	    ServantsInfo data = new ServantsInfo(card);

		return data;
	}

	/// <summary>
	/// Configures the title, right button, counter, level-max and lock buttons for the three modes:
	/// picker (both team keys), explore ("ListSpotsToServants"), and roster (neither).
	/// </summary>
	private void SetTitleAndRightButtons() {
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			titleLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_SELECT_TITLE);

			if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
				// Decodes the raid slot index by subtracting 3 per row. y counts full rows, z is
				// the remainder, and x stays 0. For example 7 gives y = 2 and z = 1. The delete
				// button is shown only when that slot is occupied; otherwise the right view is
				// left untouched.
				long sum = LSUIHandler.Inst.dicSceneData["Servants_Servant"];
				int x = 0, y = 0, z = 0;
				while (sum >= 0) {
					if (sum > 2) {
						y++;
						sum -= 3;
					} else if (sum <= 2) {
						z = (int)sum;
						if (LSUIHandler.Inst.clientData.currentRaidAlliance[x][y][z] != 0) {
							rightButtonView.gameObject.SetActive(true);
							rightButton.SetSpriteName(UIControl.UIControlState.Normal, "main_delete");
							rightButtonLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_DELETE);
						}
						break;
					}
				}
			} else if (tempSquad.Count >= LSUIHandler.Inst.dicSceneData["Servants_Team"] && tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000].Length >= (int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]) {
				if (tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]] != 0) {
					rightButtonView.gameObject.SetActive(true);
					rightButton.SetSpriteName(UIControl.UIControlState.Normal, "main_delete");
					rightButtonLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_DELETE);
				} else {
					rightButtonView.gameObject.SetActive(false);
				}
			}
			rightBackgroundImageView.SetActive(false);
            levelMaxFilterButton.gameObject.SetActive(true);
			lockButton.gameObject.SetActive(false);

		} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants")) {
			titleLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_SELECT_TITLE);
			rightButton.SetSpriteName(UIControl.UIControlState.Normal, "main_explore");
			rightButtonLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_EXPLORE_START);
            // Explore mode starts with the right button hidden. SelectCellExplore shows it once
            // something is selected, and the count label shows selected against available slots.
            rightButtonView.gameObject.SetActive(false);
			rightBackgroundImageView.SetActive(true);
            levelMaxFilterButton.gameObject.SetActive(true);
            lockButton.gameObject.SetActive(false);
            SetRightCountLabel();
		} else {
			titleLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_TITLE);
			// Roster mode: the right button leads to team editing, and only this mode offers lock
			// editing.
			rightButtonView.gameObject.SetActive(true);
			rightButton.SetSpriteName(UIControl.UIControlState.Normal, "main_edit");
			rightButtonLabel.text = DatatableManager.GetUIText(UIText.SERVANTS_EDIT_TEAM);
			rightBackgroundImageView.SetActive(false);
            levelMaxFilterButton.gameObject.SetActive(false);
            lockButton.gameObject.SetActive(true);
        }
	}

	private void SetRightCountLabel() {
		// Renders as selected count over explore slots, for example "2/3" with two picked and
		// three slots.
		rightCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}/{1}", selectedCardList.Count, LSHandler.Inst.user.iExploreSlot);
	}

	/// <summary>
	/// tempSquad must be set before SetTitleAndRightButtons reads it. The delegates are attached
	/// after the lists are built. CheckServant runs last because it may leave the scene
	/// immediately.
	/// </summary>
	private void CustomInit() {
		sortPopup.SetConfirmButtonAction(TouchConfirmButton);
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD) {
				tempSquad = LSUIHandler.Inst.clientData.currentSquads;
			} else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE) {
                tempSquad = LSUIHandler.Inst.clientData.currentAlliance[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] / 1000];
            }
        }
		MakeDataList();
		FilteringList();
		Sorting();
        SetNameSearchFilter();
		servantsTableView.makeCellDelegate = MakeCell;
		servantsTableView.countOfCellDelegate = CountOfCell;
		servantsTableView.selectCellDelegate = SelectCellDelegate;
        SetFilterButtonState();
        SetTitleAndRightButtons();
        CheckServant();
	}

	/// <summary>
	/// Reuses a pooled "ServantsCell" when available, otherwise instantiates the prefab, then binds
	/// the entry at index.
	/// </summary>
	private GameObject MakeCell(UITableView tableView, int index) {
		GameObject cell = null;
		cell = tableView.GetCellObjectInReusedPool("ServantsCell");
		if (cell == null) {
			cell = Instantiate(servantsTableVIewCellPrefab);
		}
		cell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
		return cell;
	}

	private int CountOfCell(UITableView tableView) {
		return _showDataList.Count;
	}

	/// <summary>
	/// The "ServantDetail" key doubles as a guard: while it is present, taps are ignored. Outside
	/// lock mode the tapped card id is stored under it, and SelectCellEditTeam, SelectCellExplore
	/// and the detail scene read it from there.
	/// </summary>
	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell) {
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail")) {
			return;
		}

		if (!lockButton.isSelected) {
            LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
            LSUIHandler.Inst.dicSceneData.Add("ServantDetail", _showDataList[index].cardID);
		}
        
		if (lockButton.isSelected) {
			// Lock mode toggles the lock locally and redraws the cell. The list reaches the server
			// only when lock mode is left through TouchLockButton or WillHideScene.
			_showDataList[index].bLock = LSHandler.Inst.LockAndUnlockServant(_showDataList[index].cardID);
			cell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
		} else {
			if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
				SelectCellEditTeam(tableView, index, cell);
			} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants")) {
				SelectCellExplore(tableView, index, cell);
			} else {
                if (LSUIHandler.Inst.dicSceneData.ContainsKey("UserInformation")) {
                    // Coming from user information, servants whose type value is 2 or more become
                    // leader with type 0 directly. Others open the leader popup, which passes its
                    // button index as the leader type.
                    if (DatatableManager.GetServantType(_showDataList[index].ServantID) >= 2) {
                        SetLeader(_showDataList[index].cardID, 0);
                    } else {
                        selectLeaderPopup.ShowPopUp(_showDataList[index].cardID, (int buttonIndex) => {
                            SetLeader(_showDataList[index].cardID, buttonIndex);
                        });
                        // The key is dropped at once so the guard above does not block later taps
                        // while the popup is open.
                        LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
                    }
                } else {
				    SceneManager.Inst.LoadSceneAsync("ServantDetail");
                }
			}
		}
	}

	/// <summary>
	/// Runs at the end of CustomInit. It returns in every mode that uses this scene for choosing
	/// something, and opens the detail scene right away only when no mode key and no pending
	/// "ServantDetail" is present.
	/// </summary>
	private void CheckServant() {
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail")) {
			return;
		}
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			return;
		} else {
            if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants")) {
                return;
            } else {
                //부장조건창
                if (LSUIHandler.Inst.dicSceneData.ContainsKey("UserInformation")) {
                    return;
                }
                SceneManager.Inst.LoadSceneAsync("ServantDetail");
                Mate.Inst.LoadMate(30);
            }
		}
	}

	/// <summary>
	/// Sends the leader choice. A null result goes back one scene and any other result is shown as
	/// an alert text. The loading view is hidden in both cases.
	/// </summary>
	private void SetLeader(long uidServant, int iLeaderType) {
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doLeaderSet(uidServant, iLeaderType, obj => {
			if (obj == null) {
				SceneManager.Inst.BackSceneAsync();
			} else {
                SSAlertView.ShowConfirmAlertView((string)obj);
			}
			SceneManager.Inst.HideLoadingView();
		});
	}

    //이 함수는 서번트 리스트에서 서번트를 클릭했을 때, 아군 구축일 때만 작동하여
    //현재 추가/제거하려고 하는 서번트가 들어있지 않은 아군 구축의 팀과 서번트를 별칭으로 뽑아준다.
    //그 후, 변경은 해당 서번트가 아군구축에 추가됐을때, 반대편 아군 구축에 이미 추가되어 있는 서번트가 있는지 체크하고
    //있다면 지운 다음 추가한다.
	private void SelectCellEditTeam(UITableView tableView, int index, UITableViewCell cell) {
		// tempTeamNum is one-based so that 0 can mean "skip the duplicate clean-up". SQUAD uses
		// the target squad plus one. ALLIANCE uses the squad the tapped servant reports through
		// numSquadInAlliance % 1000.
		int tempTeamNum = 0;
        //일반적인 구축인,
		if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD) {
			tempTeamNum = (int)LSUIHandler.Inst.dicSceneData["Servants_Team"] + 1;
		} else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE) {
			tempTeamNum = _showDataList[index].numSquadInAlliance % 1000;
        }

        if (tempTeamNum > 0) {
			#region 임시 구축의 특정 팀에 중복된 서번트가 있는지 확인
			//클리어
			usingServantList.Clear();
            //잠시 구축 배열에서 지금 추가하려는 서번트의 이름을 제외하고 사용중인 서번트들에 대한 정보를 usingServantList에 담는다.
            foreach (long l in tempSquad[tempTeamNum - 1]) {
				if (l != _showDataList[index].cardID) {
					if (LSHandler.Inst.servants.ContainsKey(l) && Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[l].idServant)) {
						usingServantList.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[l].idServant].typeID);
					}
				}
            }

            if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD) {
                // SQUAD: any slot of the squad already holding the tapped servant is emptied, so
                // writing it into the target slot later cannot leave a duplicate.
                for (int i = 0; i < tempSquad[tempTeamNum - 1].Length; i++) {
                    if (tempSquad[tempTeamNum - 1][i] == _showDataList[index].cardID) {
                        tempSquad[tempTeamNum - 1][i] = 0;
                    }
				}
            } else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE) {
				// ALLIANCE: the slot currently holding the tapped servant receives the servant now
				// in the target slot, a swap. The old slot is emptied instead when that occupant
				// is not owned, has no datatable row, or its type already appears in a different
				// squad than the target one.
				for (int j = 0; j < tempSquad[tempTeamNum - 1].Length; j++) {
					if (tempSquad[tempTeamNum - 1][j] == _showDataList[index].cardID) {
						if (!LSHandler.Inst.servants.ContainsKey(tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]])) {
                            tempSquad[tempTeamNum - 1][j] = 0;
                        } else if (!Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]]].idServant)) {
                            tempSquad[tempTeamNum - 1][j] = 0;
                        } else if (usingServantList.Contains(Datatable.Inst.dtServant[LSHandler.Inst.servants[tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]]].idServant].typeID) && tempTeamNum - 1 != (int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000) {
                            tempSquad[tempTeamNum - 1][j] = 0;
                        } else {
                            tempSquad[tempTeamNum - 1][j] = tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]];
                        }
                    }
                }
			}
        }
		#endregion

		// Raid: every slot across every raid alliance is scanned, and any slot holding the tapped
		// servant is emptied while its position and id are remembered.
		if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
			bool isExist = false;
			long beforeSetServant = 0;
			int x1 = 0, y1 = 0, z1 = 0;
			int x2 = 0, y2 = 0, z2 = 0;
			List<List<long[]>> tempRaidAlliance = LSUIHandler.Inst.clientData.currentRaidAlliance;
			for (int i = 0; i < tempRaidAlliance.Count; i++) {
				for (int j = 0; j < tempRaidAlliance[i].Count; j++) {
					for (int k = 0; k < tempRaidAlliance[i][j].Length; k++) {
						if (LSHandler.Inst.servants[_showDataList[index].cardID].uidServant == LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k]) {
							x1 = i;
							y1 = j;
							z1 = k;
							isExist = true;
							beforeSetServant = LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k];
							LSUIHandler.Inst.clientData.currentRaidAlliance[i][j][k] = 0;
						}
					}
				}
			}

			// If the servant was already placed, the target slot's occupant moves to the old
			// position and the tapped servant goes into the target slot. The target slot is
			// decoded as in SetTitleAndRightButtons, with tempX fixed at 0.
			if (isExist) {
				long sum = LSUIHandler.Inst.dicSceneData["Servants_Servant"];
				int tempX = 0, tempY = 0, tempZ = 0;
				while (sum >= 0) {
					if (sum > 2) {
						tempY++;
						sum -= 3;
					} else if (sum <= 2) {
						tempZ = (int)sum;
						LSUIHandler.Inst.clientData.currentRaidAlliance[x1][y1][z1] = LSUIHandler.Inst.clientData.currentRaidAlliance[tempX][tempY][tempZ];
						LSUIHandler.Inst.clientData.currentRaidAlliance[tempX][tempY][tempZ] = LSHandler.Inst.servants[_showDataList[index].cardID].uidServant;
						break;
					}
				}
			} else {
				// If the servant was not placed, the target slot is simply overwritten with it.
				long sum = LSUIHandler.Inst.dicSceneData["Servants_Servant"];
				int tempX = 0, tempY = 0, tempZ = 0;
				while (sum >= 0) {
					if (sum > 2) {
						tempY++;
						sum -= 3;
					} else if (sum <= 2) {
						tempZ = (int)sum;
						LSUIHandler.Inst.clientData.currentRaidAlliance[tempX][tempY][tempZ] = LSHandler.Inst.servants[_showDataList[index].cardID].uidServant;
						break;
					}
				}
			}

			SceneManager.Inst.BackSceneAsync();
		} else {
			// Writes the id stored under "ServantDetail" by SelectCellDelegate into the target
			// slot. Because tempSquad refers to clientData's list, this updates the team data
			// directly.
			tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]] = LSUIHandler.Inst.dicSceneData["ServantDetail"];
			SceneManager.Inst.BackSceneAsync();
		}
	}

	private void SelectCellExplore(UITableView tableView, int index, UITableViewCell cell) {
		// Acts only while SelectCellDelegate has stored a tapped id. A feed or servant limit shows
		// an alert and drops the key so later taps still work.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail")) {
			if (LSHandler.Inst.user.isExceedFeed) {
				UIAlertView.ShowAlert(DatatableManager.GetUIText(UIText.HOME_EXCEED_FEED_EXPLORE), new string[] { DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM) });
				LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
			} else if (LSHandler.Inst.user.isExceedServant) {
				// When a shop entry for a slot-expanding item is found, the alert offers to buy
				// it; otherwise it only offers to confirm.
				List<int> itemIds = DatatableManager.GetItemIDByType(ItemType.ServantSlot); //탐색중인 서번트 슬롯을 늘릴 수 있는 아이템 리스트
				ItemShop sh = GameExtend.FindExpandServantSlotItemShop(itemIds);

				if (sh == null) {
					UIAlertView.ShowAlert(DatatableManager.GetUIText(UIText.HOME_EXCEED_SERVANT_LESSON),
						new string[] { DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM) },
						(alertView, index1) => {
							if (index1 == 0) {
								Mate.Inst.LoadMate(29);
							}
						});
				} else {
					UIAlertView.ShowAlert(DatatableManager.GetUIText(UIText.HOME_EXCEED_SERVANT_EXPLORE),
						new string[] { DatatableManager.GetUIText(UIText.SHOP_BUY), DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM) },
						(alertView, index1) => {
							if (index1 == 0) {
								// The lookup is repeated when the buy button is pressed, and the
								// handler returns silently if no item or shop entry is found at
								// that point.
								List<int> itemIds1 = DatatableManager.GetItemIDByType(ItemType.ServantSlot);
								if (itemIds1.Count <= 0) {
									return;
								}

								ItemShop sh1 = GameExtend.FindExpandServantSlotItemShop(itemIds1);
								if (sh1 == null) {
									return;
								}

								BottomBar.Inst.ShowDirectShopPopup(sh1.ID, null);
							} else if (index1 == 1) {
								Mate.Inst.LoadMate(29);
							}
						});
				}
				LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
			} else {
				// Toggles selection on the shared ServantsInfo, so the flag persists in
				// _showDataList, and mirrors the change in selectedCardList.
				_showDataList[index].isSelecting = !_showDataList[index].isSelecting;
				cell.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
				if (_showDataList[index].isSelecting) {
					selectedCardList.Add(_showDataList[index]);
				} else {
					selectedCardList.Remove(_showDataList[index]);
				}
				SetRightCountLabel();

				// The right button is visible only while at least one servant is selected, and it
				// pops in with a scale bounce on the first pick.
				rightButtonView.gameObject.SetActive(selectedCardList.Count > 0);

				if (selectedCardList.Count == 1 && _showDataList[index].isSelecting == true) {
					rightButtonView.ChangeScaleAnimation(0.4f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, () => {
						rightButtonView.ChangeScaleAnimation(0.1f, 1f, 1f, UIView.AnimationCurveOption.EaseIn);
					});
				}

				// Filling every explore slot opens the confirmation popup without a tap on the
				// right button.
				if (selectedCardList.Count >= LSHandler.Inst.user.iExploreSlot) {
					ShowExplorePopup();
				}
			}
		}
	}

	/// <summary>
	/// Nothing happens with an empty selection.
	/// </summary>
	private void ShowExplorePopup() {
		if (selectedCardList.Count <= 0) {
			return;
		}

		// Pads the list with Blank cells up to the slot count; for example 3 slots with 1 pick
		// adds 2 blanks. When the slots are full, outside the tutorial and if a slot can be
		// bought, one BuyExploreSlot cell is appended instead.
		if (LSHandler.Inst.user.iExploreSlot - selectedCardList.Count > 0) {
			for (int i = 0, loopEnd = LSHandler.Inst.user.iExploreSlot - selectedCardList.Count; i < loopEnd; i++) {
				ServantsInfo blankInfo = new ServantsInfo();
				blankInfo.cellType = ServantsInfo.CellType.Blank;
				selectedCardList.Add(blankInfo);
			}
		} else if (TutorialManager.isProgress == false && LSHandler.Inst.user.isBuyableExploreSlot) {
			ServantsInfo newData = new ServantsInfo();
			newData.cellType = ServantsInfo.CellType.BuyExploreSlot;
			selectedCardList.Add(newData);
		}

		servantPopup.ShowPopUp(DatatableManager.GetUIText(UIText.SERVANTS_EXPLORE_POPUP_TITLE), ref selectedCardList, true, (int buttonIndex) => {
			if (buttonIndex == 0) {
				// Only real Servant cells are sent, so the padding entries never reach the server.
				List<long> emptySelect = new List<long>();
				for (int i = 0; i < selectedCardList.Count; i++) {
					if (selectedCardList[i].cellType == ServantsInfo.CellType.Servant) {
						emptySelect.Add(selectedCardList[i].cardID);
					}
				}
				SceneManager.Inst.ShowLoadingView(0.3f);
				LSHandler.Inst.doExplore(emptySelect.ToArray(), (int)LSUIHandler.Inst.dicSceneData["ListSpotsToServants"], obj => {
					SceneManager.Inst.HideLoadingView();
					if (obj == null) {
						// On success it goes back two scenes.
						SceneManager.Inst.BackSceneAsync(2);
					} else {
						string confirmText = Datatable.Inst.dtUIText.ContainsKey(1000) ? Datatable.Inst.dtUIText[1000].Text : "Confirm";
						// These two result codes drop the explore key before navigating back one
						// or two scenes. Any other result only shows its text.
						if (obj.Equals("SERVANT_ALREADY_USE")) {
							UIAlertView.ShowAlert((string)obj, new string[] { confirmText }, (alertView, alertIndex) => {
								LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
								SceneManager.Inst.BackSceneAsync();
							});
						} else if (obj.Equals("EXPLORE_NOT_DONE")) {
							UIAlertView.ShowAlert((string)obj, new string[] { confirmText }, (alertView, alertIndex) => {
								LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
								SceneManager.Inst.BackSceneAsync(2);
							});
						} else {
							UIAlertView.ShowAlert((string)obj, new string[] { confirmText });
						}
					}
				});
			}

			// Runs for any popup button, right after doExplore is started and without waiting for
			// its callback. It resets the flags on every entry, empties the selection and restores
			// the list, button and counter.
			for (int i = 0; i < selectedCardList.Count; i++) {
				selectedCardList[i].isSelecting = false;
			}
			selectedCardList.Clear();
			servantsTableView.Reload(false);

			rightButtonView.gameObject.SetActive(false);
			SetRightCountLabel();
		});
	}

	private void Sorting() {
	    // SortString turns the sorter id and its check state into sort keys, and SortMagic
	    // reorders _showDataList in place through ref.
	    string[] sorting = SSSortMagician.SortString(currentSorter, currentSorterState);
        SSSortMagician.SortMagic(ref _showDataList, sorting);
	}

	private void saveLockingServantList(Action<object> endOfSaveAction = null) {
		// Iterates a copy because removing from a List while enumerating that same List throws.
		// Ids of servants no longer owned are dropped before the list is sent. Callers treat a
		// null callback argument as success and any other value as an error message.
		foreach (long l in new List<long>(LSHandler.Inst.clientData.lockingServantList)) {
			if (LSHandler.Inst.servants.ContainsKey(l) == false) {
				LSHandler.Inst.clientData.lockingServantList.Remove(l);
			}
		}
		LSHandler.Inst.doClientDataSet(endOfSaveAction);
	}

	private void SetFilterButtonState() {
		// The filter button appears selected whenever any filter bit is set.
		if (filterState == 0) {
			filterButton.isSelected = false;
		} else {
			filterButton.isSelected = true;
		}
	}

	private void SetNameSearchFilter() {
	    // An empty search leaves the list and the table untouched.
	    if (searchText.Length == 0) {
	        return;
	    }

	    for (int i = 0; i < _showDataList.Count; i++) {
	        // Case-insensitive substring match. After RemoveAt the next item shifts into index i,
	        // so i is decremented to avoid skipping it. For example, removing index 2 of 5
	        // re-checks the new index 2.
	        if (_showDataList[i].servantName.ToLower().Contains(searchText.ToLower()) == false) {
	            _showDataList.RemoveAt(i);
	            i--;
	        }
	    }

        inputLabelView.text = searchText;
        servantsTableView.Reload(true, true);
	}

	private void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}

	/// <summary>
	/// Rebuilds _showDataList from dataList, so any search or sort applied earlier must be redone
	/// by the caller.
	/// </summary>
	private void FilteringList() {
		_showDataList.Clear();
		foreach (ServantsInfo servantsType in dataList) {
			// With the level-max button selected, servants already at their max level are hidden.
			if (levelMaxFilterButton.isSelected) {
			    if (servantsType.LV == servantsType.maxLV) {
			        continue;
			    }
			}

			// A servant is kept when it passes the attribute, rarity and skill bits and either its
			// attack or HP multiple bit. A kept servant continues, so it is never added twice.
			if (FilterAndSorterPopup.CheckAttributeFilterBit(filterState, servantsType.Attribute) &&
				FilterAndSorterPopup.CheckRarityFilterBit(filterState, (int)servantsType.Card_Rarity) &&
				FilterAndSorterPopup.CheckSkillFilterBit(filterState, servantsType.skillType)) {
				if (FilterAndSorterPopup.CheckMultipleFilterBit(filterState, servantsType.AkMultipleValue) || FilterAndSorterPopup.CheckMultipleFilterBit(filterState, servantsType.HpMultipleValue)) {
					_showDataList.Add(servantsType);
					continue;
				}
			}

			// Raid mode gives servants that failed above a second chance when they are raid-buff
			// servants passing the attribute, rarity and skill bits, with multiple bit 4 tested
			// instead of their own values.
			if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
				if (LSUIHandler.Inst.checkRaidBuffServant(LSHandler.Inst.servants[servantsType.cardID].servantTypeID) && FilterAndSorterPopup.CheckAttributeFilterBit(filterState, servantsType.Attribute) &&
					FilterAndSorterPopup.CheckRarityFilterBit(filterState, (int)servantsType.Card_Rarity) &&
					FilterAndSorterPopup.CheckSkillFilterBit(filterState, servantsType.skillType)) {
					if (FilterAndSorterPopup.CheckMultipleFilterBit(filterState, 4) || FilterAndSorterPopup.CheckMultipleFilterBit(filterState, 4)) {
						_showDataList.Add(servantsType);
					}
				}
			}
		}
	}



	private void TouchRightButton(UIButton button) {
		// Raid: clears the target slot and goes back only when the slot is occupied; an empty slot
		// makes the tap do nothing.
		if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE) {
			long sum = LSUIHandler.Inst.dicSceneData["Servants_Servant"];
			int x = 0, y = 0, z = 0;
			while (sum >= 0) {
				if (sum > 2) {
					y++;
					sum -= 3;
				} else if (sum <= 2) {
					z = (int)sum;
					if (LSUIHandler.Inst.clientData.currentRaidAlliance[x][y][z] != 0) {
						LSUIHandler.Inst.clientData.currentRaidAlliance[x][y][z] = 0;
						SceneManager.Inst.BackSceneAsync();
					}
					break;
				}
			}
			return;

		}

		// Picker: empties the target slot in tempSquad, which is clientData's list, and goes back.
		// Explore opens the popup, and roster opens team editing.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team") && LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant")) {
			tempSquad[(int)LSUIHandler.Inst.dicSceneData["Servants_Team"] % 1000][(int)LSUIHandler.Inst.dicSceneData["Servants_Servant"]] = 0;
			SceneManager.Inst.BackSceneAsync();
		} else if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants")) {
			ShowExplorePopup();
		} else {
			SceneManager.Inst.LoadSceneAsync("ListTeam");
		}
	}

    private void TouchLevelMaxFilterButton(UIButton button) {
        // Toggles the button first because FilteringList reads its isSelected state, then reruns
        // the whole filter, sort and search chain.
        button.isSelected = !button.isSelected;
        FilteringList();
	    Sorting();
	    SetNameSearchFilter();
        servantsTableView.Reload(true, true);
    }

	private void TouchInputViewButton(UIButton button) {
		inputLabelView.HideKeyboard();
		// Marker 0 is the confirm button and marker 1 is cancel; both close the input view.
		if (button.marker == 0) {
		    // 혹시 이미 이 검색어로 사용중이면 연산 X
		    if (searchText.Equals(inputLabelView.text)) {
		        HideInputViewAnimation();
		        return;
            } 
            
			// Whitespace-only input clears the search and rebuilds the unsearched list.
			if (inputLabelView.text.Trim().Length == 0) {
				searchText = string.Empty;
				HideInputViewAnimation();

				FilteringList();
				Sorting();

				servantsTableView.Reload(true, true);
				return;
			}

			// The list is rebuilt before matching, so a new search replaces the old one instead of
			// narrowing it.
			FilteringList();
			Sorting();

			bool isExistResult = false;
			//Set search filter
			for (int i = 0; i < _showDataList.Count; i++) {
				if (_showDataList[i].servantName.ToLower().Contains(inputLabelView.text.ToLower()) == false) {
					_showDataList.RemoveAt(i);
					i--;
				} else {
					isExistResult = true;
				}
			}

			searchText = inputLabelView.text;
			HideInputViewAnimation();

			// With no match the search is dropped, the unsearched list is rebuilt and an alert is
			// shown, so the table is never left empty by a search.
			if (isExistResult == false) {
				searchText = string.Empty;
				FilteringList();
				Sorting();
				SSAlertView.ShowConfirmAlertView(UIText.SERVANTS_SEARCH_EMPTY);
			}

			servantsTableView.Reload(true, true);
		} else if (button.marker == 1) {
			HideInputViewAnimation();
		}
	}

	private void HideInputViewAnimation() {
		// Slides the view up 500 units, then hides it and puts it back at its original position,
		// so the next show starts from the same place.
		if (inputView.gameObject.activeInHierarchy == false) {
			return;
		}

		float oriX = inputView.transform.localPosition.x;
		float oriY = inputView.transform.localPosition.y;
		float oriZ = inputView.transform.localPosition.z;
		inputView.ChangePositionAnimation(0.3f, oriX, oriY + 500f, UIView.AnimationCurveOption.EaseOut, () => {
			inputView.gameObject.SetActive(false);
			inputView.transform.localPosition = new Vector3(oriX, oriY, oriZ);
		});	    
	}

	private void ShowInputViewAnimation() {
		// Places the view 500 units up and animates it down to its stored position. It returns
		// when the view is already active, so the stored position is never taken mid-slide.
		if (inputView.gameObject.activeInHierarchy) {
			return;
		}

		float oriX = inputView.transform.localPosition.x;
		float oriY = inputView.transform.localPosition.y;

	    inputView.gameObject.SetActive(true);
	    inputView.MovePosition(0f, 500f, 0f);
		inputView.ChangePositionAnimation(0.3f, oriX, oriY, UIView.AnimationCurveOption.EaseOut);
	}

	private void TouchSearchFilterButton(UIButton button) {
		// The input view opens only while the on-screen keyboard is not showing.
		if (TouchScreenKeyboard.visible == false) {
			inputLabelView.Init(string.Empty, 30, true, true);
			ShowInputViewAnimation();
		}
	}

	private void TouchLockButton(UIButton button) {
		// Leaving lock mode saves first and stays in lock mode if the save fails. Entering lock
		// mode is local and only fades in the lock overlay.
		if (button.isSelected) {
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList(obj => {
				if (obj == null) {
					button.isSelected = !button.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut);
				} else {
					UIAlertView.ShowAlert((string)obj, new string[] { Datatable.Inst.dtUIText.ContainsKey(1000) ? Datatable.Inst.dtUIText[1000].Text : "Confirm" });
				}

				SceneManager.Inst.HideLoadingView();
			});
		} else {
			button.isSelected = !button.isSelected;
			lockImage.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut);
		}
	}

	private void TouchFilterButton(UIButton button) {
		// Opens the popup with the current state. Its confirm result arrives in
		// TouchConfirmButton, which CustomInit registered.
		sortPopup.ShowPopUp(filterState, currentSorter, currentSorterState);
	}

	private void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {
		// Nothing is rebuilt when the popup returns the same filter bits, sorter and sorter state.
		if (currentSorterState == sorterButtonState && filterState == filterBitMask && currentSorter == sortType) {
			return;
		} else {
			// Stores the new state, then reruns the filter, sort and search chain.
			filterState = filterBitMask;
			currentSorter = sortType;
			currentSorterState = sorterButtonState;

            FilteringList();
            Sorting();

            SetFilterButtonState();
		    SetNameSearchFilter();
			servantsTableView.Reload(true, true);
		}
	}
}
