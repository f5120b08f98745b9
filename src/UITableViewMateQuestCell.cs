/*
 * Renders one mate quest row in the quest table and handles its buttons. SetData stores the quest,
 * writes its iType into both button markers, loads the mate thumbnail, and builds the progress and
 * description text. Rewards go through Mate.Inst.ShowDialogueByQuestId and deletion goes through a
 * server request; both use the removal delegate the scene set, keyed by the quest iType. Tapping
 * the row opens the quest's link through MateQuestLink.
 */
using System;
using UnityEngine;

public class UITableViewMateQuestCell : UITableViewCell
{
    [SerializeField]
    private UIImageView mateThumbnail;

    [SerializeField]
    private UILabel questDescLabel;

    [SerializeField]
    private UIButton questGetRewardButton;

    [SerializeField]
    private UIImageLabel questClearCount;

    [SerializeField]
    private UIImageLabel questProgressCount;

    [SerializeField]
    private UIButton questDeleteButton;

    [SerializeField]
    private UIImageLabel cookieCount;

    private LSHandler.MateQuest _mateQuest;

    /// <summary>
    /// Set by the scene to its RemoveCell and called with a quest iType.
    /// </summary>
    public Action<int> _removeCellDelegate;

    public void SetDeleteCellDelegate(Action<int> removeCellDelegate = null)
    {
        _removeCellDelegate = removeCellDelegate;
    }

    public LSHandler.MateQuest GetQuest()
    {
        return _mateQuest;
    }

    public void SetData(LSHandler.MateQuest mateQuest)
    {
        _mateQuest = mateQuest;
        // The markers carry iType, which the touch handlers use as the key into
        // LSHandler.Inst.mateQuests.
        questDeleteButton.marker = _mateQuest.iType;
        questGetRewardButton.marker = _mateQuest.iType;
        LoadMateThumbnail();
        SetQuestCellData();
        cookieCount.text = MateSetting.Inst.QuestRewardCount.ToString();
        // The reward button is shown once progress reaches the target.
        if (_mateQuest.iClearValue0 <= _mateQuest.iValue)
        {
            questGetRewardButton.gameObject.SetActive(true);
        }
        else
        {
            questGetRewardButton.gameObject.SetActive(false);
        }
    }

    private void TouchGetQuestReward(UIButton btn)
    {
        SoundManager.Inst.PlayEffect(SoundEffect.CLEAR_QUEST, false, true);
        // btn.marker is the quest iType and is used as the key into mateQuests to find the quest's
        // mate.
        Mate.Inst.ShowDialogueByQuestId(btn.marker, LSHandler.Inst.mateQuests[btn.marker].idMate, _removeCellDelegate);
    }

    private void SetQuestCellData()
    {
        // Progress is capped at the target; for example, iValue 7 with iClearValue0 5 shows 5.
        if (_mateQuest.iValue < _mateQuest.iClearValue0)
        {
            questProgressCount.text = _mateQuest.iValue.ToString();
        }
        else
        {
            questProgressCount.text = _mateQuest.iClearValue0.ToString();
        }
        questClearCount.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MATE_QUEST_PROGRESS, _mateQuest.iClearValue0);
        SetQuestDesc();
    }

    private void SetQuestDesc()
    {
        string buffString = string.Empty;
        // iClearValue1 is read according to the quest type: a lesson id, a spot id, a servant id
        // for types 42, 43, 52, 54 and 56, or an item id for 61. Other types show an error string,
        // and an unknown servant id leaves the name empty.
        switch (_mateQuest.iType)
        {
            case (int)MateQuestType.ForestLesson:
                buffString = DatatableManager.GetLessonName(_mateQuest.iClearValue1);
                break;
            case (int)MateQuestType.Explore:
                buffString = DatatableManager.GetSpotName(_mateQuest.iClearValue1);
                break;
            case 52:
            case 54:
            case 56:
            case 42:
            case 43:
                if (Datatable.Inst.dtServant.ContainsKey(_mateQuest.iClearValue1))
                    buffString = Datatable.Inst.dtServant[_mateQuest.iClearValue1].Name;
                break;
            case 61:
                buffString = DatatableManager.GetItemName(_mateQuest.iClearValue1);
                break;
            default:
                buffString = "Error MateQuest.iType :" + _mateQuest.iType;
                break;
        }
        // The table's MissionTitle is formatted with the target count first and the name second.
        questDescLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtMateQuest[_mateQuest.iType].MissionTitle, 
            _mateQuest.iClearValue0, buffString);
    }

    private void LoadMateThumbnail()
    {
        // The thumbnail loads only when both the mate and its servant are in the tables; otherwise
        // it keeps whatever image it had.
        if (Datatable.Inst.dtMate.ContainsKey(_mateQuest.idMate) 
            && Datatable.Inst.dtServant.ContainsKey(Datatable.Inst.dtMate[_mateQuest.idMate].ServantID))
        {
            ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(Datatable.Inst.dtMate[_mateQuest.idMate].ServantID, ServantImageType.Thumb), 
                (Texture tex) =>
                {
                    mateThumbnail.image = tex;
                });
        }
    }

    private void TouchDeleteQuest(UIButton btn)
    {
        SSAlertView.ShowConfirmCancelAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_REMOVE_QUEST_NEED_GOLD), MateSetting.Inst.QuestDeletePrice),
            alertView =>
            {

                bool check = false;
                // Only Gold and Crystal are checked. Any other item type leaves check false and
                // shows the not-enough alert.
                switch (MateSetting.Inst.QuestDeleteItemType)
                {
                    case "Gold":
                        if(LSHandler.Inst.user.iGold >= MateSetting.Inst.QuestDeletePrice)
                        {
                            check = true;
                        }
                        break;
                    case "Crystal":
                        if (LSHandler.Inst.user.iCrystal >= MateSetting.Inst.QuestDeletePrice)
                        {
                            check = true;
                        }
                        break;
                }
                if (check)
                {
                    SceneManager.Inst.ShowLoadingView(0.3f);
                        LSHandler.Inst.doMateQuestRemove(btn.marker
                        , callback =>
                        {
                            SceneManager.Inst.HideLoadingView();
                            // A null callback means success and removes the row. Anything else is
                            // treated as a server error code and turned into text.
                            if (callback == null)
                            {
                                _removeCellDelegate(btn.marker);
                            }
                            else
                            {
                                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callback));
                            }
                        });
                }
                else
                {
                    SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.FOND_FOREST_NOT_ENOUGH_GOLD));
                }
            });
    }

    private void TouchQuestSlot(UITapGestureRecognizer tgr)
    {
        // Passes the table's Link_Type with iClearValue1 as the link value, for example a spot id
        // for GoSelectExplore.
        MateQuestLink.LinkAction(Datatable.Inst.dtMateQuest[_mateQuest.iType].Link_Type, _mateQuest.iClearValue1);
    }
}
