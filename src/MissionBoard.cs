/*
 * Shows a popup board of eight mission slots for either the normal or the event mission chain, and
 * drives its reward flow. ShowNormalBoard or ShowEventBoard picks the board id. InitMissionBoard
 * then loads the board record, its condition text and the reward-area state, and ShowMissionBoard
 * builds the slots and opens the view. Claiming one mission runs through
 * TouchMissionSlotRewardButton, the slot stamp animation and ShowRewardPopup; claiming the whole
 * board runs through CoTouchReward and ShowRewardPopup. The popup's close callback either
 * re-applies the board state or moves to the next board via CoShowNextMissionAnimation, while
 * _isRewardAnimation blocks slot taps and popup closing during a mission claim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static _Datatable;

public class MissionBoard : MonoBehaviour
{
    /// <summary>
    /// Number of slots MakeMissionSlot builds once and GetSlotLocalPosition lays out.
    /// </summary>
    private const int MissionBoardMaxCount = 8;
    /// <summary>
    /// Columns per row in the slot grid.
    /// </summary>
    private const int MissionBoardSize = 3;
    /// <summary>
    /// Clip names played on _rewardAnimation by the state setters, the board claim coroutine and
    /// the next-board transition.
    /// </summary>
    private const string RewardAnimationShow = "1_RewardShow";
    private const string RewardAnimationHide = "1_RewardHide";
    private const string RewardAnimationGetMode = "2_RewardCompleteLoof";
    private const string RewardAnimationGet = "3_RewardGetShow";
    private const string RewardChange1Animation = "4_RewardGetHide";
    private const string RewardChange2Animation = "4_RewardGetHide1";
    private const string EmptyRewardAnimationShow = "5_EmptyRewardShow";

    [SerializeField]
    private GameObject _slotPrefab = null;
    [SerializeField]
    private UIView _thisView = null;
    [SerializeField]
    private SSTimer _leftTimer = null;
    [SerializeField]
    private UILabel _contentLabel = null;
    [SerializeField]
    private GameObject _contentObject = null;
    [SerializeField]
    private Animation _rewardAnimation = null;
    [SerializeField]
    private UIButton _rewardListButton = null;
    [SerializeField]
    private UIButton _rewardGetButton = null;
    [SerializeField]
    private GameObject _conditionObject = null;
    [SerializeField]
    private UILabel _conditionLabel = null;
    [SerializeField]
    private ItemPopupView _itemPopupView = null;

    /// <summary>
    /// ShowNextMission reads this to decide whether to take the user's current normal or event
    /// board id.
    /// </summary>
    private MissionBoardType _missionType;
    private int _idMissionBoard;
    /// <summary>
    /// The user's record for _idMissionBoard, or a placeholder from MakeEmptyMissionBoard when the
    /// user has none.
    /// </summary>
    private LSHandler.MissionBoard _missionBoard;
    /// <summary>
    /// Set when a mission claim tap is accepted; cleared when the server reply fails or the stamp
    /// animation ends. While set, slot taps are ignored and WillHide cancels popup closing.
    /// </summary>
    private bool _isRewardAnimation = false;

    /// <summary>
    /// Filled by the first MakeMissionSlot call and reused for every board shown afterwards.
    /// </summary>
    private List<MissionBoardSlot> _missionBoardSlot = new List<MissionBoardSlot>();

    public void ShowNormalBoard()
    {
        // Ignores the call while the board is open, so state is not reloaded under a visible view.
        if (_thisView.gameObject.activeSelf == true)
        {
            return;
        }

        _idMissionBoard = LSHandler.Inst.user.iMission;

        // An id of 0 means the user has no normal board yet, so the configured starting board is
        // used.
        if(0 == _idMissionBoard)
        {
            _idMissionBoard = GameSetting.Inst.InitMissionBoard;
        }

        _missionType = MissionBoardType.Normal;

        InitMissionBoard();
        ShowMissionBoard();
        HideLeftTimeLabel();
    }

    public void ShowEventBoard()
    {
        if (_thisView.gameObject.activeSelf == true)
        {
            return;
        }

        _idMissionBoard = LSHandler.Inst.user.iLastEventMission;

        // With no event board recorded, the user gets an alert and the view stays closed.
        if(0 == _idMissionBoard)
        {
            SSAlertView.ShowConfirmAlertView(UIText.MISSION_NOT_FOUND_EVENT, null);
            return;
        }

        // GetLastIDEventMission reads _idMissionBoard, so the field must already hold the recorded
        // id; the call then walks forward past boards already rewarded.
        _idMissionBoard = GetLastIDEventMission();
        _missionType = MissionBoardType.Event;

        InitMissionBoard();
        ShowMissionBoard();
        ShowLeftTimeLabel(); 
    }

    public void Hide()
    {
        // While the board get clip plays, closing is refused so the claim coroutine can reach its
        // server call.
        if (_rewardAnimation.IsPlaying(RewardAnimationGet) != false)
        {
            return;
        }
        if (_thisView.gameObject.activeSelf == false || _thisView.isAnimationPlaying == true)
        {
            return;
        }

        AnimationEffect.PopupHideAnimation(_thisView, null);

        // Drops the scene-change subscription added in ShowMissionBoard, so it is live only while
        // the board is open.
        SceneManager.Inst.onSceneChange -= Hide;

        if (_rewardAnimation.gameObject.activeSelf == true)
        {
            _rewardAnimation.Play(RewardAnimationHide);
        }
    }

    /// <summary>
    /// Cancels a popup close request while a mission claim is in flight.
    /// </summary>
    private void WillHide(PopupViewBase popupViewBase)
    {
        if (_isRewardAnimation == true)
        {
            popupViewBase.CancelClose();
        }
    }

    /// <summary>
    /// Order matters: SetMissionBoard fills _missionBoard, which the condition and state steps then
    /// read.
    /// </summary>
    private void InitMissionBoard()
    {
        SetMissionBoard();
        SetMissionBoardCondition();
        ApplyState();
    }

    private void ShowMissionBoard()
    {
        if (_thisView.gameObject.activeSelf == true || _thisView.isAnimationPlaying == true)
        {
            return;
        }

        // Board ids missing from the data table leave the view closed.
        if(false == Datatable.Inst.dtMissionBoard.ContainsKey(_idMissionBoard))
        {
            return;
        }

        SetMissionSlot();
        _contentLabel.text = DatatableManager.GetMissionBoardComment(_idMissionBoard);

        AnimationEffect.PopupShowAnimation(_thisView, null);
        SceneManager.Inst.onSceneChange += Hide;
    }

    private void ShowNextMission()
    {
        // Starts from the current id, so a type not in the switch falls to the else branch below.
        int nextMissionBoard = _idMissionBoard;

        switch (_missionType)
        {
            case MissionBoardType.Normal:
                nextMissionBoard = LSHandler.Inst.user.iMission;
                break;
            case MissionBoardType.Event:
                nextMissionBoard = LSHandler.Inst.user.iEventMission;
                break;
        }

        // A different id means there is another board to animate to. Otherwise the reward area is
        // hidden and the empty-reward clip is queued after it.
        if(nextMissionBoard != _idMissionBoard)
        {
            _idMissionBoard = nextMissionBoard;

            StartCoroutine(CoShowNextMissionAnimation());
        }
        else
        {
            _rewardAnimation.Play(RewardAnimationHide);
            _rewardAnimation.PlayQueued(EmptyRewardAnimationShow);
        }
    }

    private IEnumerator CoShowNextMissionAnimation()
    {
        WaitForUIAnimation wait = new WaitForUIAnimation(_thisView);

        _rewardAnimation.gameObject.SetActive(true);
        _rewardAnimation.Play(RewardChange1Animation);

        yield return new WaitForSeconds(0.1f);

        // Runs a value from 1 to 0 that ApplySlotScaleAnimation writes as every slot's x scale, so
        // the slots collapse horizontally before their data is swapped.
        yield return wait.Wait(_thisView.ChangeValueAnimation(1f / 7.5f, 1f, 0f, UIView.AnimationCurveOption.Linear,
            null, ApplySlotScaleAnimation, 1));

        // _idMissionBoard already holds the new id from ShowNextMission, so these load and fill
        // the next board while the slots are flat.
        SetMissionBoard();
        SetMissionSlot();

        _rewardAnimation.Play(RewardChange2Animation);

        // Expands the slots back from 0 to 1; the condition and reward state are applied only
        // after this finishes.
        yield return wait.Wait(_thisView.ChangeValueAnimation(1f / 7.5f, 0f, 1f, UIView.AnimationCurveOption.Linear,
            null, ApplySlotScaleAnimation, 1));

        SetMissionBoardCondition();
        ApplyState();
    }

    private void SetMissionBoard()
    {
        // A board with no user record gets a placeholder that carries only the id; its other
        // fields keep their defaults.
        if (LSHandler.Inst.missionBoards.ContainsKey(_idMissionBoard) == false)
        {
            _missionBoard = MakeEmptyMissionBoard();
        }
        else
        {
            _missionBoard = LSHandler.Inst.missionBoards[_idMissionBoard];
        }
    }

    private void SetMissionBoardCondition()
    {
        if(_missionBoard.isAble == true)
        {
            _conditionObject.SetActive(false);
        }
        else
        {
            _conditionObject.SetActive(true);
            _conditionLabel.text = DatatableManager.GetMissionBoardConditionComment(_idMissionBoard);
        }
    }

    private void SetMissionSlot()
    {
        // A board that is not active marks its slots as timed out; the slot shows this only for
        // missions still in progress.
        bool isTimeOut = (_missionBoard.isActive == false);
        MakeMissionSlot();

        for (int i = 0; i < _missionBoardSlot.Count; i++)
        {
            _missionBoardSlot[i].SetMissionData(GetMission(i), isTimeOut);
        }
    }

    /// <summary>
    /// Creates slots on the first call only; later calls keep the same slots and only push in new
    /// data.
    /// </summary>
    private void MakeMissionSlot()
    {
        if(_missionBoardSlot.Count > 0)
        {
            return;
        }

        for (int i = 0; i < MissionBoardMaxCount; i++)
        {
            MissionBoardSlot slot = GameObject.Instantiate(_slotPrefab).GetComponent<MissionBoardSlot>();

            _missionBoardSlot.Add(slot);

            _missionBoardSlot[i].transform.parent = _contentObject.transform;
            // 190 is the grid cell size.
            _missionBoardSlot[i].transform.localPosition = GetSlotLocalPosition(i, 190, Vector3.zero);
            _missionBoardSlot[i].onTouchSlotDelegate = TouchMissionSlot;
            _missionBoardSlot[i].onTouchRewardDelegate = TouchMissionSlotRewardButton;
        }
    }

    /// <summary>
    /// States other than these three leave the reward area unchanged.
    /// </summary>
    private void ApplyState()
    {
        switch (_missionBoard.state)
        {
            case MissionState.Ing:
                SetIngMissionBoard();
                break;
            case MissionState.BeforeReward:
                SetBeforeReward();
                break;
            case MissionState.AfterReward:
                SetAfterReward();
                break;
        }
    }

    private void SetIngMissionBoard()
    {
        _rewardAnimation.gameObject.SetActive(true);
        _rewardAnimation.Play(RewardAnimationShow);

        _rewardListButton.gameObject.SetActive(true);
        _rewardGetButton.gameObject.SetActive(false);
    }

    private void SetBeforeReward()
    {
        _rewardAnimation.gameObject.SetActive(true);

        // With no default clip yet, the show clip becomes the default and plays, so the loop clip
        // queued next starts after it.
        if (_rewardAnimation.clip == null)
        {
            _rewardAnimation.clip = _rewardAnimation.GetClip(RewardAnimationShow);
            _rewardAnimation.Play(RewardAnimationShow);
        }

        // PlayQueued starts the loop only after the current clip ends.
        _rewardAnimation.PlayQueued(RewardAnimationGetMode);

        _rewardListButton.gameObject.SetActive(false);
        _rewardGetButton.gameObject.SetActive(true);
    }

    private void SetAfterReward()
    {
        _rewardAnimation.gameObject.SetActive(true);
        _rewardAnimation.Play(EmptyRewardAnimationShow);

        _rewardListButton.gameObject.SetActive(false);
        _rewardGetButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the event board shows a countdown, which runs to the board's finish time.
    /// </summary>
    private void ShowLeftTimeLabel()
    {
        _leftTimer.SetFinishTime(_missionBoard.finish);
        _leftTimer.Show();
    }

    private void HideLeftTimeLabel()
    {
        _leftTimer.Hide();
    }

    /// <summary>
    /// Follows the chain from _idMissionBoard and stops at the first board that has no user record,
    /// is not yet rewarded, or has no next board (GetNextMissionBoard below 0). Example: if boards
    /// 10 and 11 are rewarded and 12 is not, starting at 10 returns 12. A non-positive start id
    /// returns 0.
    /// </summary>
    private int GetLastIDEventMission()
    {
        if(_idMissionBoard <= 0)
        {
            return 0;
        }

        var nextIDMissionBoard = _idMissionBoard;

        while(true)
        {
            if(LSHandler.Inst.missionBoards.ContainsKey(nextIDMissionBoard) == false)
            {
                return nextIDMissionBoard;
            }
            else if(LSHandler.Inst.missionBoards[nextIDMissionBoard].isReward == false)
            {
                return nextIDMissionBoard;
            }
            else if(DatatableManager.GetNextMissionBoard(nextIDMissionBoard) < 0)
            {
                return nextIDMissionBoard;
            }

            nextIDMissionBoard = DatatableManager.GetNextMissionBoard(nextIDMissionBoard);
        }
    }

    private LSHandler.Mission GetMission(int index)
    {
         // Maps the slot index to the mission id this board places there.
         int idMission = DatatableManager.GetIDMissionFormMissionBoard(_idMissionBoard, index);
        
        // With no match, FirstOrDefault yields a default pair whose Value is null, which triggers
        // the placeholder below.
        LSHandler.Mission mission = LSHandler.Inst.missions.Where(kvp => (kvp.Value.idMissionBoard == _idMissionBoard &&
            kvp.Value.idMission == idMission)).FirstOrDefault().Value;

        if(null == mission)
        {
           mission = MakeEmptyMission(idMission);
        }

        return mission;
    }

    private LSHandler.MissionBoard MakeEmptyMissionBoard()
    {
        return new LSHandler.MissionBoard
        {
            idMissionBoard = _idMissionBoard,
        };
    }

    private LSHandler.Mission MakeEmptyMission(int idMission)
    {
        return new LSHandler.Mission
        {
            idMissionBoard = _idMissionBoard,
            idMission = idMission,
        };
    }

    /// <summary>
    /// Lays eight slots on a 3-column grid and skips the middle cell. The added term is 0 for
    /// indexes 0-3 and 1 for indexes 4-7, so the indexes map to cells 0,1,2,3,5,6,7,8. Example:
    /// index 4 becomes cell 5, at column 5 % 3 = 2 and row 5 / 3 = 1, which gives (380, -190) with
    /// size 190; cell 4 at (190, -190) stays empty. Only z comes from originalLocalPosition.
    /// </summary>
    private Vector3 GetSlotLocalPosition(int index, float slotSize, Vector3 originalLocalPosition)
    {
        index += (index * 2) / MissionBoardMaxCount;

        return new Vector3(slotSize * (index % MissionBoardSize), 
            -slotSize * (index / MissionBoardSize), originalLocalPosition.z);
    }

    /// <summary>
    /// Callback of ChangeValueAnimation; only the x scale follows the value, while y and z stay 1.
    /// </summary>
    private void ApplySlotScaleAnimation(UIViewAnimationInfo animationInfo)
    {
        var currentValue = (animationInfo as UIViewAnimationInfo_Float).currentValue;

        for(int i = 0; i < _missionBoardSlot.Count; i++)
        {
            _missionBoardSlot[i].transform.localScale = new Vector3(currentValue, 1, 1);
        }
    }

    /// <summary>
    /// The claim lock is released before the reward popup opens.
    /// </summary>
    private void EndOfSlotStampAnimation()
    {
        _isRewardAnimation = false;
        ShowRewardPopup();
    }

    private void ShowRewardPopup()
    {
        // One-shot: the callback clears itself, so later uses of the shared popup, such as
        // TouchRewardList, don't run it.
        _itemPopupView.endOfHideItemPopupViewAnimationDelegate = delegate()
        {
            _itemPopupView.endOfHideItemPopupViewAnimationDelegate = null;

            // BeforeReward re-applies the state so the board's get button shows; AfterReward
            // checks for a next board; Ing does nothing.
            switch (_missionBoard.state)
            {
                case MissionState.BeforeReward:
                    ApplyState();
                    break;
                case MissionState.AfterReward:
                    ShowNextMission();
                    break;
            }
        };

        _itemPopupView.Show(LSHandler.Inst.rewards, UIText.SELL_SERVANTS_REWARD, false, true);
    }

    private void TouchMissionSlot(MissionBoardSlot slot, LSHandler.Mission mission)
    {
        if(_isRewardAnimation == true)
        {
            return;
        }

        // A slot tap opens the screen its mission links to.
        MissionLinkAction.LinkAction(mission);
    }

    private void TouchMissionSlotRewardButton(MissionBoardSlot slot, LSHandler.Mission mission)
    {
        if (_isRewardAnimation == true)
        {
            return;
        }

        // Locked before the server call, so repeated taps are ignored until the reply arrives.
        _isRewardAnimation = true;

        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doMissionClear(mission.sKey, delegate(object doMissionClearResult)
            {
                SceneManager.Inst.HideLoadingView();

                // A non-null result is an error message string: the lock is released and the
                // message is shown in an alert.
                if(doMissionClearResult != null)
                {
                    _isRewardAnimation = false;
                    SSAlertView.ShowConfirmAlertView((string)doMissionClearResult, null);
                }
                else
                {
                    // On success the slot re-applies its state from its mission object; when the
                    // stamp animation ends, it calls EndOfSlotStampAnimation.
                    slot.RefreshState();
                    slot.PlayStampAnimation(EndOfSlotStampAnimation);
                }
            });
    }

    /// <summary>
    /// Lists the board's rewards from the data table; no close callback is set here.
    /// </summary>
    private void TouchRewardList(UIButton button)
    {
        _itemPopupView.Show(DatatableManager.GetMissionBoardReward(_idMissionBoard),
            UIText.MISSION_REWARDLIST_TITLE, false, false);
    }

    private void TouchReward(UIButton button)
    {
        StartCoroutine(CoTouchReward(button));
    }

    private IEnumerator CoTouchReward(UIButton button)
    {
        // Waits frame by frame until no clip at all is playing on the component, not just the get
        // clip, before calling the server.
        _rewardAnimation.Play(RewardAnimationGet);

        while (_rewardAnimation.isPlaying == true)
        {
            yield return 0;
        }

        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doMissionBoardClear(_idMissionBoard, delegate(object doMissionBoardClearResult)
            {
                SceneManager.Inst.HideLoadingView();

                if(doMissionBoardClearResult != null)
                {
                    // A failure only shows the alert; the get button stays visible.
                    SSAlertView.ShowConfirmAlertView((string)doMissionBoardClearResult, null);
                }
                else
                {
                    // On success the get button is hidden before the popup, whose close callback
                    // then decides what follows.
                    _rewardGetButton.gameObject.SetActive(false);
                    ShowRewardPopup();
                }
            });
    }

    private void TouchCloseButton(UIButton button)
    {
        Hide();
    }
}
