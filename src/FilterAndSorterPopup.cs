using System.Collections.Generic;
using UnityEngine;
using STExtensions;
public class FilterAndSorterPopup : BasePopup {

    /// <summary>
    /// 중첩 팝업
    /// </summary>
    public enum PopupType {
        Album,          //도감
        ServantList,    //서번트 리스트 (앨범 제외)
        ServantFusion,  //서번트 강화
        ServantSkillUp, //서번트 스킬 강화
        ServantSell,    //서번트 판매
        FriendList,     //친구리스트
        AtelierRecipe,  //아틀리에 레시피
        Club,            //클럽
    }
    public static Dictionary<PopupType, int> InitSorter = DictionaryExtensions.Create<PopupType, int>(new object[] {
        PopupType.Album, 400,
        PopupType.ServantList, 500,
        PopupType.ServantFusion, 500,
        PopupType.ServantSkillUp, 500,
        PopupType.ServantSell, 500,
        PopupType.FriendList, 100,
        PopupType.AtelierRecipe, 200,
        PopupType.Club, 301,
    });
    public static Dictionary<PopupType, FilterRightCheckButton.CheckBoxState> InitSorterState = DictionaryExtensions.Create<PopupType, FilterRightCheckButton.CheckBoxState>(new object[] {
        PopupType.Album, FilterRightCheckButton.CheckBoxState.Asc,
        PopupType.ServantList, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.ServantFusion, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.ServantSkillUp, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.ServantSell, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.FriendList, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.AtelierRecipe, FilterRightCheckButton.CheckBoxState.Des,
        PopupType.Club, FilterRightCheckButton.CheckBoxState.Des,
    });

    [SerializeField]
    private UIImageView multipleIcon;
    //필터 상태 비트마스크
    int filterBitMask;
    //정렬 에넘값
    int selectedSorterEnum;
    //정렬 버튼 체크 값
    FilterRightCheckButton.CheckBoxState sorterSelectedButtonState = FilterRightCheckButton.CheckBoxState.Des;

    //버튼 
    [SerializeField]
    List<FilterLeftCheckButton> filterButton = new List<FilterLeftCheckButton>();
    [SerializeField]
    List<FilterRightCheckButton> sorterButton = new List<FilterRightCheckButton>();

