/*
 * Holds the inspector settings for building a filter-and-sorter popup: the popup kind, the calling
 * scene, the filter and sorter button lists of each data entry, layout sizes, prefabs and box
 * titles. Two static tables turn each PopupFilter into a sprite name and each PopupSorter into a
 * UIText key. These are the inputs that the check buttons' SetImageButton and SetTextButton
 * accept.
 */
using System.Collections.Generic;
using UnityEngine;
using STExtensions;
/// <summary>
/// 팝업 생성 Class.
/// </summary>
public class PopupMaker : MonoBehaviour {

    /// <summary>
    /// 팝업 타입.
    /// </summary>
    private enum PopupType {
        /// <summary>
        /// None is marked unusable, and FilterAndSorterPopup is the only other kind.
        /// </summary>
        None,               //사용 불가
        FilterAndSorterPopup,    //필터&정렬 팝업
    }

    /// <summary>
    /// 호출하는 씬.
    /// </summary>
    private enum SceneType {
        /// <summary>
        /// Members have no explicit values, so each numeric prefix equals the member's underlying
        /// value, from 0 to 11.
        /// </summary>
        _0_Friend,              //친구리스트
        _1_Atelier_RecipeSort,  //레시피 정렬
        _2_Atelier_ItemSort,    //아이템 정렬
        _3_Club,                //클럽
        _4_MyItem,              //마이 아이템
        _5_Album,               //도감
        _6_ServantPopup1,       //서번트 팝업1: 강화, 스킬, 판매
        _7_ServantPopup2,       //서번트 팝업2: 도감, 육성, 친밀도
        _8_Feed,                //여신상
        _9_Altar,               //제단
        _10_ServantList,        //서번트 목록
        _11_ServantChange,      //서번트 변신
    }

    /// <summary>
    /// 팝업 데이터.
    /// </summary>
    [System.Serializable]
    private class PopupData {
        /// <summary>
        /// Serializable, so each entry's two lists can be edited in the inspector as part of
        /// _popupDatas.
        /// </summary>
        public List<PopupFilter> filterButtons = new List<PopupFilter>();
        public List<PopupSorter> sorterButtons = new List<PopupSorter>();
    }

    /// <summary>
    /// Maps each filter to a sprite name, given as alternating key and value pairs. Init maps to
    /// the empty string, EnemyType_Etc and ChangeType_Etc share one sprite, and Multiple_Ak uses
    /// the sprite name that FilterAndSorterPopup.ShowPopUp puts on its multiple icon outside raid
    /// alliance teams.
    /// </summary>
    static Dictionary<PopupFilter, string> dicFilterIconName = DictionaryExtensions.Create<PopupFilter, string>(new object[] { 
        PopupFilter.Init, string.Empty,
        PopupFilter.Attribute_Holy, "icon_light",
        PopupFilter.Attribute_Darkness, "icon_dark",
        PopupFilter.Attribute_Electric, "icon_thunder",
        PopupFilter.Attribute_Flame, "icon_fire",
        PopupFilter.Attribute_Frozen, "icon_ice",
        PopupFilter.Attribute_None, "icon_none",

        PopupFilter.Rarity_Star1, "icon_star1",
        PopupFilter.Rarity_Star2, "icon_star2",
        PopupFilter.Rarity_Star3, "icon_star3",
        PopupFilter.Rarity_Star4, "icon_star4",
        PopupFilter.Rarity_Star5, "icon_star5",

        PopupFilter.Multiple_Ak, "icon_multiple",

        PopupFilter.SkillType_AttackUp, "icon_skillattack",
        PopupFilter.SkillType_Heal, "icon_skillhealing",
        PopupFilter.SkillType_ReduceDamage, "icon_skilldamagedown",

        PopupFilter.EnemyType_Exceptional, "icon_exceptional",
        PopupFilter.EnemyType_Irregular, "icon_irregular",
        PopupFilter.EnemyType_Intruder, "icon_intruder",
        PopupFilter.EnemyType_Boss, "icon_boss",
        
        
        PopupFilter.EnemyType_Etc, "icon_etc",
        PopupFilter.EnemyType_All, "icon_all",

        PopupFilter.ItemType_Summonstone, "icon_summonstone",
        PopupFilter.ItemType_Use, "icon_use",
        PopupFilter.ItemType_Item, "icon_item",
        PopupFilter.ItemType_SkillUp, "icon_skillup",
        PopupFilter.ChangeType_Event, "icon_event",
        PopupFilter.ChangeType_FustionUp, "icon_fusionup",
        PopupFilter.ChangeType_ExpUp, "icon_expup",
        PopupFilter.ChangeType_Etc, "icon_etc",
    });

