/*
 * Drives the mate setting scene, which shows the current mate servants, their quest board and the
 * cookie reward count. SceneInit runs CustomInit. CustomInit copies unexpired mates into
 * _mateList, shows the first as the main mate and the next ones in the sub displays, then fills
 * the quest table from LSHandler.Inst.mateQuests. Mate.Inst.mateId follows _mateList[0] and is
 * reset to 0 after the scene is left. While _isUpdate is set, each frame refreshes the cookie
 * count and the free-mate alarm, and quest cells get RemoveCell as their removal delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The numbers must match Link_Type in the mate quest table, because MateQuestLink casts that raw
/// int to this enum. Inserting a member would shift every later value, and None (-1) has no
/// handler.
/// </summary>
public enum MateQuestLinkType
{
    None = -1,
    GoLesson,  // 0 , lessons_card_scene, 레슨 카드화면으로
    GoFondForest, // 1 , 숙제하러 포레스트로
    GoExplore, // 2 , 모험 하러 이동,
    GoFusion, // 3
    GoSkillUP,// 4
    GoSellServant,// 5
    GoChangeServant,// 6
    GoSelectPlayLesson,// 7
    GoDailyLesson,// 8
    GoRewardServantLesson,// 9 보상으로 얻을 수 있는 서번트
    GoRewardItemLesson, // 10 보상으로 얻을 수 있는 아이템
    GoSelectExplore, // 11 원하는 위치로 이동 하고자 할 때 사용
    GoElection, // 12
    GoFeed, // 13
    GoAltar, // 14
}

public class MateSettingSceneLogic : LSSceneLogic
{
    [SerializeField]
    private MateInformation mateInforMation;

    [SerializeField]
    private UIView BackgroundView;

    //Main View
    [SerializeField]
    private UIImageView mainMateServantImageView;

    [SerializeField]
    private UIButton mainMateApplyButton;

    [SerializeField]
    private UITableView mateQuestTableView;

    [SerializeField]
    private GameObject mateQuestTableViewCellPrefab;

    [SerializeField]
    private UILabel mateCookieCountLabel;

    [SerializeField]
    private GameObject cookieStartPosition;

    [SerializeField]
    private UISlicedImageView mateMainBackgroundImageView;

    [SerializeField]
    private UISlicedImageView mateMainNameBackgroundImageView;

    [SerializeField]
    private UILabel mainViewNameLabel;

    [SerializeField]
    private UILabel questStateLabel;

    [SerializeField]
    private BuffBoxManager buffboxManager;

    [SerializeField]
    private GameObject cookieItemPrefab;

    [SerializeField]
    private MissionBoardAlarm mateQuestAlarmImageView;

    [SerializeField]
    private MissionBoardAlarm mateFreeMateAlarmImageView;

    [SerializeField]
    private SelectLeaderPopupLogic selectLeaderPopup;


    /// <summary>
    /// Holds copies of the unexpired mate servants. Index 0 is the main mate, and later entries
    /// fill the sub displays.
    /// </summary>
    [SerializeField]
    private List<LSHandler.MateServant> _mateList = new List<LSHandler.MateServant>();

    /// <summary>
    /// Slot k shows _mateList[k + 1]; mates beyond the slot count are not shown.
    /// </summary>
    [SerializeField]
    private List<MateSubDisplayView> _mateSubDisplayList = new List<MateSubDisplayView>();

    /// <summary>
    /// Backs the quest table and is rebuilt from the server quests by MakeQuestData.
    /// </summary>
    private List<LSHandler.MateQuest> _questList = new List<LSHandler.MateQuest>();

    /// <summary>
    /// Gates the per-frame refresh in Update. It is set at init and cleared when the hide animation
    /// before a new scene starts.
    /// </summary>
    private bool _isUpdate;

    private static Action blo;

    protected override void SceneInit()
    {
        _isUpdate = true;
        base.SceneInit();
        CustomInit();
        // After CustomInit, _mateList[0] is the main mate, so its id becomes Mate.Inst.mateId;
        // with no mates the id is 0.
        if(_mateList.Count > 0)
        {
            Mate.Inst.mateId = _mateList[0].idMate;
        }
        else
        {
            Mate.Inst.mateId = 0;
        }
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        _isUpdate = false;
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }

    public override void Update()
    {
        base.Update();
        if(_isUpdate)
        {
            // Reads the held count of the mate reward item every frame, so the label follows
            // rewards without an explicit refresh.
            mateCookieCountLabel.text = LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId).ToString();
            SetMateFreeMateAlarm();
        }
    }

    private void SetMateQuestAlarm()
    {
        // Shows the quest alarm when any quest has reached its target (iClearValue0 <= iValue).
        // The loop does not stop early, but one such quest is enough.
        bool isReward = false;
        foreach (KeyValuePair<int, LSHandler.MateQuest> kv in LSHandler.Inst.mateQuests)
        {
            if (kv.Value.iClearValue0 <= kv.Value.iValue)
            {
                isReward = true;
            }
        }
        if (isReward)
        {
            mateQuestAlarmImageView.gameObject.SetActive(true);
        }
        else
        {
            mateQuestAlarmImageView.gameObject.SetActive(false);
        }
    }

    private void SetMateFreeMateAlarm()
    {
        bool isFreeMate = false;
        bool isExistFreeMate = false;
        // The alarm is hidden only when some mate of iType 1 exists and none of them has expired
        // (iExpire < serverTime). Having no iType 1 mate, or having an expired one, shows it.
        foreach(KeyValuePair<int, LSHandler.MateServant> kv in LSHandler.Inst.mateServants)
        {
            if(kv.Value.iType == 1)
            {
                isExistFreeMate = true;
                if(kv.Value.iExpire < LSHandler.Inst.serverTime)
                {
                    isFreeMate = true;
                    break;
                }
            }
        }
        if (!isExistFreeMate || isFreeMate)
        {
            mateFreeMateAlarmImageView.gameObject.SetActive(true);
        }
        else
        {
            mateFreeMateAlarmImageView.gameObject.SetActive(false);
        }
    }

    private void CustomInit()
    {
        // Mate data must be built before the main and sub views, which read _mateList. Quest data
        // must be built before the table delegates are set and Reload asks CountOfCell.
        MakeMateData();
        LoadMateMainview();
        LoadMateSubview();
        

        MakeQuestData();
        buffboxManager.BuffBoxSetData();
        mateQuestTableView.makeCellDelegate = MakeCell;
        mateQuestTableView.countOfCellDelegate = CountOfCell;
        mateQuestTableView.selectCellDelegate = SelectCellDelegate;
        mateQuestTableView.Reload();
    }

    private void ReloadQuestData()
    {
        MakeQuestData();
        mateQuestTableView.Reload();
    }

    private void MakeQuestData()
    {
        // Clears the list and copies every server quest, so a removal made only in _questList does
        // not survive a rebuild.
        _questList.Clear();
        foreach (KeyValuePair<int, LSHandler.MateQuest> kv in LSHandler.Inst.mateQuests)
        {
            _questList.Add(kv.Value);
        }
        // The label gets the quest count and a capacity of MatePerQuestBoard times the number of
        // mate servants, expired ones included. For example, 3 per board with 2 mates gives 6.
        questStateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MATE_QUEST_STATE, _questList.Count,
            MateSetting.Inst.MatePerQuestBoard * LSHandler.Inst.mateServants.Count);
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject mateQuestCell = null;
        // A pooled cell is reused when one is available; otherwise a new one is made from the
        // prefab. Because cells are reused, the delete delegate and the data are set on every
        // call.
        mateQuestCell = tableView.GetCellObjectInReusedPool("QuestCellPrefab");
        if (mateQuestCell == null)
        {
            mateQuestCell = Instantiate(mateQuestTableViewCellPrefab);
        }

        mateQuestCell.gameObject.GetComponent<UITableViewMateQuestCell>().SetDeleteCellDelegate(RemoveCell);
        mateQuestCell.gameObject.GetComponent<UITableViewMateQuestCell>().SetData(_questList[index]);

        return mateQuestCell;
    }

    private void RemoveCell(int type)
    {
        // Drops the first quest of the given iType, then ReloadQuestData rebuilds the list from
        // the server quests and reloads the table.
        int r = -1;
        for(int i =0; i < _questList.Count; i++)
        {
            if(_questList[i].iType == type)
            {
                r = i;
                break;
            }
        }
        if (r != -1)
        {
            _questList.RemoveAt(r);
        }
        ReloadQuestData();

        // Copies the pending rewards and looks only at the first. If it is a mateQuestClear item
        // reward, values[0] is the item id and values[1] is the count.
        List<LSHandler.Reward> rewards = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
        if(LSHandler.isCorrectReward(rewards[0], "mateQuestClear", "Item", 0, 1))
        {
            int itemId = int.Parse(rewards[0].values[0]);
            int count = int.Parse(rewards[0].values[1]);
            if (itemId == MateSetting.Inst.MateRewardItemId)
            {
                // The cookie icon is parented at cookieStartPosition, moves 50 units up over 1
                // second, and destroys itself when the move ends.
                GameObject cookieObject = Instantiate(cookieItemPrefab);
                cookieObject.transform.parent = cookieStartPosition.transform;
                cookieObject.GetComponent<UIImageView>().ChangePositionAnimation(1f, cookieObject.transform.localPosition.x,
                    cookieObject.transform.localPosition.y + 50f, UIView.AnimationCurveOption.Linear, () => { Destroy(cookieObject); });
            }
        }

    }

    private int CountOfCell(UITableView tableView)
    {
        return _questList.Count;
    }

    private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
    {
    }

    private void MakeMateData()
    {
        // Without server mate data the list stays empty, and the views and mateId fall back to
        // their no-mate state.
        if (LSHandler.Inst.mateServants == null)
        {
            return;
        }
        foreach (KeyValuePair<int, LSHandler.MateServant> kv in LSHandler.Inst.mateServants)
        {
            // Only mates whose iExpire has not yet passed serverTime are copied, as new objects,
            // into _mateList. Entries are appended, not replaced.
            if (LSHandler.Inst.serverTime <= kv.Value.iExpire)
            {
                LSHandler.MateServant mateServant = new LSHandler.MateServant();
                mateServant.idMate = kv.Value.idMate;
                mateServant.iExpire = kv.Value.iExpire;
                mateServant.iType = kv.Value.iType;
                mateServant.uidMateServant = kv.Value.uidMateServant;
                mateServant.uidUser = kv.Value.uidUser;

                _mateList.Add(mateServant);
            }
        }
    }

    private void LoadMateMainview()
    {
        // Needs at least one mate with a mate table entry; otherwise the main view is left as the
        // scene set it up.
        if (_mateList.Count < 1)
        {
            return;
        }
        if (!Datatable.Inst.dtMate.ContainsKey(_mateList[0].idMate))
        {
            return;
        }

        // Hides the apply button and the empty background, and shows the servant image and the
        // name plate.
        mainMateApplyButton.gameObject.SetActive(false);
        mateMainBackgroundImageView.gameObject.SetActive(false);
        mainMateServantImageView.gameObject.SetActive(true);
        mateMainNameBackgroundImageView.gameObject.SetActive(true);

        mainViewNameLabel.text = DatatableManager.GetServant(Datatable.Inst.dtMate[_mateList[0].idMate].ServantID).Name;
        // The texture arrives through the callback, so the image may appear after this method
        // returns.
        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(Datatable.Inst.dtMate[_mateList[0].idMate].ServantID, ServantImageType.Battle),
            (Texture tex) =>
            {
                mainMateServantImageView.image = tex;
            });
    }

    private void LoadMateSubview()
    {
        if (_mateList.Count < 2)
        {
            return;
        }
        // Mate i goes to sub display i - 1. For example, with 4 mates and 2 displays, mates 1 and
        // 2 fill slots 0 and 1 and mate 3 is skipped. A mate missing from the mate table leaves
        // its slot unchanged.
        for (int i = 1; i < _mateList.Count; i++)
        {
            if (Datatable.Inst.dtMate.ContainsKey(_mateList[i].idMate))
            {
                if ((i - 1) >= 0 && (i - 1) <= (_mateSubDisplayList.Count - 1))
                {
                    _mateSubDisplayList[i - 1].setData(Datatable.Inst.dtMate[_mateList[i].idMate].ServantID);
                }
            }
        }
    }

    public override void DestroyScene()
    {
        base.DestroyScene();
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        base.ShowAnimation(endOfShowAnimation, () => {
        });
    }

    protected override void HideAnimationAfterLodeNewScene(Action endOfHideAnimation)
    {
        // Completes the hide at once, without the base animation, and clears the current mate id.
        endOfHideAnimation();
        Mate.Inst.mateId = 0;
    }

    public void TouchMateScreen(UITapGestureRecognizer tgr)
    {
        // The tapped view's marker is an index into _mateList; an index past the end is ignored.
        int index = tgr.gameObject.GetComponent<UISlicedImageView>().marker;
        if (_mateList.Count - 1 < index) return;  
        // Swaps the tapped mate with the main one. For example, tapping marker 2 in [A, B, C]
        // gives [C, B, A], so C becomes the main mate and A moves to C's slot.
        var temp = _mateList[index];
        _mateList[index] = _mateList[0];
        _mateList[0] = temp;
        Mate.Inst.mateId = _mateList[0].idMate;
        LoadMateMainview();
        LoadMateSubview();
    }

    private void TouchGoMateApplication(UIButton button)
    {

        SceneManager.Inst.LoadSceneAsync("MateApplication");
    }

    private void TouchMateCall(UIButton button)
    {
        if (_mateList.Count > 0)
        {
            // Action id 1 is the cooldown key for the call. The sound plays whether or not the
            // cooldown allowed the call, and ReloadQuestData is handed to Mate.Inst.LoadMate as
            // its callback.
            if(CoolTimeCheck(1))
            {
                Mate.Inst.LoadMate(1, _mateList[0].idMate, ReloadQuestData);
            }
            SoundManager.Inst.PlayEffect(SoundEffect.MATE_CALL, false, true);
        }
        else
        {
            SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.MATE_EMTY));
        }
    }

    private bool CoolTimeCheck(int id)
    {
        // Allows the action when no time is stored for id, or when the stored time is at or before
        // serverTime.
        bool result = false;
        if (LSHandler.Inst.clientData.mateUserActionIdTimeDic.ContainsKey(id))
        {
            if (LSHandler.Inst.clientData.mateUserActionIdTimeDic[id] <= LSHandler.Inst.serverTime)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        else
        {
            result = true;
        }
        if (!result)
        {
            // The stored time is in milliseconds. For example, 3725000 ms left gives 3725 s, which
            // splits into hour 1, min 2 and sec 5 and is shown as 01:02:05 in the cooldown alert.
            long remainSecond = LSHandler.Inst.clientData.mateUserActionIdTimeDic[id] - LSHandler.Inst.serverTime;
            remainSecond /= 1000L;
            long hour = remainSecond / 3600L;
            long min = remainSecond % 3600L / 60L;
            long sec = remainSecond % 60L;

            var strTime = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hour, min, sec);
            strTime = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_CALL_TIME_LATER), strTime);
            Debug.LogWarning(strTime);

            SSAlertView.ShowConfirmAlertView(strTime);
        }

        return result;
    }

    private void TouchHelpButton(UIButton btn)
    {
        if (TutorialManager.Inst != null)
        {
            TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.MateTutorial, 0);
        }
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    private void TouchMateMainScreen(UITapGestureRecognizer tgr)
    {
    }
}
