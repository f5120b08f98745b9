/*
 * Drives the scene that lists owned servants as fusion candidates. It builds a list of servants
 * not yet at both max fusion and max level, narrows it with the two one-shot buttons, the popup's
 * bit-mask filter and the name search, sorts it, and feeds it to the table view through delegates.
 * Tapping a cell either opens the fusion scene with that servant as base or, in lock mode, toggles
 * its lock. Leaving lock mode saves the lock list before the scene may change. Auto fusion groups
 * the visible, eligible servants by type, plans base/material sets, and runs them one doFusion
 * call at a time through a delayed Invoke chain. Filter, search and scroll position are saved on
 * hide and restored on init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FusionServantsSelectLogic : LSSceneLogic {

	/// <summary>
	/// Every owned servant that has a dtServant entry and is not at both max fusion and max level;
	/// rebuilt from scratch by makeDataList.
	/// </summary>
	private List<ServantsInfo> dataList = new List<ServantsInfo>();
	/// <summary>
	/// Filtered, sorted and name-searched subset of dataList; table cell indexes refer to this
	/// list.
	/// </summary>
	private List<ServantsInfo> _showDataList = new List<ServantsInfo>();

	[SerializeField] private UITableView selectTableView;
	[SerializeField] private GameObject servantsTableVIewCellPrefab;
	[SerializeField] private UIButton lockButton;
	[SerializeField] private UIImageView lockImage;
	[SerializeField] private UIButton fusionMaxFilterButton;
	[SerializeField] private UIButton levelMaxFilterButton;
	[SerializeField] private UIButton filterButton;
	[SerializeField] private FilterAndSorterPopup sortPopup;
	[SerializeField] private AutoFusionPopup autoFusionPopup;
	[SerializeField] private UIView inputView;
	[SerializeField] private ScrollableLabelView inputLabelView;

	/// <summary>
	/// Bit mask from the filter popup; 0 means no bit is set, which shows the filter button as
	/// unselected.
	/// </summary>
	private int filterState;
	private string searchText = string.Empty;
	/// <summary>
	/// Scratch list used inside MakeAutoFusionData for servants that would push the current base
	/// past its max fusion.
	/// </summary>
	private List<ServantsInfo> spareList = new List<ServantsInfo>();
	private HashSet<long> materialList = new HashSet<long>();
	/// <summary>
	/// Parallel queues with uidBaseServant: entry k of uidBaseServant is fused with material set k
	/// of hashList, consumed from the front by AutoFusionStart.
	/// </summary>
	private List<HashSet<long>> hashList = new List<HashSet<long>>();
	private List<long> uidBaseServant = new List<long>();
	/// <summary>
	/// Set while an auto-fusion run is in progress so a second tap is ignored.
	/// </summary>
	private bool autoFusionFlag = false;

	/// <summary>
	/// Sort type and direction live in shared LSUIHandler sort data, so they survive leaving and
	/// re-entering the scene.
	/// </summary>
	private int currentSorter
	{
		get { return LSUIHandler.Inst.sceneSortData.fustionServant; }
		set { LSUIHandler.Inst.sceneSortData.fustionServant = value; }
	}

	private FilterRightCheckButton.CheckBoxState currentSorterState
	{
		get { return LSUIHandler.Inst.sceneSortData.fustionServantState; }
		set { LSUIHandler.Inst.sceneSortData.fustionServantState = value; }
	}

	protected override void SceneInit()
	{
		base.SceneInit();

		// Restores the state that HideAnimationBeforeLoadNewScene saved.
		SetUsedFilterState(ref filterState);
		SetUsedOneShotFilterData(ref fusionMaxFilterButton);
		SetUsedOneShotFilterData(ref levelMaxFilterButton);
		SetUsedNameSerchState(ref searchText);

		if (searchText != string.Empty)
		{
			inputLabelView.text = searchText;
		}

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		if (LSUIHandler.Inst.fusionEndMateFlag)
		{
			Mate.Inst.LoadMate((int)(MateBoyAnimationType.FUSION));
			LSUIHandler.Inst.fusionEndMateFlag = false;
		}

		CustomInit();
	}

	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		base.ShowAnimation(endOfShowAnimation, () =>
		{
			// An offset exists only if the scene was left going forward; reload from the top, then
			// jump to the saved offset without animation.
			if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("FusionServantsSelect") == true)
			{
				selectTableView.Reload(isInitPosition: true);
				selectTableView.SetContentOffset(selectTableView.contentView.transform.localPosition.x,
					LSUIHandler.Inst.dicTableViewPositionY["FusionServantsSelect"], isAnimation: false);
			}

			selectTableView.Reload(isInitPosition: false);
		});
	}

	public override bool WillHideScene()
	{
		// While lock mode is on the scene change is refused and the lock list is saved first; on
		// success lock mode is turned off and the pending forward load or back navigation is
		// started again from the callback; on an error string the user stays here.
		if (lockButton.isSelected == true)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
			saveLockingServantList((obj) =>
			{
				SceneManager.Inst.HideLoadingView();

				if (obj == null)
				{
					lockButton.isSelected = !lockButton.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0f);

					if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
					{
						SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
					}
					else
					{
						SceneManager.Inst.BackSceneAsync(1, true);
					}
				}
				else
				{
					SSAlertView.ShowConfirmAlertView((string)obj);
				}
			});
		}

		return lockButton.isSelected == false;
	}

	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		SaveFilterState(filterState);
		SaveOneShotFilterData(fusionMaxFilterButton);
		SaveOneShotFilterData(levelMaxFilterButton);
		SaveNameSerchSate(searchText);

		// Removed before Add because Dictionary.Add throws on a duplicate key; when going back the
		// offset is simply discarded.
		LSUIHandler.Inst.dicTableViewPositionY.Remove("FusionServantsSelect");

		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
		{
			LSUIHandler.Inst.dicTableViewPositionY.Add("FusionServantsSelect", selectTableView.GetContentOffset().y);
		}

		endOfHideAnimation();
	}

	private void makeDataList()
	{
		dataList.Clear();
		foreach (var pair in LSHandler.Inst.servants)
		{
			// 풀돌 카드는 제외
			if (pair.Value.iFusion == pair.Value.maxFusion && pair.Value.iLV == pair.Value.maxLevel) continue;
			// Servants whose idServant has no data table row are left out.
			if (Datatable.Inst.dtServant.ContainsKey(pair.Value.idServant))
			{
				ServantsInfo newServantsInfo = makeServantTypeData(pair.Value);
				dataList.Add(newServantsInfo);
			}
		}
	}

	private ServantsInfo makeServantTypeData(LSHandler.Servant card)
	{
		ServantsInfo servantsInfo = new ServantsInfo(card);
		return servantsInfo;
	}

	private void CustomInit()
	{
		// Order matters: the name search removes entries from the already filtered and sorted
		// list, so it must run last.
		makeDataList();

		FilteringList();
		Sorting();
		SetNameSearchFilter();

		sortPopup.SetConfirmButtonAction(TouchConfirmButton);

		selectTableView.makeCellDelegate = MakeCell;
		selectTableView.countOfCellDelegate = CountOfCell;
		selectTableView.selectCellDelegate = SelectCellDelegate;

		SetFilterButtonState();

		if(TutorialManager.Inst != null)
        {
			TopBar.Inst.ShowAnimation(true, 0.3f);
			BottomBar.Inst.ShowAnimation(true, 0.3f);
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.ServantFusion);
		}

		if (TutorialManager.isProgress)
		{
			TutorialCellSet();
		}
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject newCell = null;
		// Reuses a pooled "ServantsCell" object if available, otherwise instantiates the prefab.
		newCell = tableView.GetCellObjectInReusedPool("ServantsCell");
		if (newCell == null)
		{
			newCell = GameObject.Instantiate(servantsTableVIewCellPrefab);
		}

		newCell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
		
		if (TutorialManager.isProgress)
		{
			// Gives each row a distinct marker during the tutorial; for example, row 2 gets 1002.
			newCell.gameObject.GetComponent<UITableViewServantsCell>().marker = 1000 + index;
		}

		return newCell;
	}

	private void TutorialCellSet()
	{
		// Replaces the user's sort with the fixed "cardID.A" condition while a tutorial is in
		// progress.
		SSSortMagician.SortMagic(ref _showDataList, "cardID.A");
	}

	private int CountOfCell(UITableView tableView)
	{
		return _showDataList.Count;
	}

	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// Taps are ignored while "ServantDetail" scene data is present.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail") == true)
		{
			return;
		}

		if (lockButton.isSelected == false)
		{
			// If the tapped servant is no longer owned, the whole list is rebuilt and reloaded
			// instead of navigating.
			if (LSHandler.Inst.servants.ContainsKey(_showDataList[index].cardID) == false)
			{
				makeDataList();
				FilteringList();
				Sorting();
				SetNameSearchFilter();
				selectTableView.Reload();
			}
			else
			{
				// The chosen base is handed to the FusionServantsFusion scene through
				// LSUIHandler.fusionBase.
				LSUIHandler.Inst.fusionBase = LSHandler.Inst.servants[_showDataList[index].cardID];
				SceneManager.Inst.LoadSceneAsync("FusionServantsFusion");
			}
		}
		else
		{
			// LockAndUnlockServant returns the new lock state, and only the tapped cell is
			// redrawn.
			_showDataList[index].bLock = LSHandler.Inst.LockAndUnlockServant(_showDataList[index].cardID);
			cell.gameObject.GetComponent<UITableViewServantsCell>().setData(_showDataList[index]);
		}
	}

	private void FilteringList()
	{
		_showDataList.Clear();
		foreach (ServantsInfo info in dataList)
		{
			// The one-shot buttons hide servants already at max fusion or at max level.
			if (fusionMaxFilterButton.isSelected == true && info.currentFusion == info.maxFusion)
			{
				continue;
			}

			if (levelMaxFilterButton.isSelected == true && info.LV == info.maxLV)
			{
				continue;
			}

			// Attribute, rarity and skill must all pass; the multiplier check passes if either the
			// attack or the HP multiplier matches.
			if (FilterAndSorterPopup.CheckAttributeFilterBit(filterState, info.Attribute)
				&& FilterAndSorterPopup.CheckRarityFilterBit(filterState, (int)info.Card_Rarity)
				&& FilterAndSorterPopup.CheckSkillFilterBit(filterState, info.skillType)
				&& (FilterAndSorterPopup.CheckMultipleFilterBit(filterState, info.AkMultipleValue)
					|| FilterAndSorterPopup.CheckMultipleFilterBit(filterState, info.HpMultipleValue))
			)
			{
				_showDataList.Add(info);
			}
		}
	}

	private void Sorting()
	{
		string[] sortCondition = SSSortMagician.SortString(currentSorter, currentSorterState);

		SSSortMagician.SortMagic<ServantsInfo>(ref _showDataList, sortCondition);
	}

	private void SetFilterButtonState()
	{
		if (filterState == 0)
		{
			filterButton.isSelected = false;
		}
		else
		{
			filterButton.isSelected = true;
		}
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1);
	}

    private void TouchHelpButton(UIButton button)
    {
        if (TutorialManager.Inst != null)
        {
            TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.ServantFusion, 0);
		}
    }

    /// <summary>
    /// Turning lock mode off saves first and flips the button only when the save returns null;
    /// turning it on flips immediately and fades the lock overlay up to 0.9 alpha.
    /// </summary>
    private void TouchLockButton(UIButton button)
	{

		if (button.isSelected == true)
		{
			SceneManager.Inst.ShowLoadingView(0.3f);
			Action<object> act = delegate (object obj)
			{
				if (obj == null)
				{
					button.isSelected = !button.isSelected;
					lockImage.ChangeAlphaAnimation(0.3f, 0f);
				}
				else
				{
					SSAlertView.ShowConfirmAlertView((string)obj);
				}

				SceneManager.Inst.HideLoadingView();
			};
			saveLockingServantList(act);
		}
		else
		{
			button.isSelected = !button.isSelected;
			lockImage.ChangeAlphaAnimation(0.3f, 0.9f);
		}
	}

	private void saveLockingServantList(Action<object> afterEndAction = null)
	{
		// Iterates over a copy because uids that are no longer owned are removed from the original
		// list inside the loop.
		foreach (long uid in new List<long>(LSHandler.Inst.clientData.lockingServantList))
		{
			if (LSHandler.Inst.servants.ContainsKey(uid) == false)
			{
				LSHandler.Inst.clientData.lockingServantList.Remove(uid);
			}
		}

		// Callers treat a null callback argument as success and otherwise cast it to a string
		// message.
		LSHandler.Inst.doClientDataSet(afterEndAction);
	}

	private void TouchFilterButton(UIButton button)
	{
		sortPopup.ShowPopUp(filterState, currentSorter, currentSorterState);
	}

	private void TouchFusionMaxFilterButton(UIButton button)
	{
		button.isSelected = !button.isSelected;
		FilteringList();
		Sorting();
		SetNameSearchFilter();
		selectTableView.Reload();
	}

	private void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState)
	{
		// Refilters and reloads only if the popup changed the mask, sort type or direction.
		if (currentSorterState != sorterButtonState
			|| filterState != filterBitMask
			|| currentSorter != sortType)
		{
			filterState = filterBitMask;
			currentSorter = sortType;
			currentSorterState = sorterButtonState;
			FilteringList();
			Sorting();
			SetFilterButtonState();
			SetNameSearchFilter();
			selectTableView.Reload();
		}
	}

	private void TouchLevelMaxFilterButton(UIButton button)
	{
		button.isSelected = !button.isSelected;
		FilteringList();
		Sorting();
		SetNameSearchFilter();
		selectTableView.Reload();
	}

	private void ShowAutoFusionButton(UIButton btn)
	{
		if (lockButton.isSelected == false)
		{
			autoFusionPopup.Show();
		}
	}

	private void TouchAutoFusion(UIButton btn)
	{
		if (autoFusionFlag == true)
		{
			return;
		}

		autoFusionFlag = true;

		Dictionary<int, List<ServantsInfo>> satisfiedServantList = new Dictionary<int, List<ServantsInfo>>();

		//로컬서번트에서 조건에 맞는 서번트 추려내기
		string[] checker = GameSetting.Inst.NonAutoFusionServant.Split(',');
		hashList.Clear();
		uidBaseServant.Clear();

		// Candidates come from _showDataList, so the current filters and name search limit what
		// auto fusion can consume.
		for (int i = 0; i < _showDataList.Count; i++)
		{
			if (_showDataList[i].currentFusion == _showDataList[i].maxFusion)
			{
				continue;
			}
			if (_showDataList[i].bLock == true)
			{
				continue;
			}
			if (_showDataList[i].isExploring == true)
			{
				continue;
			}
			bool checkOption = false;
			for (int j = 0; j < checker.Length; j++)
			{
				if (checker[j] == Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID.ToString()) checkOption = true;
			}
			if (checkOption == true) continue;

			if (satisfiedServantList.ContainsKey(Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID))
			{
				satisfiedServantList[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].Add(_showDataList[i]);
			}
			else
			{
				satisfiedServantList[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID] = new List<ServantsInfo>();
				satisfiedServantList[Datatable.Inst.dtServant[_showDataList[i].ServantID].typeID].Add(_showDataList[i]);
			}
		}

		//서번트리스트에 대해서 최적화 진행
		foreach(KeyValuePair<int, List<ServantsInfo>> servantList in satisfiedServantList)
		{
			// Each type group is sorted by currentFusion descending, so the highest-fusion servant
			// becomes the first base.
			servantList.Value.Sort((ServantsInfo left, ServantsInfo right) => { return right.currentFusion.CompareTo(left.currentFusion); });
			GetFusionHashSet(servantList.Value, ref uidBaseServant, ref hashList);
		}

		// The chain starts after 0.1 s; if no plan was produced, the state is reset and the list
		// is rebuilt instead.
		if (uidBaseServant.Count > 0 && hashList.Count > 0)
		{
			Invoke("AutoFusionStart", 0.1f);
		}
		else
		{
			autoFusionFlag = false;
			SceneManager.Inst.HideLoadingView();
			uidBaseServant.Clear();
			hashList.Clear();
			makeDataList();
			FilteringList();
			Sorting();
			SetNameSearchFilter();
			selectTableView.Reload();

			autoFusionPopup.Hide();
		}
	}

	private void AutoFusionStart()
	{
		// Stops without fusing when the two queues differ in length.
		if(uidBaseServant.Count != hashList.Count)
		{
			autoFusionPopup.Hide();

			return;
		}
		SceneManager.Inst.ShowLoadingView(0.3f);
		// Fuses the head base with the head material set; a null result counts as success and the
		// queue heads are dropped.
		LSHandler.Inst.doFusion(uidBaseServant[0], hashList[0].ToArray<long>(), (doFusionResult) =>
		{
			if (doFusionResult == null)
			{
				//합성에 성공했을 때
				uidBaseServant.RemoveAt(0);
				hashList.RemoveAt(0);
				if (uidBaseServant.Count > 0)
				{
					//재합성으로 넘어가기
					Invoke("AutoFusionStart", 0.1f);
				}
				else
				{
					//합성 끝
					SceneManager.Inst.HideLoadingView();
					autoFusionFlag = false;
					uidBaseServant.Clear();
					hashList.Clear();
					makeDataList();
					FilteringList();
					Sorting();
					SetNameSearchFilter();
					selectTableView.Reload();

					autoFusionPopup.Hide();
				}
			}
			else
			{
				//합성에 실패했을 때
				SSAlertView.ShowConfirmAlertView((string)doFusionResult);

				SceneManager.Inst.HideLoadingView();
				autoFusionFlag = false;
				uidBaseServant.Clear();
				hashList.Clear();
				makeDataList();
				FilteringList();
				Sorting();
				SetNameSearchFilter();
				selectTableView.Reload();

				autoFusionPopup.Hide();

				SSAlertView.ShowConfirmAlertView(UIText.AUTOFUSION_ERR_TEXT);
			}
		});
	}

	/// <summary>
	/// Carves plans out of one type group until fewer than two servants remain; each
	/// MakeAutoFusionData call removes at least the base, so the loop ends.
	/// </summary>
	private void GetFusionHashSet(List<ServantsInfo> servantList, ref List<long> uidBaseServant, ref List<HashSet<long>> hashList)
	{
		bool IsContinue = false;

		while (servantList.Count > 0)
		{
			//두개만 가지고 안만들어지면 멈춤
			IsContinue = IsCheckAutoFusion(servantList);

			if (IsContinue == false)
			{
				break;
			}

			MakeAutoFusionData(ref servantList, ref uidBaseServant, ref hashList);
		}
	}

	private void SetNameSearchFilter()
	{
		//이름 검색으로 인한 이름 필터
		if (searchText.Length == 0) return;
		for (int i = 0; i < _showDataList.Count; i++)
		{
			if (_showDataList[i].servantName.ToLower().Contains(searchText.ToLower()) == false)
			{
				_showDataList.RemoveAt(i);
				i--;
			}
		}
		inputLabelView.text = searchText;
		selectTableView.Reload();
	}

	private void TouchInputViewButton(UIButton button)
	{
		inputLabelView.HideKeyboard();

		if (button.marker == (int)BottomButtonMakerIndex.OK)
		{
			// If the OK text is unchanged, the dialog just closes; if it is blank, the search is
			// cleared and the list is rebuilt.
			if (searchText.Equals(inputLabelView.text) == true)
			{
				HideInputViewAnimation();
			}
			else
			{
				if (inputLabelView.text.Trim().Length == 0)
				{
					searchText = string.Empty;
					HideInputViewAnimation();
					FilteringList();
					Sorting();
					selectTableView.Reload();
				}
				else
				{
					FilteringList();
					Sorting();
					// Records whether any servant matched; if none did, the search is cleared and
					// the unsearched list is restored with an alert.
					bool flag = false;
					for (int i = 0; i < _showDataList.Count; i++)
					{
						if (_showDataList[i].servantName.ToLower().Contains(inputLabelView.text.ToLower()) == false)
						{
							_showDataList.RemoveAt(i);
							i--;
						}
						else
						{
							flag = true;
						}
					}
					searchText = inputLabelView.text;
					HideInputViewAnimation();

					if (flag == false)
					{
						searchText = string.Empty;
						FilteringList();
						Sorting();
						SSAlertView.ShowConfirmAlertView(UIText.SERVANTS_SEARCH_EMPTY);
					}

					selectTableView.Reload();
				}
			}
		}
		else if (button.marker == (int)BottomButtonMakerIndex.Cancel)
		{
			HideInputViewAnimation();
		}
	}

	private void HideInputViewAnimation()
	{
		if (inputView.gameObject.activeInHierarchy == false)
		{
			return;
		}

		// Slides the view up by 500, then deactivates it and puts it back at its original position
		// so the next show starts from the same place.
		float originalPositionX = inputView.transform.localPosition.x;
		float originalPositionY = inputView.transform.localPosition.y;
		float originalPositionZ = inputView.transform.localPosition.z;

		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY + 500, complete: () =>
		{
			inputView.gameObject.SetActive(false);
			inputView.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);
		});
	}

	private void ShowInputViewAnimation()
	{
		if (inputView.gameObject.activeInHierarchy == true)
		{
			return;
		}

		float originalPositionX = inputView.transform.localPosition.x;
		float originalPositionY = inputView.transform.localPosition.y;

		inputView.gameObject.SetActive(true);
		// Offsets the freshly activated view, then eases it back to the position read before the
		// move.
		inputView.MovePosition(0, 500);
		inputView.ChangePositionAnimation(0.3f, originalPositionX, originalPositionY, UIView.AnimationCurveOption.EaseOut);
	}

	private void TouchSearchFilterButton(UIButton button)
	{
		if (TouchScreenKeyboard.visible == false)
		{
			// Opens the input with empty text only when the on-screen keyboard is not already
			// visible.
			inputLabelView.Init(string.Empty, 30, true, true);
			ShowInputViewAnimation();
		}
	}

	private bool IsCheckAutoFusion(List<ServantsInfo> servantList)
	{
		int count = servantList.Count;
		//리스트에 카드가 없다면 펑션콜 멈추기
		if (count < 2) return false;

		if ((servantList[count - 1].currentFusion + servantList[count - 2].currentFusion) <= 8) return true;

		return true;
	}

	/// <summary>
	/// Worked example with max fusion 5 and currentFusion [3,2,2,1]: the base is 3; 3+2=5 fits, so
	/// the base uid and one material are queued, and reaching 5 closes the set. The remaining [2,1]
	/// is fused as base 2 plus material 1, and that partial set of 3 is added after the loop.
	/// </summary>
	private void MakeAutoFusionData(ref List<ServantsInfo> servantList, ref List<long> uidBaseServant, ref List<HashSet<long>> hashList)
	{
		spareList.Clear();

		ServantsInfo baseServant = servantList[0];
		HashSet<long> materialList = new HashSet<long>();
		long fusionValue = servantList[0].currentFusion;

		servantList.RemoveAt(0);

		for (int i = 0; i < servantList.Count; i++)
		{
			if ((fusionValue + servantList[i].currentFusion) <= baseServant.maxFusion)
			{
				// The base uid is recorded when the running total still equals the base's own
				// fusion, which is the case for its first accepted material.
				if (baseServant.currentFusion == fusionValue)
				{
					uidBaseServant.Add(baseServant.cardID);
				}

				fusionValue = fusionValue + servantList[i].currentFusion;
				materialList.Add(servantList[i].cardID);
				servantList.RemoveAt(i);
				i--;
			}
			else
			{
				// Servants that would overflow this base are set aside and appended after the
				// re-sorted remainder, so later passes still consider them.
				spareList.Add(servantList[i]);
				servantList.RemoveAt(i);
				i--;
			}

			if (fusionValue == baseServant.maxFusion)
			{
				hashList.Add(materialList);
				break;
			}
		}

		// A set that stayed under max fusion is still queued if it has any material; a base that
		// found no fitting material queues nothing.
		if (materialList.Count > 0 && fusionValue < baseServant.maxFusion)
		{
			hashList.Add(materialList);
		}

		if (servantList.Count > 1)
		{
			servantList.Sort((ServantsInfo left, ServantsInfo right) => { return right.currentFusion.CompareTo(left.currentFusion); });
		}

		for (int i = 0; i < spareList.Count; i++)
		{
			servantList.Add(spareList[i]);
		}
	}
}