    /// <summary>
    /// Maps each sorter to a localized text key, grouped by screen: friend, atelier, club, album
    /// and servant.
    /// </summary>
    static Dictionary<PopupSorter, UIText> dicSorterUItext = DictionaryExtensions.Create<PopupSorter, UIText>(new object[] { 
        PopupSorter.FRIEND_LV, UIText.POPUP_FRIEND_LV,
        PopupSorter.FRIEND_LASTLOGIN, UIText.POPUP_FRIEND_LASTLOGIN,
        PopupSorter.FRIEND_NAME, UIText.POPUP_FRIEND_NAME,
        
        PopupSorter.ATELIER_NORMAL, UIText.ATELIER_RECIPE_SORT_0,
        PopupSorter.ATELIER_ATTRIBUTE, UIText.ATELIER_RECIPE_SORT_1,
        PopupSorter.ATELIER_RARITY, UIText.POPUP_ATELIER_RARITY,

        PopupSorter.CLUB_NORMAL, UIText.CLUB_INFO_SORT_00,
        PopupSorter.CLUB_NAME, UIText.POPUP_CLUB_NAME,
        PopupSorter.CLUB_LV, UIText.POPUP_CLUB_LV,
        PopupSorter.CLUB_LASTLOGIN, UIText.POPUP_CLUB_DATE,
        PopupSorter.CLUB_CLUBPOINT, UIText.POPUP_CLUB_CONTRIBUTION,

        PopupSorter.ALBUM_NUMBER, UIText.POPUP_ALBUM_NUMBER,
        PopupSorter.ALBUM_ATTRIBUTE, UIText.POPUP_ALBUM_ATTRIBUTE,
        PopupSorter.ALBUM_RARITY, UIText.POPUP_ALBUM_RARITY,
        PopupSorter.ALBUM_SERVANT_NAME, UIText.POPUP_ALBUM_NAME,
        PopupSorter.ALBUM_ILLUSTRATOR, UIText.POPUP_ALBUM_ILLUSTRATOR,
        PopupSorter.ALBUM_SERVANT_VOICE, UIText.POPUP_ALBUM_VOICE,

        PopupSorter.SERVANT_DATE, UIText.POPUP_SERVANT_DATE,
        PopupSorter.SERVANT_SERVANTATTRIBUTE, UIText.SERVANTS_SORT1,
        PopupSorter.SERVANT_HP, UIText.POPUP_SERVANT_HP,
        PopupSorter.SERVANT_AK, UIText.POPUP_SERVANT_AK,
        PopupSorter.SERVANT_SERVANTRARITY, UIText.POPUP_SERVANT_RARITY,
        PopupSorter.SERVANT_LV, UIText.POPUP_SERVANT_LV,
        PopupSorter.SERVANT_NORMAL, UIText.POPUP_SERVANT_NORMAL,
        PopupSorter.SERVANT_SKILL_LV, UIText.POPUP_SERVANT_SKILL_LV,
        PopupSorter.SERVANT_NAME, UIText.POPUP_SERVANT_NAME,
        PopupSorter.SERVANT_FUSION, UIText.POPUP_SERVANT_FUSION,
    });

    [SerializeField]
    List<PopupData> _popupDatas = new List<PopupData>();

    /// <summary>
    /// Defaults to None, the first member, until it is set in the inspector.
    /// </summary>
    [SerializeField]
    PopupType popupType;
    [SerializeField]
    SceneType sceneType;
    /// <summary>
    /// 팝업의 위치 x 오프셋 값.
    /// </summary>
    [SerializeField]
    float xOffset;
    /// <summary>
    /// 팝업의 위치 y 오프셋 값.
    /// </summary>
    [SerializeField]
    float yOffset;

    /// <summary>
    /// The default of 680 is 180 wider than the 500 default of filterSorter_buttonBoxWidth.
    /// </summary>
    [SerializeField]
    float popupWidth = 680;
    [SerializeField]
    float topMargin = 80f;
    [SerializeField]
    float bottomMargin = 76f;


    [SerializeField]
    float popupBackgroundTopMargin = 50f;
    [SerializeField]
    float popup_UnderButton_Interval = 240f;
    [SerializeField]
    float filterAndSorter_buttonBoxConfirmInterval = 10f;
    /// <summary>
    /// Public, so other code can set these row counts and image flags as well as the inspector.
    /// Both row counts default to one.
    /// </summary>
    public int filterSorter_filterRowCount = 1;
    public int filterSorter_sorterRowCount = 1;
    /// <summary>
    /// Filters default to image buttons and sorters to text buttons. This matches the two tables:
    /// filters map to sprite names and sorters map to UIText keys.
    /// </summary>
    public bool filterSorter_useFilterButtonImg = true;
    public bool filterSorter_useSorterButtonImg = false;

    /// <summary>
    /// These are private and lack SerializeField, so the inspector does not show them and they keep
    /// their initial values.
    /// </summary>
    float filterSorter_buttonHeight = 60f;
    float filterSorter_tilteBarHeight = 50f;
    float filterSorter_buttonBoxWidth = 500f;
    float filterSorter_buttonHeightInterval = 5f;
    float filterSorter_buttonWidthInterval = 10f;
    float filterSorter_IntervalHeight = 10f;

    [SerializeField]
    GameObject basePopupPrefab;
    [SerializeField]
    GameObject popupButtonBoxPrefab;
    [SerializeField]
    GameObject filterLeftCheckButtonPrefab;
    [SerializeField]
    GameObject filterRightCheckButtonPrefab;
    /// <summary>
    /// Sets whether a clear button is wanted. PopupButtonBox can show or hide its clear button and
    /// wires its TouchUpInside event to the popup's TouchClearButton by method name.
    /// </summary>
    [SerializeField]
    bool clearButton;

    /// <summary>
    /// Title keys, of the type that PopupButtonBox.SetTitle takes.
    /// </summary>
    [SerializeField]
    UIText filterBoxTitle;
    [SerializeField]
    UIText sorterBoxTitle;

    /// <summary>
    /// Typed reference to the popup component. Its ShowPopUp resets the popup and then applies a
    /// filter mask and sorter selection.
    /// </summary>
    FilterAndSorterPopup filterAndSorterPopup;
}
