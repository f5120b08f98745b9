/*
 * Drives a recipe-crafting screen with three tabs: Hot, SummonStone and Item. MakeDataList splits
 * the recipes usable at the current grade into per-tab source lists in _useableRecipeList.
 * _recipeList holds the rows actually shown, and the table view reads it through CountOfCell and
 * MakeCell. Tab switches and the popups' shared confirm callback rebuild, filter and sort
 * _recipeList, then reload the table. The summon-stone sort key and direction live in
 * LSUIHandler.Inst.sceneSortData. The tab and the item filter mask are written back when the scene
 * hides, so all of these persist across visits.
 */
using System.Collections.Generic;
using UnityEngine;
using static _Datatable;
using System.Linq;

public class AtelierSceneLogic : LSSceneLogic {
	#region Unity serialized
	public UITableView recipeTableView;
    public DetailPopupView itemDetailPopupView;
    
    public STParticleController recipeMakeSuccessEffect;

    public UIButton filterButton;
    public GameObject recipeCellPrefab;
    public TapButtonControl tapButtonControl;
	public UILabel EtherCountLabel;

    public FilterAndSorterPopup recipeSortingPopup;
    public FilterAndSorterPopup itemSortingPopup;
	#endregion

	#region 변수

	/// <summary>
	/// Rows the table shows. The field is reassigned by Distinct().ToList(), so other code must
	/// read the field each time rather than keep the list.
	/// </summary>
	List<Recipe> _recipeList = new List<Recipe>();
	/// <summary>
	/// Per-tab source lists, built once in MakeDataList. Later code only copies or sorts them, and
	/// _recipeList is always rebuilt from them.
	/// </summary>
	Dictionary<AtelierTabType, List<Recipe>> _useableRecipeList = new Dictionary<AtelierTabType, List<Recipe>>();

	/// <summary>
	/// Seeded from LSUIHandler.Inst.atelierTabType and written back there on hide. MakeDataList may
	/// override it.
	/// </summary>
	private AtelierTabType atelierTabTypeState;

	/// <summary>
	/// Bitmask for the Item tab filter. A value of 0 leaves the filter button unselected in
	/// SetFilterButtonState.
	/// </summary>
	private int itemPopup_FilterState;
	/// <summary>
	/// Backed by the shared sort data, so the value outlives the scene. CompareSummonStone reads it
	/// on every comparison.
	/// </summary>
	private int recipePopup_currentSorter {
		get {
			return LSUIHandler.Inst.sceneSortData.atelier;
		}
		set {
			LSUIHandler.Inst.sceneSortData.atelier = value;
		}
	}
	private FilterRightCheckButton.CheckBoxState recipePopup_currentSorterState{
		get {
			return LSUIHandler.Inst.sceneSortData.atelierState;
		}
		set {
			LSUIHandler.Inst.sceneSortData.atelierState = value;
		}
	}
	#endregion


	#region 재정의
	/// <summary>
	/// Both popups get the same TouchConfirmButton, which tells them apart by the current tab. The
	/// item-update subscription here is paired with the removal in DestroyScene.
	/// </summary>
	protected override void SceneInit() {
		base.SceneInit();

		// 리스트 필터상태 복원
		SetUsedFilterState(ref itemPopup_FilterState);

		// custom init
		CustomInit();

		//Local event
		LSHandler.Inst.items.OnUpdated += OnUpdatedItem;

        itemSortingPopup.SetConfirmButtonAction(TouchConfirmButton);
        recipeSortingPopup.SetConfirmButtonAction(TouchConfirmButton);
    }