    /// <summary>
    /// 필터 상태를 비교한다.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="filter">필터</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckFilterBit(int state, PopupFilter filter) {
        return (state & (int)filter) != 0;
    }

    //====================================================================================================
    #region CheckFilterBit

    //체인지 타입 필터
    static PopupFilter[] ChangeTypeFilters = {
        PopupFilter.ChangeType_Etc,         //기타
        PopupFilter.ChangeType_Event,       //이벤트
        PopupFilter.ChangeType_FustionUp,   //강화
        PopupFilter.ChangeType_ExpUp        //경험치
    };

    //속성 필터
    static PopupFilter[] AttributeFilters = {
        PopupFilter.Attribute_None,         //무
        PopupFilter.Attribute_Frozen,       //빙
        PopupFilter.Attribute_Flame,        //화
        PopupFilter.Attribute_Electric,     //전
        PopupFilter.Attribute_Darkness,     //암
        PopupFilter.Attribute_Holy          //명
    };

    //적 타입 필터
    static PopupFilter[] EnemyTypeFilters = {
        PopupFilter.Init,                   //미사용
        PopupFilter.EnemyType_Irregular,    //이궤 사용
        PopupFilter.EnemyType_Boss,         //보스 사용
        PopupFilter.EnemyType_Exceptional,  //협력 사용
        PopupFilter.EnemyType_Intruder      //난입 사용
    };

    //레어 필터
    static PopupFilter[] RarityFilters = {
        PopupFilter.Init,                   //미사용
        PopupFilter.Rarity_Star1,           //1성
        PopupFilter.Rarity_Star2,           //2성
        PopupFilter.Rarity_Star3,           //3성
        PopupFilter.Rarity_Star4,           //4성
        PopupFilter.Rarity_Star5            //5성
    };

    //스킬 필터
    static PopupFilter[] SkillFilters = {
        PopupFilter.Init,                   //미사용
        PopupFilter.SkillType_AttackUp,     //공증 사용
        PopupFilter.SkillType_Heal,         //회복 사용
        PopupFilter.SkillType_ReduceDamage  //피증 사용
    };

    //발동횟수 필터
    static PopupFilter[] MultipleFilters = {
        PopupFilter.Init,                   //미사용
        PopupFilter.Init,                   //미사용
        PopupFilter.Multiple_Ak,            //1회 사용
        PopupFilter.Multiple_Ak,            //2회 사용
        PopupFilter.Multiple_Ak,            //3회 사용
        PopupFilter.Multiple_Ak,            //4회 이상 사용
    };

    //물품 필터
    static PopupFilter[] ItemTypeFilters = {
        PopupFilter.Init,                 //미사용
        PopupFilter.ItemType_Item,          //아이템
        PopupFilter.ItemType_SkillUp,       //숙련의 책
        PopupFilter.ItemType_Use,           //사용 가능 품목
        PopupFilter.ItemType_Summonstone,   //소환석
        PopupFilter.ItemType_Use,           //사용 가능 품목
        PopupFilter.ItemType_Use,           //사용 가능 품목
        PopupFilter.ItemType_Use,           //사용 가능 품목
        PopupFilter.ItemType_Use            //사용 가능 품목
        ,PopupFilter.ItemType_Use           //사용 가능 품목
        ,PopupFilter.ItemType_Item          //아이템
        ,PopupFilter.ItemType_Item          //아이템
        ,PopupFilter.ItemType_Item          //아이템
        ,PopupFilter.ItemType_Use           //사용 가능 품목
        ,PopupFilter.ItemType_Use           //사용 가능 품목
        ,PopupFilter.ItemType_Use           //사용 가능 품목
        ,PopupFilter.ItemType_Item          //아이템
        ,PopupFilter.ItemType_Item          //아이템
    };

    /// <summary>
    /// 사용하는 필터인지 비교
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="filters">필터들</param>
    /// <returns>사용하는 필터인지 여부</returns>
    static bool CheckUseFilter(int state, params PopupFilter[] filters) {
        for (int i = 0; i < filters.Length; i++) {
            if (filters[i] == PopupFilter.Init) {
                continue;
            }
            if (CheckFilterBit(state, filters[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 필터 상태를 비교한다.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="value">비교 대상 값</param>
    /// <param name="filters">필터들</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckFilterBit(int state, int value, params PopupFilter[] filters) {
        if (!filters.ContainsIndex(value))
            return false;

        if (filters[value] == PopupFilter.Init) {
            return false;
        }

        return CheckFilterBit(state, filters[value]);
    }

    /// <summary>
    /// 필터 상태를 비교한다. 변신 종류 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="changeType">변신 종류</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckChangeTypeFilterBit(int state, int changeType) {
        if (!CheckUseFilter(state, ChangeTypeFilters)) {
            return true;
        }
        return CheckFilterBit(state, changeType, ChangeTypeFilters);
    }

    /// <summary>
    /// 필터 상태를 비교한다. 속성 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="attribute">속성</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckAttributeFilterBit(int state, int attribute) {
        if (!CheckUseFilter(state, AttributeFilters)) {
            return true;
        }
        return CheckFilterBit(state, attribute, AttributeFilters);
    }
    /// <summary>
    /// 필터 상태를 비교한다. 적 타입 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="enemyType">적 타입</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckEnemyTypeFilterBit(int state, int enemyType) {
        if (!CheckUseFilter(state, EnemyTypeFilters)) {
            return true;
        }
        return CheckFilterBit(state, enemyType, EnemyTypeFilters);
    }

    /// <summary>
    /// 필터 상태를 비교한다. 레어 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="rarity">레어</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckRarityFilterBit(int state, int rarity) {
        if (!CheckUseFilter(state, RarityFilters)) {
            return true;
        }
        return CheckFilterBit(state, rarity, RarityFilters);
    }

    /// <summary>
    /// 필터 상태를 비교한다. 스킬 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="skillType">스킬종류</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckSkillFilterBit(int state, int skillType) {
        if (!CheckUseFilter(state, SkillFilters)) {
            return true;
        }
        return CheckFilterBit(state, skillType, SkillFilters);
    }

    /// <summary>
    /// 필터 상태를 비교한다. 발동 횟수 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="multipleValue">발동 횟수</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckMultipleFilterBit(int state, int multipleValue) {
        if (!CheckUseFilter(state,MultipleFilters)) {
            return true;
        }
        return CheckFilterBit(state, multipleValue, MultipleFilters);
    }
    
    /// <summary>
    /// 필터 상태를 비교한다. 물품 필터.
    /// </summary>
    /// <param name="state">필터 상태</param>
    /// <param name="itemTypeValue">물품 필터 값</param>
    /// <returns>해당 필터 동작 여부</returns>
    public static bool CheckItemTypeFilterBit(int state, int itemTypeValue) {
        if (CheckUseFilter(state, ItemTypeFilters))
        {
            return CheckFilterBit(state, itemTypeValue, ItemTypeFilters);
        }
        return true;
    }
    #endregion CheckFilterBit
    /// <summary>
    /// 로드되고 버튼 액션 받음
    /// </summary>
    public void Start() {
        if (this.filterButton.Count > 0)
        {
            for (int i = 0; i < filterButton.Count; i++)
            {
                filterButton[i].SetButtonAction(TouchFilterButton);
            }
        }
        
        if (sorterButton.Count > 0)
        {
            for (int i = 0; i < sorterButton.Count; i++)
            {
                sorterButton[i].SetButtonAction(TouchSorterButton);
            }
        }
    }

    /// <summary>
    /// 필터 버튼 추가.
    /// </summary>
    /// <param name="button"></param>
    public void AddFilterButton(FilterLeftCheckButton button) {
        filterButton.Add(button);
    }

    /// <summary>
    /// 정렬 버튼 추가.
    /// </summary>
    /// <param name="button"></param>
    public void AddSorterButton(FilterRightCheckButton button) {
        sorterButton.Add(button);
    }

    public void SetSelectedSorterButton(int selectButtonIndex, FilterRightCheckButton.CheckBoxState buttonState) {
        sorterButton[selectButtonIndex].SetSelected(buttonState);
    }
    /// <summary>
    /// 팝업 보여주기.
    /// </summary>
    /// <param name="filterMask">보여줄 필터 비트 마스크</param>
    public void ShowPopUp(int filterMask) {
        ShowPopUp(filterMask, 0, FilterRightCheckButton.CheckBoxState.Asc);
    }

    /// <summary>
    /// 팝업 보여주기.
    /// </summary>
    /// <param name="sorterSelectedButtonIndex">보여줄 정렬버튼 인덱스</param>
    /// <param name="sorterSelectedButtonState">보여줄 정렬버튼 상태</param>
    public void ShowPopUp(int sorterSelectedButtonIndex, FilterRightCheckButton.CheckBoxState sorterSelectedButtonState) {
        ShowPopUp(0, sorterSelectedButtonIndex, sorterSelectedButtonState);
    }

    /// <summary>
    /// 팝업 보여주기.
    /// </summary>
    /// <param name="filterMask">보여줄 필터 비트 마스크</param>
    /// <param name="sorterSelectedButtonIndex">보여줄 정렬버튼 인덱스</param>
    /// <param name="sorterSelectedButtonState">보여줄 정렬버튼 상태</param>
    public void ShowPopUp(int filterMask, int sorterSelectedButtonIndex, FilterRightCheckButton.CheckBoxState sorterSelectedButtonState) {
        ShowPopup();
        if(multipleIcon != null)
        {
            if(LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE)
            {
                multipleIcon.SetTk2dImage("icon_filterboss");
            }
            else
            {
                multipleIcon.SetTk2dImage("icon_multiple");
            }
        }
        //초기화
        ResetPopUp();
        //해당 필터 설정
        SetPopup(filterMask, sorterSelectedButtonIndex, sorterSelectedButtonState);
    }

    /// <summary>
    /// 팝업 리셋.
    /// </summary>
    private void ResetPopUp() {
        filterBitMask = 0;
        selectedSorterEnum = -1;
        for (int i = 0; i < filterButton.Count; ++i) {
            filterButton[i].SetCheckOff();
        }
        for (int i = 0; i < sorterButton.Count; ++i) {
            sorterButton[i].SetSelected(FilterRightCheckButton.CheckBoxState.None);
        }
    }

    /// <summary>
    /// 파라미터에 따라 필터 버튼들과 정렬 버튼들 초기화.
    /// </summary>
    /// <param name="filterBitMask">필터 비트 마스크</param>
    /// <param name="selectSorterEnum">선택된 정렬 값</param>
    /// <param name="buttonState">정렬 버튼 상태</param>
    private void SetPopup(int filterBitMask, int selectSorterEnum, FilterRightCheckButton.CheckBoxState buttonState) {
        this.filterBitMask = filterBitMask;
        this.sorterSelectedButtonState = buttonState;
        this.selectedSorterEnum = selectSorterEnum;
        for (int i = 0; i < filterButton.Count; ++i) {
            if ((filterButton[i].marker & filterBitMask) != 0) {
                filterButton[i].SetCheckOn();
            }
            if (filterBitMask != 0) {
                filterButton[i].SetSelective();
            }
            else {
                filterButton[i].SetNonSelective();
            }
        }
        for (int i = 0; i < sorterButton.Count; ++i) {
            if (sorterButton[i].marker == selectSorterEnum) {
                sorterButton[i].SetSelected(buttonState);
            }
        }
    }

    /// <summary>
    /// 초기화 버튼 액션. 필터 초기화.
    /// </summary>
    /// <param name="button">버튼</param>
    private void TouchClearButton(UIButton button) {
        filterBitMask = 0;
        selectedSorterEnum = sorterButton[0].marker;
        sorterSelectedButtonState = FilterRightCheckButton.CheckBoxState.Des;
        for (int i = 0; i < filterButton.Count; ++i) {
            filterButton[i].SetCheckOff();
        }
        for (int i = 0; i < sorterButton.Count; ++i) {
            sorterButton[i].SetSelected(FilterRightCheckButton.CheckBoxState.None);
        }
        for (int i = 0; i < sorterButton.Count; ++i) {
            if (sorterButton[i].marker == selectedSorterEnum) {
                sorterButton[i].SetSelected(sorterSelectedButtonState);
            }
        }
    }

    /// <summary>
    /// 정렬 버튼 액션. 하나의 버튼만 활성화 유지.
    /// </summary>
    /// <param name="button">버튼</param>
    private void TouchSorterButton(UIButton button) {
        selectedSorterEnum = button.marker;
        for (int i = 0; i < sorterButton.Count; ++i) {
            if (sorterButton[i].marker == selectedSorterEnum) {
                sorterSelectedButtonState = sorterButton[i].GetButtonState();
            }
            else {
                sorterButton[i].SetSelected(FilterRightCheckButton.CheckBoxState.None);
            }
        }
    }


    /// <summary>
    /// 필터 버튼 액션. 비트연산.
    /// </summary>
    /// <param name="button">버튼</param>
    private void TouchFilterButton(UIButton button) {
        filterBitMask = filterBitMask ^ button.marker;
        if (!filterButton[0].isSelected && filterBitMask != 0) {
            for (int i = 0; i < filterButton.Count; ++i) {
                filterButton[i].SetSelective();
            }
        }
        else if (filterButton[0].isSelected && filterBitMask == 0) {
            for (int i = 0; i < filterButton.Count; ++i) {
                filterButton[i].SetNonSelective();
            }
        }
    }

    /// <summary>
    /// 확인 버튼 액션. 액션 invoke시 필터 상태와 정렬 인덱스 값 throw.
    /// </summary>
    /// <param name="button">버튼</param>
    protected override void TouchConfirmButton(UIButton button) {
        base.TouchConfirmButton(button);
        //필터 값 이벤트 호출
        base.HidePopup();
        confirmButtonAction(filterBitMask, selectedSorterEnum, sorterSelectedButtonState);
    }

    /// <summary>
    /// 취소 버튼 액션.
    /// </summary>
    /// <param name="button">버튼</param>
    protected override void TouchCancelButton(UIButton button) {
        base.TouchCancelButton(button);
        base.HidePopup();
        if (cancelButtonAction != null) {
            cancelButtonAction();
        }
    }
}
