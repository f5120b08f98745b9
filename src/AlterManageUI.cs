/*
 * Runs a popup that manages one PVP actor and its class. It has a manage tab for character
 * level-up and AP charge, and a class tab whose sub-pages show class info, enchanting and class
 * change. It also has a summon view and a class-only enchant view used when there is no actor. The
 * three Show entry points set _tapState, _subTapSate, _pvpActor and _pvpClass, route the back
 * button to HidePopup, open the AlterSidianInfoDetailUI singleton and lay out the buttons. Touch
 * handlers change the sub-tab state and then call SetBackButton and SetPopupObj, which toggle the
 * panels and re-init the views from LSHandler.m_MyPVPData. Server calls report success with a null
 * callback, after which the views are refreshed; any other callback value is shown as an alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static _Datatable;

/// <summary>
/// Alter Sidian Manage UI Script
/// </summary>

public class AlterManageUI : AlterSidianInfoDetailUI
{

    /// <summary>
    /// Assigned in Start, so it holds whichever instance ran Start most recently.
    /// </summary>
    public static AlterManageUI m_this_manage;

    
    /// <summary>
    /// Selects the page shown inside the class tab. SetBackButton hides the back button only for
    /// None, and SetPopupObj activates one class panel per non-None value.
    /// </summary>
    public enum SubTapState { None, ClassManage, Enchant, ChangeJob }
    
    // Canva Target
    public enum TapState { NoTap, Manage, Class, Summon }
    public STButton closeButton;
    public STButton summonButton;

    public STButton alterSidianLevelUpButton;

    public STText alterSidianLevelUpText;

    public STButton manageButton;
    public STButton classManageButton;
    public STButton backButton;

    public GameObject manageObj;
    public GameObject classManageObj;
    public GameObject enchantObj;
    public GameObject changeJobObj;
    public STText enchantPriceText;
    public STText enchantSelectClassCountText;
    public STText enchantPercentText;
    /// <summary>
    /// Sprites swapped between manageButton and classManageButton to mark which tab is selected.
    /// </summary>
    public Sprite tap_on, tap_off;

    public VScrollView EnchantScrollView;
    /// <summary>
    /// The same prefab is instantiated for cells in both the enchant list and the change-class
    /// list.
    /// </summary>
    public GameObject enchantClassSlotPreFab;

    public VScrollView ChangeClassScrollView;

    public ManageClassInfoControll classViewInfo;
    public EnchantClassInfoControll enchantViewInfo;
    public ChangeClassInfoControll changeViewInfo;
    public ManageAlterSidianInfoControll characterViewInfo;

    public AlterSidianEnchantResultPopup alterSidianEnchantResultPopup;
    public AlterSidianCharactorInfoView charactorInfoView;
    public HelpPopup helpPoup;

    public GameObject apObject;

    /// <summary>
    /// Starts as Manage, but every Show entry point overwrites it before the first layout.
    /// </summary>
    TapState _tapState = TapState.Manage;
    SubTapState _subTapSate = SubTapState.None;

    /// <summary>
    /// A null _pvpActor marks class-only mode. Enchant, price, percent, class level-up and skill
    /// level-up code then read _pvpClass instead.
    /// </summary>
    PVPActor _pvpActor = null;
    PVPClass _pvpClass = null; // no actor manage
    /// <summary>
    /// Set only by ShowSummonPopup and read only by TouchSummonButton, so summoning depends on that
    /// entry point having run first.
    /// </summary>
    _Datatable.PvPPackShop _pvpPackShop;

    /// <summary>
    /// Shared by both scroll views. A cell at index i is built from classList[i], so loading one
    /// list replaces the data the other list's cell delegate would read.
    /// </summary>
    List<PVPClass> classList = new List<PVPClass>();
    /// <summary>
    /// Slots picked as enchant material. Its Count drives the price and the "picked/max" text, and
    /// TouchEnchantClassSlot caps it at PvPServantClass_Enchant_SelectMax.
    /// </summary>
    List<AlterSidianClassSlot> enchantPickList = new List<AlterSidianClassSlot>();

    /// <summary>
    /// Filled with the pick count and the maximum, for example "2/5".
    /// </summary>
    string selectCountTextFomat = "{0}/{1}";

    public GameObject EmptyEnchantClassText;

    /// <summary>
    /// The slot picked as the new class on the change-job page, or null when nothing is picked. It
    /// is cleared when that page is rebuilt and after a successful change.
    /// </summary>
    AlterSidianClassSlot changeClassSelectPvpSlot;

    /// <summary>
    /// Invoked with the purchased pack after a successful summon, before the popup closes.
    /// </summary>
    public System.Action<PvPPackShop> summonAction;

    void Start()
    {
        m_this_manage = this;
    }

    #region MANAGE_PART

    public void ShowManagePopup(PVPActor pvpActor, TapState tapState = TapState.Manage)
    {
        _tapState = tapState;
        _pvpActor = pvpActor;
        // The delegate makes the device back button close this popup. HidePopup then restores the
        // default delegate.
        SceneManager.Inst.SetBackButtonDelegate(() => { HidePopup(); });
        MonoSingle<AlterSidianInfoDetailUI>.mThis.ShowForPVPLobbyActorInfo(pvpActor, () => { });
        // SetManagePopup assigns TapState.Manage again, so the tapState argument stored above is
        // overwritten.
        SetManagePopup();
    }

    public void ShowSummonPopup(PVPActor pvpActor, _Datatable.PvPPackShop pvpPackShop, TapState tapState = TapState.Summon)
    {
        // The AP object is shown only when the actor's idServant is already a key in
        // m_AlterSidians.
        if (!LSHandler.m_MyPVPData.m_AlterSidians.ContainsKey(pvpActor.idServant))
        {
            apObject.SetActive(false);
        }
        else
        {
            apObject.SetActive(true);
        }
        _tapState = tapState;
        _pvpActor = pvpActor;
        _pvpPackShop = pvpPackShop;

        SceneManager.Inst.SetBackButtonDelegate(() => { HidePopup(); });
        MonoSingle<AlterSidianInfoDetailUI>.mThis.ShowForPVPLobbyActorInfo(pvpActor, () => { });
        // SetSummonPopup forces _tapState to Summon and reads _pvpActor, so the actor must be
        // assigned first, as it is here.
        SetSummonPopup();
    }

    /// <summary>
    /// 아직 actor가 없을 때 ! 미지고용 알터시디안 정보 보여줄 때 쓰는 함수 ! 
    /// </summary>
    public void ShowClassManagePopup(PVPClass pvpClass, TapState tapState = TapState.NoTap)
    {
        // The tab is forced to Class/Enchant whatever tapState is passed. Clearing _pvpActor makes
        // every later branch fall back to _pvpClass.
        _tapState = TapState.Class;
        _subTapSate = SubTapState.Enchant;
        _pvpClass = pvpClass;
        _pvpActor = null;
        SceneManager.Inst.SetBackButtonDelegate(() => { HidePopup(); });
        // Show is used rather than ShowForPVPLobbyActorInfo because there is no actor to display.
        MonoSingle<AlterSidianInfoDetailUI>.mThis.Show(() => { });
        SetClassManagePopup();

    }

    /// <summary>
    /// Builds the same enchant page as the Enchant branch of SetPopupObj, but from _pvpClass only
    /// and without reading m_AlterSidians. It also hides both tab buttons, the close button and the
    /// summon button.
    /// </summary>
    void SetClassManagePopup()
    {
        manageButton.gameObject.SetActive(false);
        classManageButton.gameObject.SetActive(false);
        classManageObj.SetActive(false);
        enchantObj.SetActive(true);

        manageButton.gameObject.SetActive(false);
        classManageButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        summonButton.gameObject.SetActive(false);

        classManageObj.SetActive(false);
        enchantObj.SetActive(true);
        changeJobObj.SetActive(false);

        // The view is initialised from the bare class, because this mode has no actor.
        enchantViewInfo.Init(_pvpClass);

        EnchantScrollViewSetData();

        // The picks are cleared after the list is rebuilt, so the texts below start at 0 picks and
        // a price of 0.
        enchantPickList.Clear();
        SetEnchatPercentText();
        SetPriceText();
        SetSelectFrameText();
        manageObj.SetActive(false);
    }

    public void SetSummonPopup()
    {
        _tapState = TapState.Summon;

        closeButton.gameObject.SetActive(false);
        summonButton.gameObject.SetActive(true);
        manageButton.gameObject.SetActive(false);
        classManageButton.gameObject.SetActive(false);
        // The button label comes from the helper keyed by the actor's idServant, not from
        // _pvpPackShop.PriceValue, which is what TouchSummonButton checks gold against.
        summonButton.GetComponentInChildren<Text>().text = DarkBravatiaHelper.GetAlterPackPriceIdBySidianId(_pvpActor.idServant).ToString();
        charactorInfoView.Init(_pvpActor);
    }

    public void SetManagePopup()
    {
        _tapState = TapState.Manage;
        _subTapSate = SubTapState.None;
        manageButton.gameObject.SetActive(true);
        classManageButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
        summonButton.gameObject.SetActive(false);
        // TouchCharactorManageTap already calls SetBackButton and SetPopupObj, so the two calls
        // below lay out the manage tab a second time.
        TouchCharactorManageTap();


        //1. 캐릭터 레벨 
        //2. 캐릭터 클레스 정보 -> ( 다른 매니지 클레스 정보 갱신 )
        //3. 현재 캐릭터 AP 수치 

        SetBackButton();
        SetPopupObj();
    }
    public void SetPopupUI() { }


    /// <summary>
    /// Undoes what the Show methods set up: the default back delegate comes back, the popup touch
    /// block is lifted and the detail UI singleton is closed.
    /// </summary>
    public void HidePopup()
    {
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        MonoSingle<TouchBlockForPopUp>.mThis.Block = false;
        MonoSingle<AlterSidianInfoDetailUI>.mThis.Close();
    }
    #endregion // MANAGE_PART

    #region SUMMON_PART 알터시디안 소환 파트 부분 !
    public void TouchSummonButton()
    {
        //  소환 가능한지 체크 ! 
        if (LSHandler.Inst.user.iGold < _pvpPackShop.PriceValue)
        {
            // Gold is checked against the pack price before anything else, so the later checks run
            // only when the user can pay.
            SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_GOLD_NOT_ENOUGH);
            return;
        }
        // 소환 조건에 맞는지 ! 
        if (DarkBravatiaHelper.FindAlterAvailServantUidByServantID(_pvpPackShop.ServantID) == -1L)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTERSUMMON_NOT_ENOUGHT_SIDIAN_CONDITION);
            return;
        }
        SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.PVPPACK_PURCHASE_POPUP_TITLE, _pvpPackShop.PriceValue, DatatableManager.GetServantNameByID(_pvpPackShop.ServantID)), (alertview) =>
        {
            SceneManager.Inst.ShowLoadingView();
            // The helper is queried again when the user confirms, so the uid sent is the one
            // available at confirm time, not the one found by the check above.
            LSHandler.Inst.doAlterSidianPackSummon(_pvpPackShop.ID, DarkBravatiaHelper.FindAlterAvailServantUidByServantID(_pvpPackShop.ServantID), (callback) =>
            {
                SceneManager.Inst.HideLoadingView();
                // A null callback means success: the pack is reported through summonAction, the
                // popup closes and a success message names the servant.
                if (callback == null)
                {
                    Debug.LogWarning("succe");
                    summonAction.Invoke(_pvpPackShop);
                    HidePopup();
                    SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ALTERSIDIAN_SUMMON_SUCCESS, DatatableManager.GetServantNameByID(_pvpPackShop.ServantID)));

                }
                else
                {
                    // On failure the callback's string form is used as the key for the server
                    // error text.
                    SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(callback.ToString()));
                }
            });
        });
    }

    #endregion // SUMMON_PART

    #region AlterSidianManage 

    /// <summary>
    /// Switches to the manage tab, resets the sub-tab to None so the back button hides, and then
    /// rebuilds the manage panel.
    /// </summary>
    public void TouchCharactorManageTap()
    {
        manageButton.image.sprite = tap_on;
        classManageButton.image.sprite = tap_off;
        manageObj.SetActive(true);
        classManageObj.SetActive(false);
        enchantObj.SetActive(false);
        changeJobObj.SetActive(false);

        _tapState = TapState.Manage;
        _subTapSate = SubTapState.None;

        SetBackButton();
        SetPopupObj();
    }

    public void TouchClassManageTap()
    {
        manageButton.image.sprite = tap_off;
        classManageButton.image.sprite = tap_on;
        // manageObj is turned on here, but SetPopupObj's Class branch turns it off again. Only
        // classManageObj stays visible for ClassManage.
        manageObj.SetActive(true);

        _tapState = TapState.Class;
        _subTapSate = SubTapState.ClassManage;

        SetBackButton();
        SetPopupObj();
    }

    /// <summary>
    /// Refreshes the inherited detail view and the level-up button for the actor's current level
    /// row. A PriceDarkEther of -1 in that row hides the button; a value such as 300 is shown as
    /// the button's price "300".
    /// </summary>
    void ReLoadCharactorManageDisplayData()
    {
        Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
       

        if (Datatable.Inst.dtPvPServantLV[_pvpActor.iLV].PriceDarkEther != -1)
        {
            alterSidianLevelUpButton.gameObject.SetActive(true);
            alterSidianLevelUpText.text = Datatable.Inst.dtPvPServantLV[_pvpActor.iLV].PriceDarkEther.ToString(); 
        }
        else
        {
            alterSidianLevelUpButton.gameObject.SetActive(false);
        }

    }



    void SetPopupObj()
    {
        // Central refresh that every tab change and successful server call comes back to. Each
        // case reads the current state from m_MyPVPData rather than from cached objects.
        switch (_tapState)
        {
            case TapState.Class:
                // Each class panel is active only when its sub-tab matches, so None leaves all
                // three hidden.
                enchantObj.SetActive(_subTapSate == SubTapState.Enchant);      // 해당 알터시디안 클레스 보여주는 obj
                classManageObj.SetActive(_subTapSate == SubTapState.ClassManage);  // 다른 클레스 리스트 보여주는 obj 
                changeJobObj.SetActive(_subTapSate == SubTapState.ChangeJob);  // 클레스 교체 파트 
                switch (_subTapSate)
                {
                    case SubTapState.None:
                        Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        break;
                    case SubTapState.ChangeJob:
                        changeViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        // The selection is cleared before the list is rebuilt, so no slot from the
                        // previous list stays picked and TouchChangeClassButton starts with
                        // nothing selected.
                        changeClassSelectPvpSlot = null;
                        ChangeClassScrollViewSetData();
                        break;
                    case SubTapState.ClassManage:
                        classViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        characterViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        break;
                    case SubTapState.Enchant:

                        // In class-only mode there is no m_AlterSidians entry to read, so the
                        // enchant view is built from _pvpClass.
                        if (_pvpActor != null)
                        {
                            enchantViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        }
                        else
                        {
                            // no actor state
                            enchantViewInfo.Init(_pvpClass);
                        }

                        EnchantScrollViewSetData();

                        // The list was rebuilt just above, so the old picks are dropped and the
                        // count, price and percent texts reset.
                        enchantPickList.Clear();
                        SetEnchatPercentText();
                        SetPriceText();
                        SetSelectFrameText();
                        break;
                    default:
                        break;
                }
                // The manage panel is hidden for every class sub-tab.
                manageObj.SetActive(false);
                break;
            case TapState.Manage:
                manageObj.SetActive(true);
                classManageObj.SetActive(false);
                enchantObj.SetActive(false);
                changeJobObj.SetActive(false);
                Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                // ReLoadCharactorManageDisplayData runs the same inherited Init again and then
                // updates the level-up button.
                ReLoadCharactorManageDisplayData();
                characterViewInfo.Init(_pvpActor);
                break;
        }
    }

    private void SetEnchatPercentText()
    {
        int keyValue = 0;
        if (_pvpActor != null)
        {
            // The key picks the enchant-level row for the actor's class; class-only mode derives
            // it from _pvpClass.
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpActor);
        }
        else
        {
            // no actor wolrk page 
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpClass);
        }
        // The row's SuccessProb is scaled by 100 and followed by a percent sign, for example 0.35
        // becomes "35%".
        enchantPercentText.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}", SUtil.Text(Datatable.Inst.dtPvPServantClassEnchantLV[keyValue].SuccessProb * 100), "%");
    }

    private void SetPriceText()
    {
        int keyValue = 0;
        if (_pvpActor != null)
        {
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpActor);
        }
        else
        {
            // no actor wolrk page 
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpClass);
        }
        // The price is the pick count times the row's PriceGold, for example 3 picks at 200 shows
        // 600. With no picks it shows 0.
        enchantPriceText.text = SUtil.Text(enchantPickList.Count * Datatable.Inst.dtPvPServantClassEnchantLV[keyValue].PriceGold);
    }

    void ChangeClassScrollViewSetData()
    {
        // The order matters: the view is cleared and re-initialised, the cell delegate is set,
        // classList is loaded, and only then are indices added, because cells read
        // classList[index].
        ChangeClassScrollView.RemovePanelChild();
        ChangeClassScrollView.Init();
        ChangeClassScrollView.makeCellDelegate = new VScrollView.MakeCellDelegateMethod(MakeChangeClassList);
        LoadClassData();
        MakeChangeClassSlot();
    }

    void EnchantScrollViewSetData()
    {
        // Same sequence as the change list, but with the enchant delegate and the group-filtered
        // class list.
        EnchantScrollView.RemovePanelChild();
        EnchantScrollView.Init();
        EnchantScrollView.makeCellDelegate = new VScrollView.MakeCellDelegateMethod(MakeEnchantList);
        LoadEnchantClassData();
        MakeEnchantClassSlot();
    }

    void MakeChangeClassSlot()
    {
        // Only indices are added; the cell delegate turns each index into a slot built from
        // classList.
        for (int i = 0; i < classList.Count; i++)
        {
            ChangeClassScrollView.AddItem(i);
        }
    }

    void MakeEnchantClassSlot()
    {
        for (int i = 0; i < classList.Count; i++)
        {
            EnchantScrollView.AddItem(i);
        }
    }

    /// <summary>
    /// Keeps candidate materials for enchanting the target class. A candidate must be in the same
    /// ClassTBL.Group as the target, must not be the target itself (compared by
    /// uidAlterSidianClass), and must not be assigned to a servant (idServant 0). If both _pvpActor
    /// and _pvpClass are null, only the idServant test applies.
    /// </summary>
    void LoadEnchantClassData()
    {
        classList.Clear();
        foreach (KeyValuePair<long, PVPClass> _data in LSHandler.m_MyPVPData.m_AlterSidianClasses)
        {
            if (_pvpActor != null)
            {
                if (_pvpActor.Class.ClassTBL.Group != _data.Value.ClassTBL.Group)
                {
                    continue;
                }

                if (_pvpActor.Class.uidAlterSidianClass == _data.Value.uidAlterSidianClass)
                {
                    continue;
                }
            }
            else if (_pvpClass != null)
            {
                // no actor state
                if (_pvpClass.ClassTBL.Group != _data.Value.ClassTBL.Group)
                {
                    continue;
                }

                if (_pvpClass.uidAlterSidianClass == _data.Value.uidAlterSidianClass)
                {
                    continue;
                }
            }
            if (_data.Value.idServant != 0)
            {
                continue;
            }

            classList.Add(_data.Value);
        }

        // The empty-list message is optional. When it is present, it shows exactly when no
        // candidate survived the filter.
        if ((EmptyEnchantClassText != null))
        {
            if (classList.Count > 0)
            {
                EmptyEnchantClassText.SetActive(false);
            }
            else
            {
                EmptyEnchantClassText.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Change-class candidates are every class not assigned to a servant (idServant 0), with no
    /// group filter.
    /// </summary>
    void LoadClassData()
    {
        classList.Clear();
        foreach (KeyValuePair<long, PVPClass> _data in LSHandler.m_MyPVPData.m_AlterSidianClasses)
        {
            if (_data.Value.idServant != 0)
            {
                continue;
            }

            classList.Add(_data.Value);
        }
    }

    GameObject MakeEnchantList(int index)
    {
        GameObject obj = Instantiate(enchantClassSlotPreFab);
        AlterSidianClassSlot slot = obj.GetComponent<AlterSidianClassSlot>();
        // The enchant cell calls back into TouchEnchantClassSlot; the change-class cell below
        // differs only in calling TouchChangeClassSlot.
        slot.SetData(classList[index], TouchEnchantClassSlot, true);
        return slot.gameObject;
    }

    GameObject MakeChangeClassList(int index)
    {
        GameObject obj = Instantiate(enchantClassSlotPreFab);
        AlterSidianClassSlot slot = obj.GetComponent<AlterSidianClassSlot>();
        slot.SetData(classList[index], TouchChangeClassSlot, true);
        return slot.gameObject;
    }

    /// <summary>
    /// Toggles a slot in or out of the material picks. Picking beyond
    /// PvPServantClass_Enchant_SelectMax is ignored silently: with a max of 5 and 5 picked, a sixth
    /// tap returns before the texts update. Removing a pick is always allowed.
    /// </summary>
    void TouchEnchantClassSlot(AlterSidianClassSlot pvpClassSlot)
    {
        if (enchantPickList.Contains(pvpClassSlot))
        {
            pvpClassSlot.IsPick = false;
            enchantPickList.Remove(pvpClassSlot);
        }
        else
        {
            if (enchantPickList.Count >= PvPSetting.Inst.PvPServantClass_Enchant_SelectMax)
            {
                return;
            }
            pvpClassSlot.IsPick = true;
            enchantPickList.Add(pvpClassSlot);
        }
        // Only the count and price change here; the success percentage depends on the target
        // class, not on the picks.
        SetSelectFrameText();
        SetPriceText();
    }

    void SetSelectFrameText()
    {
        enchantSelectClassCountText.text = LSUIHandler.Inst.StringBuilderAppendFormat(selectCountTextFomat, SUtil.Text(enchantPickList.Count), PvPSetting.Inst.PvPServantClass_Enchant_SelectMax);
    }

    /// <summary>
    /// Keeps a single change-class selection. The first tap picks a slot; a tap on a slot with a
    /// different class uid moves the highlight and previews that class in changeViewInfo. Tapping
    /// the picked slot again changes nothing, so a selection can be swapped but not cleared here.
    /// </summary>
    void TouchChangeClassSlot(AlterSidianClassSlot pvpClassSlot)
    {
        if (changeClassSelectPvpSlot == null)
        {
            changeClassSelectPvpSlot = pvpClassSlot;
            changeClassSelectPvpSlot.IsPick = true;
            changeViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant], changeClassSelectPvpSlot.PvpClass);
        }
        else
        {
            if (changeClassSelectPvpSlot.PvpClass.uidAlterSidianClass != pvpClassSlot.PvpClass.uidAlterSidianClass)
            {
                changeClassSelectPvpSlot.IsPick = false;
                changeClassSelectPvpSlot = pvpClassSlot;
                changeClassSelectPvpSlot.IsPick = true;
                changeViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant], changeClassSelectPvpSlot.PvpClass);
            }
        }
    }

    /// <summary>
    /// The back button is visible on every sub-tab except None, which is the top of the manage tab.
    /// </summary>
    void SetBackButton()
    {
        switch (_subTapSate)
        {
            case SubTapState.None:
                backButton.gameObject.SetActive(false);
                break;
            case SubTapState.Enchant:
                backButton.gameObject.SetActive(true);
                break;
            case SubTapState.ClassManage:
                backButton.gameObject.SetActive(true);
                break;
            case SubTapState.ChangeJob:
                backButton.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Enchants the target class using the picked slots as material. The target's level before the
    /// call is kept and compared with the refreshed level afterwards: an unchanged level shows the
    /// failure result, and a changed one (for example 3 to 4) shows success.
    /// </summary>
    public void TouchEnchantButton()
    {
        if (enchantPickList.Count == 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ENCHANT_CLASS_NO_SELECT);
            return;
        }

        // A copy of the picks is kept for the callback. SetPopupObj inside the callback clears
        // enchantPickList, and the copy is still needed afterwards to find and destroy the
        // consumed slots.
        List<AlterSidianClassSlot> backList = new List<AlterSidianClassSlot>(); 

        for (int i = 0; i < enchantPickList.Count; i++)
        {
            backList.Add(enchantPickList[i]);
        }

        int level = 1;
        int price = 0;
        int keyValue = 0;
        long idEnchantClass = 0L;

        if (_pvpActor != null)
        {
            level = _pvpActor.Class.iEnchantLV;
            idEnchantClass = _pvpActor.Class.uidAlterSidianClass;
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpActor);
        }
        else
        {
            // no actor wolrk page 
            level = _pvpClass.iEnchantLV;
            idEnchantClass = _pvpClass.uidAlterSidianClass;
            keyValue = DarkBravatiaHelper.GetEnchantClassKeyId(_pvpClass);
        }

        // The total is picks times PriceGold for the target's enchant row, the same value
        // SetPriceText shows. Each material is also recorded with that per-unit price for the
        // result popup.
        price = enchantPickList.Count * Datatable.Inst.dtPvPServantClassEnchantLV[keyValue].PriceGold;

        List<EnchantClassData> recipeClassData = new List<EnchantClassData>();

        for (int i = 0; i < enchantPickList.Count; i++)
        {
            EnchantClassData data = new EnchantClassData();
            data.SetData(enchantPickList[i].PvpClass, Datatable.Inst.dtPvPServantClassEnchantLV[keyValue].PriceGold);
            recipeClassData.Add(data);
        }

        // Gold is checked only after the price and result data are built; nothing is sent when the
        // user is short.
        if (LSHandler.Inst.user.iGold < price)
        {
            SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_GOLD_NOT_ENOUGH);
            return;
        }
        SceneManager.Inst.ShowLoadingView();
        // The server gets the target class uid and the uids of the picked material classes.
        LSHandler.Inst.doAlterSidianEnchant(idEnchantClass, GameExtend.GetUIDList(backList).ToArray(), (callback) =>
        {
            int reLoadLevel = 0;
            SceneManager.Inst.HideLoadingView();
            if (callback == null)
            {
                if (_pvpActor != null)
                {
                    enchantViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);

                    // The level is read from the refreshed class table, so it reflects the enchant
                    // result.
                    reLoadLevel = LSHandler.m_MyPVPData.m_AlterSidianClasses[_pvpActor.Class.uidAlterSidianClass].iEnchantLV;
                    if (level == reLoadLevel)
                    {
                        // 강화에 실패 
                        alterSidianEnchantResultPopup.Show(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant].Class, false, recipeClassData);
                    }
                    else
                    {
                        // 강화에 성공 
                        alterSidianEnchantResultPopup.Show(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant].Class, true, recipeClassData);
                    }
                    // The enchant page is rebuilt, which reloads the material list without
                    // consumed classes and resets the picks.
                    SetPopupObj();
                }
                else
                {
                    // 미보유 상태
                    // no actor wolrk page 
                    enchantViewInfo.Init(_pvpClass);

                    reLoadLevel = LSHandler.m_MyPVPData.m_AlterSidianClasses[_pvpClass.uidAlterSidianClass].iEnchantLV;
                    if (level == reLoadLevel)
                    {
                        // 강화에 실패 
                        alterSidianEnchantResultPopup.Show(_pvpClass, false, recipeClassData);
                    }
                    else
                    {
                        // 강화에 성공 
                        alterSidianEnchantResultPopup.Show(_pvpClass, true, recipeClassData);
                        // 강화 성공 시 클레스 리스트 최신일 경우 갱신 ! 
                        if (LSUIHandler.Inst.classSlot != null)
                        {
                            LSUIHandler.Inst.classSlot.ReLoadSlot();
                        }
                    }
                    //  업데이트에 따른 최신 클래스 리스트 갱신
                    for(int i=0; i<LSUIHandler.Inst.alterSidianClassSlotList.Count; i ++ )
                    {
                        if (LSHandler.m_MyPVPData.m_AlterSidianClasses.ContainsKey(LSUIHandler.Inst.alterSidianClassSlotList[i].PvpClass.uidAlterSidianClass))
                        {
                            continue;
                        }
                        else
                        {
                            Destroy(LSUIHandler.Inst.alterSidianClassSlotList[i].gameObject);
                            LSUIHandler.Inst.alterSidianClassSlotList.RemoveAt(i);
                            i -= 1;
                        }
                    }

                    SetPopupObj();
                }
                // Each material slot in backList whose class uid is no longer present is
                // destroyed. This covers slots created by the enchant scroll view.
                List<PVPClass> pvpClassList = new List<PVPClass>(); 

                pvpClassList.AddRange(LSHandler.m_MyPVPData.m_AlterSidianClasses.Values);

                for(int i=0; i< backList.Count; i ++ )
                {
                    int check = pvpClassList.FindIndex(_class => backList[i].PvpClass.uidAlterSidianClass == _class.uidAlterSidianClass);
                    if(check == -1)
                    {
                        Destroy(backList[i].gameObject);
                    }
                }
            }
            else
            {
                // The failure text is shown as given, without passing through GetServerErrorText.
                SSAlertView.ShowConfirmAlertView((string)callback);
            }
        });
    }

    public void TouchEnchantShowButton()
    {
        // A class whose idClass is PvPServantClass_Basic cannot open the enchant page; an alert is
        // shown instead. This path reads _pvpActor, so it needs an actor.
        if (_pvpActor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_ENCHANT_NEED_CLASS);
            return;
        }

        _subTapSate = SubTapState.Enchant;
        SetBackButton();
        SetPopupObj();
    }

    public void TouchShowChangeJobButton()
    {
        // The change-job page is opened with no checks. SetPopupObj loads every unassigned class
        // into the list.
        _subTapSate = SubTapState.ChangeJob;
        SetBackButton();
        SetPopupObj();
    }


    /// <summary>
    /// Checks run in a fixed order. A ReqCardCount of -1 marks the max level and must be caught
    /// before it is compared with iCount. The card count and dark ether are then checked against
    /// the same level row before the server call.
    /// </summary>
    public void TouchCharactorLevelUp()
    {
        if (Datatable.Inst.dtPvPServantLV[_pvpActor.iLV].ReqCardCount == -1)
        {
            SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.DARKLUSSID_ALREADY_MAX_LEVEL));
            return;
        }

        if (_pvpActor.iCount < Datatable.Inst.dtPvPServantLV[_pvpActor.iLV].ReqCardCount)
        {
            SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.DARKLUSSID_EXP_NOT_ENOUGH));
            return;
        }
        if (LSHandler.Inst.user.iDarkEther < Datatable.Inst.dtPvPServantLV[_pvpActor.iLV].PriceDarkEther)
        {
            SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.DARKLUSSID_DARKETHER_NOT_ENOUGH));
            return;
        }
        SceneManager.Inst.ShowLoadingView();
        LSHandler.Inst.doAlterSidianLvUp(_pvpActor.idServant, (callback) =>
        {
            SceneManager.Inst.HideLoadingView();
            if (callback == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_LEVEL_UP_SUCCESS);
                // On success the selected slot elsewhere in the UI is reloaded, and this popup is
                // rebuilt for the current tab.
                LSUIHandler.Inst.selectAlterSidianSlot.Reload();
                SetPopupObj();
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback));
            }
        });

    }

    /// <summary>
    /// With an actor, class level-up is refused for the basic class, for too little dark ether, or
    /// for an enchant level under the row's ReqClassEnchantLV. In class-only mode none of these
    /// checks run and the request goes straight to the server.
    /// </summary>
    public void TouchClassLevelUp()
    {        
        // 캐릭터 정보로 들어오는 케이스 조건 ! 
        if(_pvpActor != null)
        {
            // 캐릭터 정보로 들어올 때 조건 ! 
            if (_pvpActor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_STUDENT_NOT_CLASS_LEVELUP);
                return;
            }

            // The dark ether needed is the row's PriceDarkEther minus the class's iEXP. For
            // example, a price of 500 with 120 EXP needs 380.
            int gold = Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_pvpActor)].PriceDarkEther - _pvpActor.Class.iEXP;

            if (LSHandler.Inst.user.iDarkEther < gold)
            {
                SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_DARKETHER_NOT_ENOUGH);
                return;
            }
            if (_pvpActor.Class.iEnchantLV < Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_pvpActor.Class)].ReqClassEnchantLV)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_ENCHANT_NOT_ENOUGH);
                return;
            }
        }

        SceneManager.Inst.ShowLoadingView();
        // The uid comes from the actor's class when there is one, otherwise from _pvpClass.
        LSHandler.Inst.doAlterSidianClassUP(_pvpActor != null ? _pvpActor.Class.uidAlterSidianClass : _pvpClass.uidAlterSidianClass, (callback) =>
        {
            SceneManager.Inst.HideLoadingView();
            if (callback == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_LV_UP_SUCCESS);
                // Only the actor path refreshes the class info view; class-only mode gets the
                // success alert alone.
                if (_pvpActor != null)
                {
                    classViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                }
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback));
            }
        });
    }

    /// <summary>
    /// Checks the same four conditions in both modes, on the actor's class or on _pvpClass. The
    /// basic class is refused, then gold against NextLevelUpGoldCost, then class level against
    /// ReqClassLV, then a class level of -1.
    /// </summary>
    public void TouchClassSkillLevelUp()
    {      
        // 캐릭터 정보로 들어오는 케이스 조건 !
        if(_pvpActor != null)
        {
            
            if (_pvpActor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_STUDENT_NOT_SKILL_LEVELUP);
                return;
            }

            if (LSHandler.Inst.user.iGold < _pvpActor.Class.SpecialSkill.SkillTBL.NextLevelUpGoldCost)
            {
                SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHGOLD);
                return;
            }

            if (_pvpActor.Class.iLV < _pvpActor.Class.SpecialSkill.SkillTBL.ReqClassLV)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_LV_NOT_ENOUGH);
                return;
            }

            if (_pvpActor.Class.iLV == -1)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_LV_NOT_ENOUGH);
                return;
            }
        }
        // 미지고용 클레스 일 경우 조건에 맞는 알럿 띄우기 !
        else
        {
            if (_pvpClass.idClass == PvPSetting.Inst.PvPServantClass_Basic)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_STUDENT_NOT_SKILL_LEVELUP);
                return;
            }

            if (LSHandler.Inst.user.iGold < _pvpClass.SpecialSkill.SkillTBL.NextLevelUpGoldCost)
            {
                SSAlertView.ShowConfirmAlertView(UIText.SHOP_ALERT_NOTENOUGHGOLD);
                return;
            }

            if (_pvpClass.iLV < _pvpClass.SpecialSkill.SkillTBL.ReqClassLV)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_LV_NOT_ENOUGH);
                return;
            }

            if (_pvpClass.iLV == -1)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_LV_NOT_ENOUGH);
                return;
            }
        }

        long idAlterSidianClass = _pvpActor != null ? _pvpActor.Class.uidAlterSidianClass : _pvpClass.uidAlterSidianClass;
        SceneManager.Inst.ShowLoadingView();
        LSHandler.Inst.doAlterSidianClassSkillLVUP_Special(idAlterSidianClass, (callback) =>
        {
            SceneManager.Inst.HideLoadingView();
            if (callback == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_SKILL_LEVEL_LV);
                // After a successful skill level-up the current tab is rebuilt from the refreshed
                // data.
                SetPopupObj();
            }
            else
            {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback));
            }
        });
    }

    /// <summary>
    /// Assigns the selected class to the actor. A basic-class actor changes for free after
    /// confirming; any other actor first needs PvPServantClass_Change_DarkCrystal dark crystal.
    /// Both paths send the same request and, on success, destroy the used slot and refresh the
    /// change page.
    /// </summary>
    public void TouchChangeClassButton()
    {
        if (changeClassSelectPvpSlot == null)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_CLASS_NO_SELECTED);
            return;
        }

        if (_pvpActor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
        {
            string message = DatatableManager.GetUIText(UIText.ALTERSIDIAN_FREE_CLASS_CHANGE);
            SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(message, changeClassSelectPvpSlot.PvpClass.ClassTBL.Name), (altertview) =>
            {
                SceneManager.Inst.ShowLoadingView();
                LSHandler.Inst.doAlterSidianSetClass(_pvpActor.idServant, changeClassSelectPvpSlot.PvpClass.uidAlterSidianClass, (callback) =>
                {
                    SceneManager.Inst.HideLoadingView();
                    if (callback == null)
                    {
                        // Unity defers Destroy until the end of the frame, so the slot's class
                        // name is still readable for the message below. The reference is cleared
                        // only after that message is built.
                        Destroy(changeClassSelectPvpSlot.gameObject);
                        if(LSUIHandler.Inst.selectAlterSidianSlot != null)
                        {
                            LSUIHandler.Inst.selectAlterSidianSlot.Reload();
                        }
                        SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ALTERSIDIAN_CLASS_CHANGED, changeClassSelectPvpSlot.PvpClass.ClassTBL.Name));
                        changeClassSelectPvpSlot = null;
                        changeViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        SetPopupObj();
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView((string)callback);
                    }
                });
            });
        }
        else
        {
            // The crystal check happens before the confirm dialog, so a user who is short never
            // sees the price prompt.
            if (LSHandler.Inst.user.iDarkCrystal < PvPSetting.Inst.PvPServantClass_Change_DarkCrystal)
            {
                SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH);
                return;
            }
            
            SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ALTERSIDIAN_PAY_CLASS_CHANGE, PvPSetting.Inst.PvPServantClass_Change_DarkCrystal, changeClassSelectPvpSlot.PvpClass.ClassTBL.Name), (altertview) =>
            {
                SceneManager.Inst.ShowLoadingView();
                LSHandler.Inst.doAlterSidianSetClass(_pvpActor.idServant, changeClassSelectPvpSlot.PvpClass.uidAlterSidianClass, (callback) =>
                {
                    SceneManager.Inst.HideLoadingView();
                    if (callback == null)
                    {
                        Destroy(changeClassSelectPvpSlot.gameObject);
                        SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ALTERSIDIAN_CLASS_CHANGED, changeClassSelectPvpSlot.PvpClass.ClassTBL.Name));
                        changeClassSelectPvpSlot = null;
                        changeViewInfo.Init(LSHandler.m_MyPVPData.m_AlterSidians[_pvpActor.idServant]);
                        SetPopupObj();
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView((string)callback);
                    }
                });

            });
        }
    }

    /// <summary>
    /// Steps back one level. Enchant and ChangeJob return to the class info page, ClassManage
    /// returns to the manage tab, and None does nothing. The panels are then refreshed for the new
    /// state.
    /// </summary>
    public void TouchBackButton()
    {
        switch (_subTapSate)
        {
            case SubTapState.None:
                break;
            case SubTapState.Enchant:
                _subTapSate = SubTapState.ClassManage;
                _tapState = TapState.Class;
                break;
            case SubTapState.ClassManage:
                // This call already refreshes the manage tab, so the SetBackButton and SetPopupObj
                // calls below repeat that work.
                TouchCharactorManageTap();
                break;
            case SubTapState.ChangeJob:
                _subTapSate = SubTapState.ClassManage;
                _tapState = TapState.Class;
                break;
            default:
                break;
        }

        SetBackButton();
        SetPopupObj();
    }

    /// <summary>
    /// AP 차지 관련 펑션 ! 
    /// </summary>
    public void TouchAPCharge()
    {
        // The charge cost comes from the helper for this actor. Crystal is checked first, then the
        // actor's AP must be exactly 0 before the confirm prompt appears.
        int price = DarkBravatiaHelper.ApChargeCost(_pvpActor);

        // 결정석 체크 
        if (LSHandler.Inst.user.iDarkCrystal < price)
        {
            SSAlertView.ShowConfirmAlertView(UIText.DARKLUSSID_DARKCRYSTAL_NOT_ENOUGH);
            return;
        }

        // 충전 조건 체크 
        if (_pvpActor.AP != 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.ALTERSIDIAN_USER_AP_NOT_ZERO);
            return;
        }

        SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.ALTERSIDIAN_AP_CHARGE), SUtil.Text(price), _pvpActor.ServantTBL.Name), (alertview) =>
        {
            LSHandler.Inst.doAPCharge(_pvpActor.idServant, (callback) =>
            {
                if (callback == null)
                {
                    if (LSUIHandler.Inst.selectAlterSidianSlot != null)
                    {
                        LSUIHandler.Inst.selectAlterSidianSlot.Reload();
                    }
                    // After a successful charge, the selected slot (when set) and this popup are
                    // refreshed so the new AP value is shown.
                    SetPopupObj();
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView((string)callback);
                }
            });
        }
        );
    }
    #endregion // AlterSidianManage
}