	/// <summary>
	/// Removing the handler stops the item store from calling OnUpdatedItem on this scene after it
	/// is gone.
	/// </summary>
	public override void DestroyScene() {
		base.DestroyScene();

		//Local event
		LSHandler.Inst.items.OnUpdated -= OnUpdatedItem;
	}
	/// <summary>
	/// The table is filled only in the callback that runs after the base show animation finishes.
	/// </summary>
	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
		base.ShowAnimation(endOfShowAnimation, ()=> {
			recipeTableView.Reload(true, false);
		});
	}
	/// <summary>
	/// The filter mask and tab are stored before the base hide starts, so the next visit reopens on
	/// the same tab and filter.
	/// </summary>
	protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation) {
        SaveFilterState(itemPopup_FilterState);

		LSUIHandler.Inst.atelierTabType = atelierTabTypeState;

		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }
	#endregion

	#region 초기화
	void CustomInit() {
		// back 버튼 동작 리셋
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// Must be read before MakeDataList, which may replace it for the tutorial or an empty Hot
		// list.
		atelierTabTypeState = LSUIHandler.Inst.atelierTabType;

		// 튜토리얼 체크
		if (TutorialManager.Inst) {
			TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.Atelier);
		}

		// 리스트 테이블뷰 delegate
		MakeDataList();
		// The delegates are attached after MakeDataList, so the first count already sees the built
		// list.
		recipeTableView.makeCellDelegate = MakeCell;
		recipeTableView.countOfCellDelegate = CountOfCell;

		EtherCountLabel.text = LSHandler.Inst.user.iEther.ToString();

		SetTapButtons();
		SetFilterButton();
	}

	/// <summary>
	/// The grade comes from GetLesson(3), or 0 when that is null. The SummonStone tab gets recipes
	/// whose item type is SummonStone, the Item tab gets all others, and the Hot tab gets those
	/// with IsHot == 1, so a Hot recipe also sits in one of the other two lists. Any exception is
	/// only logged, which can leave the lists partly built.
	/// </summary>
	void MakeDataList() {
		try {
			var lesson = LSHandler.Inst.GetLesson(3);
			var grade = lesson != null ? lesson.iGrade : 0;

			var recipeList = DatatableManager.GetUseableRecipe(grade);

			_useableRecipeList[AtelierTabType.SummonStone] = recipeList.FindAll((Recipe recipe) => DatatableManager.GetItemType(recipe.Item_ID) == (int)ItemType.SummonStone);
			_useableRecipeList[AtelierTabType.SummonStone].Sort(CompareSummonStone);

			_useableRecipeList[AtelierTabType.Item] = recipeList.FindAll((Recipe recipe) => DatatableManager.GetItemType(recipe.Item_ID) != (int)ItemType.SummonStone);
			_useableRecipeList[AtelierTabType.Item].Sort(CompareItem);

			_useableRecipeList[AtelierTabType.Hot] = recipeList.FindAll((Recipe recipe) => recipe.IsHot == 1);
			
			// The Hot list is sorted through CompareSummonStone, which reads the persisted sorter.
			// The sorter is therefore swapped to 200 with state Des for this one sort, then
			// restored, so the player's saved choice is untouched.
			var temp = recipePopup_currentSorter;
			recipePopup_currentSorter = 200;

			var temp2 = recipePopup_currentSorterState;
			recipePopup_currentSorterState = FilterRightCheckButton.CheckBoxState.Des;

			_useableRecipeList[AtelierTabType.Hot].Sort(CompareSummonStone);

			recipePopup_currentSorter = temp;
			recipePopup_currentSorterState = temp2;

			// 튜토리얼이면 상시로 아이템 탭
			if (TutorialManager.isProgress) {
				atelierTabTypeState = AtelierTabType.Item;
			}

			// 만들수 있는 추천 아이템이 없으면 소환석 탭으로 시작
			else if (_useableRecipeList[AtelierTabType.Hot].Count == 0 && atelierTabTypeState == AtelierTabType.Hot) {
				atelierTabTypeState = AtelierTabType.SummonStone;
			}

			// 맨 처음 리스트
			_recipeList.Clear();
			_recipeList.AddRange(_useableRecipeList[atelierTabTypeState]);
			// Distinct drops repeated entries and returns a new list.
			_recipeList = _recipeList.Distinct().ToList();
		} catch (System.Exception e) {
			Debug.LogError(e.ToString());
		}
	}

	void SetTapButtons() {
        // The button index is cast straight to AtelierTabType, so the button order must match the
        // enum order.
        tapButtonControl.Init((int)atelierTabTypeState);

        // tap button 설정
        tapButtonControl.SetButtonDelegate(
			(control, tapButton, buttonIndex) => {
				atelierTabTypeState = (AtelierTabType)buttonIndex;

				SetFilterButton();

                _recipeList.Clear();
				_recipeList.AddRange(_useableRecipeList[atelierTabTypeState]);
                _recipeList = _recipeList.Distinct().ToList();

                // The Hot tab is shown in its source order. SummonStone is re-sorted with the
                // current sorter. Item is first rebuilt through the saved mask, then sorted.
                if (atelierTabTypeState == AtelierTabType.SummonStone) {
					SortSummonStoneList();
					SetFilterButtonState();
				}
				else if (atelierTabTypeState == AtelierTabType.Item) {
					FilterItemList(itemPopup_FilterState);
					SortItemList();
					SetFilterButtonState();
				}

				recipeTableView.Reload(true, true);
			}
		);
    }

	void SetFilterButton() {
		// Disabled on the Hot tab, because TouchFilterButton opens no popup there.
		filterButton.isDisabled = AtelierTabType.Hot == atelierTabTypeState;

		switch (atelierTabTypeState) {
		case AtelierTabType.Hot:
			filterButton.isSelected = !(AtelierTabType.Hot == atelierTabTypeState);
			break;
		case AtelierTabType.SummonStone:
			filterButton.isSelected = !(AtelierTabType.SummonStone == atelierTabTypeState);
			break;
		case AtelierTabType.Item:
			filterButton.isSelected = !(AtelierTabType.Item == atelierTabTypeState);
			break;
		default:
			break;
		}
	}
	#endregion

	#region 소환석 리스트
	void SortSummonStoneList() {
		_recipeList.Sort(CompareSummonStone);
	}

	/// <summary>
	/// The primary key is chosen by the persisted sorter. Ties, and unknown sorter values, fall
	/// back to SortNum with the higher value first, and Des negates the whole result, tie-break
	/// included. Example: under ATELIER_RARITY with equal rarity and attribute, and SortNum 5
	/// versus 8, 8.CompareTo(5) gives 1, so the second recipe comes first. Under Des the order
	/// flips.
	/// </summary>
	int CompareSummonStone(Recipe recipe1, Recipe recipe2) {
        int result = 0;

		switch ((PopupSorter)recipePopup_currentSorter) {
		// 속성
		case PopupSorter.ATELIER_ATTRIBUTE:
            result = DatatableManager.GetItemAttribute(recipe1.Item_ID).CompareTo(DatatableManager.GetItemAttribute(recipe2.Item_ID));
			break;
		
        // 도감
        case PopupSorter.ATELIER_NORMAL:
            result = recipe2.SortNum.CompareTo(recipe1.SortNum);
            break;

		// 레어리티
		case PopupSorter.ATELIER_RARITY:
            result = Datatable.Inst.dtItem[recipe1.Item_ID].AltarRarity.CompareTo(Datatable.Inst.dtItem[recipe2.Item_ID].AltarRarity);

			if (result == 0) {
				result = DatatableManager.GetItemAttribute(recipe1.Item_ID).CompareTo(DatatableManager.GetItemAttribute(recipe2.Item_ID));
			}
            break;

		default:
            break;
        }

        if (result == 0) {
            result = recipe2.SortNum.CompareTo(recipe1.SortNum);
        }

		if (recipePopup_currentSorterState == FilterRightCheckButton.CheckBoxState.Des) {
			result = -result;
		}

		return result;
	}
	#endregion

	#region 아이템 리스트
	/// <summary>
	/// Rebuilds from the full Item source list rather than the current rows, so successive filters
	/// never compound. Each recipe's item type is tested against the mask.
	/// </summary>
	private void FilterItemList(int filterBitMask) {
		_recipeList.Clear();

		// 필터링
		foreach(var recipe in _useableRecipeList[AtelierTabType.Item]) {
			if (FilterAndSorterPopup.CheckItemTypeFilterBit(filterBitMask, DatatableManager.GetItemType(recipe.Item_ID))) {
				_recipeList.Add(recipe);
			}
		}
	}

	/// <summary>
	/// A highlighted button means a non-zero item filter. The SummonStone tab is always shown
	/// unselected.
	/// </summary>
	void SetFilterButtonState() {
		if (atelierTabTypeState == AtelierTabType.SummonStone) {
			filterButton.isSelected = false;
		}
		else {
			if (itemPopup_FilterState == 0) {
				filterButton.isSelected = false;
			}
			else {
				filterButton.isSelected = true;
			}
		}
	}

	void SortItemList() {
		_recipeList.Sort(CompareItem);
	}

	/// <summary>
	/// During the tutorial, the recipe matching Tutorial_RecipeID sorts before all others.
	/// Otherwise recipes sort by ascending SortNum, so SortNum 1 precedes 3.
	/// </summary>
	int CompareItem(Recipe recipe1, Recipe recipe2){
		if (TutorialManager.isProgress) {
			if (recipe1.RecipeID == recipe2.RecipeID)
				return 0;
			if (recipe1.RecipeID == GameSetting.Inst.Tutorial_RecipeID)
				return -1;
			else if (recipe2.RecipeID == GameSetting.Inst.Tutorial_RecipeID)
				return 1;
		}
		return recipe1.SortNum.CompareTo(recipe2.SortNum);
	}
	#endregion

	#region tableview
	int CountOfCell(UITableView tableView){
		return _recipeList.Count;
	}
	/// <summary>
	/// Takes a pooled "RecipeCell" object or instantiates the prefab. Data and delegates are
	/// reassigned on every call, so reused cells never keep a stale row. Both the make button and
	/// the instant-craft button route to TouchedRecipeMakeButton.
	/// </summary>
	GameObject MakeCell(UITableView tableView, int index){
		GameObject cellObject = null;
		cellObject = tableView.GetCellObjectInReusedPool("RecipeCell");
		if (cellObject == null)
			cellObject = Instantiate(recipeCellPrefab);

		UITableViewRecipeCell cell = cellObject.GetComponent<UITableViewRecipeCell>();
		cell.SetData(_recipeList[index].RecipeID);
		cell.itemDetailPopupView = itemDetailPopupView;
		cell.touchRecipeMakeButtonDelegate = TouchedRecipeMakeButton;
        cell.touchInstantCraftButtonDelegateMethod = TouchedRecipeMakeButton;

		return cellObject;
	}
	#endregion

	#region EVENT
	/// <summary>
	/// Only visible cells are updated. Off-screen rows get fresh data when MakeCell runs SetData
	/// for them.
	/// </summary>
	void OnUpdatedItem(int idItem, LSHandler.Item item){
		for(var i = 0; i < recipeTableView.showCells.Count; ++i){
			var cell = recipeTableView.showCells[i].cellObject.GetComponent<UITableViewRecipeCell>();
			cell.UpdateData(idItem);
		}
	}

	/// <summary>
	/// The steps are chained: the sound plays, then the cell's outcome effect, then the success
	/// particle, and LoadMate(39) runs only after the particle finishes.
	/// </summary>
	void TouchedRecipeMakeButton(UITableViewRecipeCell cell) {
		SoundManager.Inst.PlayEffect(SoundEffect.N_ATELIER_ITEM_MAKE);

		cell.outcomeItem.ShowEffect(
			(System.Action)(() => {
				recipeMakeSuccessEffect.Play(
					(System.Action)(() => {
						Mate.Inst.LoadMate(39);
					})
				);
			})
		);
    }
    #endregion

    #region Navigation

    void TouchHomeSubMenuButton() {
		LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.Normal;
		SceneManager.Inst.LoadSceneAsync("MyItem");
	}
    void TouchPurifyButton() {
        LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.Normal;
        SceneManager.Inst.LoadSceneAsync("Purify");
    }
	void TouchBackButton() {
		SceneManager.Inst.BackSceneAsync(1);
	}
    #endregion

    #region FilterAndSorter
    /// <summary>
    /// The Hot tab has no branch, so nothing opens there.
    /// </summary>
    void TouchFilterButton(UIButton button) {
		if (atelierTabTypeState == AtelierTabType.SummonStone) {
			recipeSortingPopup.ShowPopUp(0, recipePopup_currentSorter, recipePopup_currentSorterState);
		}
		else if (atelierTabTypeState == AtelierTabType.Item) {
			itemSortingPopup.ShowPopUp(itemPopup_FilterState);
		}
	}

	/// <summary>
	/// The early returns skip the re-sort and reload when nothing changed. The sorter is stored
	/// before sorting because CompareSummonStone reads it. The mask is ignored on SummonStone, and
	/// the sort type is ignored on Item.
	/// </summary>
	void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {
		if (atelierTabTypeState == AtelierTabType.SummonStone) {
			if (sortType == recipePopup_currentSorter && recipePopup_currentSorterState == sorterButtonState)
				return;

            recipePopup_currentSorter = sortType;
            recipePopup_currentSorterState = sorterButtonState;

			SortSummonStoneList();
            SetFilterButtonState();
            recipeTableView.Reload(true, true);
		}
        else if (atelierTabTypeState == AtelierTabType.Item) {
			if (filterBitMask == itemPopup_FilterState)
				return;

            itemPopup_FilterState = filterBitMask;

            FilterItemList(itemPopup_FilterState);
            SortItemList();
            SetFilterButtonState();
            recipeTableView.Reload(true, true);
        }
	}
    #endregion
}
