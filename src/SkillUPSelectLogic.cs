/*
 * Lists the owned servants whose skill can still be levelled, lets the user filter, sort and
 * search them by name, and opens the SkillUP scene for the chosen one. makeDataList builds the
 * full eligible list, FilteringList copies the matching subset into _showDataList, Sorting
 * reorders it in place, and SetNameSearchFilter removes entries whose names do not match. Every
 * rebuild follows that same order, because FilteringList starts again from dataList. The table
 * view's delegates read only _showDataList. The filter mask and search text are restored in
 * SceneInit and saved on hide, the sort choice lives in shared handler data, and the scroll offset
 * is kept only when moving forward.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillUPSelectLogic : LSSceneLogic {
    [SerializeField]
    UITableView selectTableView;

    [SerializeField]
    GameObject SkillUpServantEmptyMessage;

    [SerializeField]
    GameObject servantsTableVIewCellPrefab;

    /// <summary>
    /// dataList holds every eligible servant. _showDataList is the filtered, sorted and searched
    /// view that the table indexes into.
    /// </summary>
    List<ServantsInfo> dataList = new List<ServantsInfo> ();
    List<ServantsInfo> _showDataList = new List<ServantsInfo> ();
    /// <summary>
    /// A bitmask of the chosen filters; 0 means no filter, and every servant is shown.
    /// </summary>
    int filterState = 0;

    [SerializeField]
    FilterAndSorterPopup sortPopup;

    [SerializeField]
    UIButton filterButton;

    /// <summary>
    /// Stored in the shared sort data rather than a field, so the chosen sort outlives this scene.
    /// </summary>
    int currentSorter
    {
        get
        {
            return LSUIHandler.Inst.sceneSortData.skillUp;
        }

        set
        {
            LSUIHandler.Inst.sceneSortData.skillUp = value;
        }
    }

    FilterRightCheckButton.CheckBoxState currentSorterState
    {
        get
        {
            return LSUIHandler.Inst.sceneSortData.skillUpState;
        }

        set
        {
            LSUIHandler.Inst.sceneSortData.skillUpState = value;
        }
    }

    [SerializeField]
    UIView inputView;


    [SerializeField]
    ScrollableLabelView inputLabelView;

    string searchText = string.Empty;

    protected override void SceneInit()
    {
        base.SceneInit ();

        SetUsedFilterState (ref filterState);
        SetUsedNameSerchState (ref searchText);
        // A restored search is also shown in the input label, so the user can see why the list is
        // narrowed.
        if (searchText != string.Empty) {
            inputLabelView.text = searchText;
        }


        SceneManager.Inst.SetDefaultBackbuttonDelegate ();

        CustomInit ();

    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent )
    {
        base.ShowAnimation (endOfShowAnimation, () => {
            // When an offset was saved for this scene, the table is reloaded and scrolled back to
            // that y position before the final reload.
            if (LSUIHandler.Inst.dicTableViewPositionY.ContainsKey("SkillUPSelect")) {
                selectTableView.Reload (false, true);
                selectTableView.SetContentOffset (selectTableView.contentView.transform.localPosition.x, LSUIHandler.Inst.dicTableViewPositionY ["SkillUPSelect"], false);
            }
            selectTableView.Reload (true, false);
        });
    }

    protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
    {
        SaveFilterState (filterState);
        SaveNameSerchSate (searchText);

        // Removing first means the Add below never meets an existing key. A back navigation leaves
        // no saved offset.
        LSUIHandler.Inst.dicTableViewPositionY.Remove ("SkillUPSelect");

        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next) {
            LSUIHandler.Inst.dicTableViewPositionY.Add ("SkillUPSelect", selectTableView.GetContentOffset ().y);
        }

        endOfHideAnimation ();
    }

    void makeDataList() {
        dataList.Clear ();

        foreach (LSHandler.Servant cardInfo in LSHandler.Inst.servants.Values) {
            if (Datatable.Inst.dtServant.ContainsKey (cardInfo.idServant) == true) {
                // Servants are skipped when their skill has no row in the skill table or they are
                // already at the cap; with MaxSkillLevel 5 and iSkillLV 5, the servant is skipped.
                // Servants missing from dtServant are skipped as well.
                if (Datatable.Inst.dtServantSkill.ContainsKey (Datatable.Inst.dtServant [cardInfo.idServant].Skill) == false
                   || Datatable.Inst.dtServant [cardInfo.idServant].MaxSkillLevel <= cardInfo.iSkillLV) {
                    continue;
                }
                ServantsInfo newInfo = makeServantTypeData (cardInfo);
                dataList.Add (newInfo);
            }
        }

        // The empty message reflects the unfiltered eligible list, not what the filters leave.
        SkillUpServantEmptyMessage.SetActive (dataList.Count <= 0);
    }

    ServantsInfo makeServantTypeData(LSHandler.Servant card) {
        ServantsInfo resInfo = new ServantsInfo (card);

        return resInfo;
    }

    void CustomInit()
    {
        sortPopup.SetConfirmButtonAction (TouchConfirmButton);

        makeDataList ();
        // The order matters: filtering rebuilds _showDataList, sorting reorders it, and the name
        // search then removes from the sorted result.
        FilteringList ();
        Sorting ();

        SetNameSearchFilter ();

        SetFilterButtonState ();

        selectTableView.makeCellDelegate = MakeCell;
        selectTableView.countOfCellDelegate = CountOfCell;
        selectTableView.selectCellDelegate = SelectCellDelegate;

        // The skill-up sub-tutorial starts only when at least one servant is eligible and a
        // TutorialManager exists.
        if (dataList.Count > 0 && TutorialManager.Inst) {
            TutorialManager.Inst.CheckAndStartSubTutorial (TutorialManager.Sub_Type.ServantSkillUp);
        }
    }

    GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject resCellObject = null;

        // Cached Object이 존재하는지 체크해서 있으면 그걸 쓰고
        resCellObject = tableView.GetCellObjectInReusedPool ("ServantsCell");

        if(resCellObject == null) {
            // 없으면 Prefab을 이용하여 생성
            resCellObject = GameObject.Instantiate (servantsTableVIewCellPrefab) as GameObject;
        }

        // The index refers to _showDataList, and CountOfCell reports that list's count, so the two
        // stay in step after every rebuild.
        resCellObject.gameObject.GetComponent<UITableViewServantsCell> ().setData (_showDataList[index]);

        return resCellObject;
    }

    int CountOfCell(UITableView tableView)
    {
        return _showDataList.Count;
    }

    void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell) {
        // Taps are ignored while scene data for ServantDetail is present.
        if (LSUIHandler.Inst.dicSceneData.ContainsKey ("ServantDetail") == true) {
            return;
        }

        // The chosen card's id is passed to the SkillUP scene under the "SkillUP" key, replacing
        // any earlier entry.
        LSUIHandler.Inst.dicSceneData.Remove ("SkillUP");
        LSUIHandler.Inst.dicSceneData.Add ("SkillUP", _showDataList [index].cardID);

        SetNameSearchFilter ();
        SceneManager.Inst.LoadSceneAsync ("SkillUP");
    }

    void FilteringList()
    {
        _showDataList.Clear ();

        // With filters set, a servant is kept only when its attribute, rarity and skill type bits
        // all match, and either its attack or its HP multiple matches.
        if (filterState == 0) {
            _showDataList.AddRange (dataList);
        } else {
            foreach (ServantsInfo serv in dataList) {
                if (FilterAndSorterPopup.CheckAttributeFilterBit (filterState, serv.Attribute) &&
                    FilterAndSorterPopup.CheckRarityFilterBit (filterState, (int)serv.Card_Rarity) &&
                    FilterAndSorterPopup.CheckSkillFilterBit (filterState, serv.skillType) &&
                    (FilterAndSorterPopup.CheckMultipleFilterBit (filterState, serv.AkMultipleValue) ||
                        FilterAndSorterPopup.CheckMultipleFilterBit (filterState, serv.HpMultipleValue))) {
                    _showDataList.Add (serv);
                }
            }
        }
    }

    void Sorting() {
        // The sort keys are built from the shared sorter and its check state. SortMagic then
        // reorders the list through the ref argument.
        string[] sortString = SSSortMagician.SortString (currentSorter, currentSorterState);

        SSSortMagician.SortMagic (ref _showDataList, sortString);
    }

    void SetFilterButtonState() {
        if (filterState == 0) {
            filterButton.isSelected = false;
        } else {
            filterButton.isSelected = true;
        }
    }

    void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync (1, true);
    }

    void TouchHelpButton(UIButton button)
    {
        if (TutorialManager.Inst != null) {
            TutorialManager.Inst.StartSubTutorial (TutorialManager.Sub_Type.ServantSkillUpHelp, 0);
        }
    }

    void TouchFilterButton(UIButton button) {
        sortPopup.ShowPopUp(filterState, currentSorter, currentSorterState);
    }

    void TouchConfirmButton(int filterBitMask, int sortType, FilterRightCheckButton.CheckBoxState sorterButtonState) {
        // If nothing changed in the popup, the list is not rebuilt and the table is not reloaded.
        if (currentSorterState == sorterButtonState && filterState == filterBitMask && currentSorter == sortType) {
            return;
        }

        filterState = filterBitMask;
        currentSorter = sortType;
        currentSorterState = sorterButtonState;

        FilteringList ();
        Sorting ();

        SetFilterButtonState ();
        SetNameSearchFilter ();

        selectTableView.Reload (true, true);
    }

    void TouchSearchFilterButton(UIButton button) {
        if (TouchScreenKeyboard.visible == false) {
            // The input view opens with empty text and only when the keyboard is not already on
            // screen.
            inputLabelView.Init (string.Empty, 30, true, true);

            ShowInputViewAnimation ();
        }
    }

    void ShowInputViewAnimation()
    {
        // An already visible view is left alone, so its slide-in animation is not restarted.
        if (inputView.gameObject.activeInHierarchy == true) {
            return;
        }

        float originalPositionX = inputView.transform.localPosition.x;
        float originalPositionY = inputView.transform.localPosition.y;

        inputView.gameObject.SetActive (true);
        // The view is shifted by 500 units on y and then eased back to its recorded position over
        // 0.3 seconds.
        inputView.MovePosition (0f, 500f, 0f);

        inputView.ChangePositionAnimation (0.3f, originalPositionX, originalPositionY, UIView.AnimationCurveOption.EaseOut);
    }

    void HideInputViewAnimation()
    {
        if (inputView.gameObject.activeInHierarchy == false) {
            return;
        }

        float originalPositionX = inputView.transform.localPosition.x;
        float originalPositionY = inputView.transform.localPosition.y;
        float originalPositionZ = inputView.transform.localPosition.z;

        // The view slides 500 units up, then is deactivated and put back at its resting position
        // so the next show starts from the same place.
        inputView.ChangePositionAnimation (0.3f, originalPositionX, originalPositionY + 500f, UIView.AnimationCurveOption.EaseOut, () => {
            inputView.gameObject.SetActive(false);

            inputView.transform.localPosition = new Vector3(originalPositionX, originalPositionY, originalPositionZ);
        });
    }

    void SetNameSearchFilter()
    {
        // An empty search leaves the list as filtering and sorting produced it.
        if (searchText.Length == 0) {
            return;
        }

        // The index steps back after each removal so the element that shifted into slot i is still
        // checked. The match ignores case, so a search for "ar" keeps a servant named "Arthur".
        for (int i = 0; i < _showDataList.Count; i++) {
            if (!_showDataList [i].servantName.ToLower ().Contains (searchText.ToLower ())) {
                _showDataList.RemoveAt (i);
                i--;
            }
        }

        inputLabelView.text = searchText;
        selectTableView.Reload (true, true);
    }

    void TouchInputViewButton(UIButton button)
    {
        inputLabelView.HideKeyboard ();

        // Marker 0 applies the typed text, and marker 1 only closes the input view.
        if (button.marker == 0) {
            // An unchanged search closes the view without touching the list.
            if (searchText.Equals (inputLabelView.text)) {
                HideInputViewAnimation ();
            } else if (inputLabelView.text.Trim ().Length == 0) {
                searchText = string.Empty;
                HideInputViewAnimation ();

                FilteringList ();
                Sorting ();
                selectTableView.Reload (true, true);                
            } else {
                // A new search rebuilds the list first, so names are matched against the current
                // filters rather than an earlier search result; bExist records whether any name
                // matched.
                FilteringList ();
                Sorting ();

                bool bExist = false;
                for (int i = 0; i < _showDataList.Count; i++) {
                    if (!_showDataList [i].servantName.ToLower ().Contains (inputLabelView.text.ToLower ())) {
                        _showDataList.RemoveAt (i);
                        i--;
                    } else {
                        bExist = true;
                    }
                }

                searchText = inputLabelView.text;

                HideInputViewAnimation ();

                // When no name matches, the search is cleared again, the unsearched list is
                // rebuilt and an alert tells the user.
                if (bExist == false) {
                    searchText = string.Empty;
                    FilteringList ();
                    Sorting ();

                    SSAlertView.ShowConfirmAlertView (UIText.SERVANTS_SEARCH_EMPTY);
                }

                selectTableView.Reload (true, true);
            }
        } else if (button.marker == 1) {
            HideInputViewAnimation ();
        }
    }
}
