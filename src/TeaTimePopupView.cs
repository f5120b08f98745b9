/*
 * Shows a popup for a day-by-day reward schedule. It picks the current schedule from LSHandler,
 * builds one reward per day from the datatable rows of that group, and lays them out in a row of
 * slots that can slide one day left or right. Either ShowPopup overload runs Init, which builds
 * the data, works out which day to claim and which window of days to show, starts a once-a-second
 * countdown label, and sets the main button's title and state. TouchButton then asks the server
 * for the day's reward and hands the result to an item popup or a servant card animation. The
 * slide handlers and SetSlot share the slot order in rewardView, the window indices and animFlag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TeaTimePopupView : MonoBehaviour
{
    [SerializeField]
    UIButton leftButton;
    [SerializeField]
    UIButton  rightButton;
    [SerializeField]
    List<TeaTimeRewardSlot> rewardView;

    [SerializeField]
    List<TeaTimeRewardSlot> rewardThumbnailList = new List<TeaTimeRewardSlot>();

    [SerializeField]
    UIImageView backgroundImageView;

    [SerializeField]
    UILabel leftTimeLabel;

    [SerializeField]
    UIButton popupButton;

    [SerializeField]
    GameObject _guideObject;

    [SerializeField]
    BattleRewardItem itemPopup;

    /// <summary>
    /// Callback passed in by the login-route ShowPopup. It is called when that route decides not to
    /// show the popup, and after a claimed reward has been displayed. The button-route overload
    /// leaves it unchanged.
    /// </summary>
    System.Action _endofdelegate;

    ServantCardShopPlayer _servantCardShopPlayer;

    /// <summary>
    /// Local positions of the last and first slots, taken just before a slide. After the slide, the
    /// slot that wraps around is placed on the opposite end's old spot.
    /// </summary>
    Vector3 saveLastItemPosition;

    Vector3 saveFirstItemPosition;

    int rightIndex = 7;
    int startIndex = 1;
    int showCount = 5;
    /// <summary>
    /// currentIndex and currentLastIndex are 1-based day numbers bounding the visible window, with
    /// currentLastIndex = currentIndex + showCount - 1. For example, they are 1 and 5 with five
    /// shown.
    /// </summary>
    int currentIndex = 1;
    int currentLastIndex = 5;

    /// <summary>
    /// Last day number. MakeData overwrites it with rewardList.Count, so an empty group gives 0.
    /// </summary>
    int MaxIndex = 10;

    /// <summary>
    /// Schedule group id, -1 until Init finds a schedule. It is the key into
    /// LSHandler.Inst.teatimes and the filter for datatable rows.
    /// </summary>
    long _id = -1;

    int leftIndex;

    /// <summary>
    /// Set while a slide is running so that a second arrow tap is ignored. The delayed
    /// ChangeLeftItem or ChangeRightItem clears it 0.2 s later.
    /// </summary>
    bool animFlag;

    int leftDay;
    int leftTime;

    /// <summary>
    /// 1-based day number whose reward is due next: the stored iRewardDay plus one, or 1 when no
    /// record exists.
    /// </summary>
    int rewardIndex = 1;
    /// <summary>
    /// Datatable rows of this group sorted by ID, and the rewards built from them. rewardList[d -
    /// 1] is the reward for day d.
    /// </summary>
    List<_Datatable.VeronicaTeatimeReward> veronicaTeatimeRewardList = new List<_Datatable.VeronicaTeatimeReward>();
    List<LSHandler.Reward> rewardList = new List<LSHandler.Reward>();

    LSHandler.Reward _reward;
    LSHandler.TeaTimeSchedule _ts;
    string _storeName = string.Empty;

    /// <summary>
    /// Decides what the main button does: NotRecived requests the reward, while Recived only hides
    /// the popup.
    /// </summary>
    RewardState rewardState;

    /// <summary>
    /// Which overload opened the popup. It changes how today's slot is marked when no record exists
    /// yet.
    /// </summary>
    ShowPopupRoute _route;

    enum RewardState
    {
        NotRecived,
        Recived,
    }

    enum ShowPopupRoute
    {
        ToLogin,
        ToButton
    }

    /// <summary>
    /// Sets the main button title and rewardState from the stored record. A claimable state needs
    /// either no record for this group, or a record that meets all of these: its iRewardKey differs
    /// from today's server day, its iRewardDay is below the period, it has not expired, its last
    /// day is not past, and its iRewardDay is not already the last reward. For example, iRewardDay
    /// 3, period 7, seven rewards and a key from yesterday give the get-reward title.
    /// </summary>
    void PopupButtonSetting(LSHandler.TeaTimeSchedule ts)
    {
        // 초기값은 수령 완료
        popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_CONFIRM));
        rewardState = RewardState.Recived;

        if (LSHandler.Inst.teatimes.ContainsKey(_id) && LSHandler.Inst.teatimes[_id].iRewardKey != LSHandler.Inst.GetServerTimeDay())
        {
            if (LSHandler.Inst.teatimes[_id].iRewardDay < _ts.iPeriod && !expireCheck())
            {
                // 아직 수령을 다 받지 못했음.
                bool getRewardActive = false;
                if (!LSHandler.Inst.teatimes.ContainsKey(_id))
                {
                    getRewardActive = true;
                }
                else if (checkSpareDay())
                {
                    if (LSHandler.Inst.teatimes[_id].iRewardKey != LSHandler.Inst.GetServerTimeDay())
                    {
                        getRewardActive = true;

                        // 마지막 날에는 코드 실행을 중지
                        if (veronicaTeatimeRewardList.Count == LSHandler.Inst.teatimes[_id].iRewardDay)
                        {
                            getRewardActive = false;
                        }
                    }
                    else
                    {
                        getRewardActive = false;
                    }
                }
                else
                {
                    getRewardActive = false;
                }


                if (getRewardActive)
                {
                    popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_GET_REWARD));
                    rewardState = RewardState.NotRecived;
                }
                else
                {
                    // 만약 보상을 다 받았으면 초기값으로 다시 돌림.
                    popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_CONFIRM));
                    rewardState = RewardState.Recived;
                }
            }
            else
            {
                //보상을 모두 수령했음.
                popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_CONFIRM));
                rewardState = RewardState.Recived;
            }
        }
        else if(!LSHandler.Inst.teatimes.ContainsKey(_id))
        {
            popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_GET_REWARD));
            rewardState = RewardState.NotRecived;
        }
        else if(ts == null || ts.bActive == 0)
        {
            popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_GET_REWARD));
            rewardState = RewardState.NotRecived;
        }
    }

    /// <summary>
    /// Loads the current schedule and prepares all state the popup needs. It returns false when
    /// there is no schedule, when the schedule is active but disabled for this device's store, or
    /// when bUserCreated is set and this user's iCreated is earlier than the schedule's
    /// userCreated.
    /// </summary>
    bool Init()
    {
        LSHandler.TeaTimeSchedule ts = LSHandler.Inst.GetCurrentTeatimeSchedule();

        if (ts != null)
        {
            _ts = ts;

            // _storeName is sent with the claim request. It is set only when bActive is 1, and a
            // market not listed here leaves it as it was.
            MarketType type = LSHandler.Market;


            if (_ts.bActive == 1)
            {
                switch (type)
                {
                    case MarketType.PlayStore:
                        _storeName = "google";

                        if (_ts.bGoogle != 1)
                            return false;

                        break;
                    case MarketType.AppStore:
                        _storeName = "apple";

                        if (_ts.bApple != 1)
                            return false;
                        break;
                    case MarketType.OneStore:
                        _storeName = "onestore";

                        if (_ts.bOnestore != 1)
                            return false;
                        break;
                    case MarketType.Amazon:
                        _storeName = "amazon";

                        if (_ts.bAmazon != 1)
                            return false;
                        break;

                    case MarketType.PlayStore_Freeze:
                        _storeName = "freezeGoogle";

                        if (_ts.bFreezeGoogle != 1)
                            return false;

                        break;

                    case MarketType.FHL:
                        _storeName = "fhl";

                        if (_ts.bFHL != 1)
                            return false;
                        break;

                    case MarketType.AppStore_Freeze:
                        _storeName = "freezeApple";

                        if (_ts.bFreezeApple != 1)
                            return false;

                        break;
                }
            }

            // _id must be set before MakeData, which filters rows by it.
            _id = ts.iGroup;


            // Order matters: MakeData sets MaxIndex before CheckRewardIndex clamps the window
            // against it, and the window must exist before the arrow buttons are shown or hidden.
            MakeData();
            CheckRewardIndex(ts);
            SetLeftTime();
            RewardSlotMoveButtonSetting();
            PopupButtonSetting(ts);

            // This check runs after SetLeftTime has started the repeating countdown, so a false
            // result here leaves it running. Both ShowPopup overloads cancel it when Init fails.
            if (_ts.bUserCreated == 1)
            {
                if (_ts.userCreated <= LSHandler.Inst.user.iCreated)
                    return true;
                else
                    return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the day to claim and centres the five-day window on it where possible. When
    /// userCreated is 0 it only sets rewardIndex to 1, leaving the window from earlier calls or the
    /// field defaults.
    /// </summary>
    void CheckRewardIndex(LSHandler.TeaTimeSchedule ts)
    {
        if (ts.userCreated == 0)
        {
            rewardIndex = 1;
            return;
        }

        long registTime = ts.userCreated - LSHandler.Inst.serverOffsetTime;
        long day = registTime / 3600 / 24;

        if (LSHandler.Inst.teatimes.ContainsKey(_id))
        {            
            rewardIndex = LSHandler.Inst.teatimes[_id].iRewardDay + 1;
        }
        else
        {
            rewardIndex = 1;
        }

        currentIndex = rewardIndex;

        // showCount / 2 + 1 is 3 with five shown. A due day past 3 is placed third in the window
        // by starting two days earlier, so rewardIndex 6 gives days 4 to 8.
        if (currentIndex > ((showCount / 2) + 1))
        {
            currentIndex -= 2;
        }
        else
        {
            currentIndex = 1;
        }

        currentLastIndex = currentIndex + (showCount - 1);

        // Clamps the window to the last day: with MaxIndex 7, days 4 to 8 become 3 to 7. With
        // fewer than five rewards, currentIndex stays 1 and currentLastIndex still exceeds
        // MaxIndex.
        if (currentLastIndex > MaxIndex)
        {
            currentIndex = Math.Max(1, MaxIndex - (showCount - 1));
            currentLastIndex = currentIndex + (showCount - 1);
        }
    }

    /// <summary>
    /// currentIndex - 2 == -1 means currentIndex is 1, so the left arrow hides on day 1, and the
    /// right arrow hides when the window ends exactly on MaxIndex. Both are equality tests,
    /// matching the early returns in the touch handlers.
    /// </summary>
    void RewardSlotMoveButtonSetting()
    {
        if (currentIndex - 2 == -1)
        {
            leftButton.gameObject.SetActive(false);
        }
        else
        {
            leftButton.gameObject.SetActive(true);
        }

        if (currentLastIndex == MaxIndex)
        {
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            rightButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The texture arrives through a callback, so the background can appear after the popup has
    /// started showing.
    /// </summary>
    void SetBackgroundImageView(string imageName)
    {
        ResourceManager.Inst.LoadTexture(imageName, (texture) =>
        {
            backgroundImageView.image = texture;
        });
    }

    /// <summary>
    /// Moves the window one day earlier. Every slot slides 85 units left over 0.1 s and is given
    /// its new day's data. 0.2 s later, ChangeLeftItem sends the first slot to the far end and
    /// rotates rewardView to match.
    /// </summary>
    void TouchLeftButton(UIButton btn)
    {
        if (currentIndex == 1)
        {
            return;
        }
        else
        {
            if (animFlag)
                return;
            else
                animFlag = true;
        }

        currentIndex -= 1;
        currentLastIndex -= 1;

        // Positions are saved before the slide starts, so ChangeLeftItem can put the wrapped slot
        // where the last slot was.
        saveLastItemPosition = rewardView[rewardView.Count - 1].gameObject.transform.localPosition;
        saveFirstItemPosition = rewardView[0].gameObject.transform.localPosition;

        // Only three slots fade. The last becomes visible; index 2 blinks out and back in; index 1
        // is hidden at once, since it becomes the hidden slot 0 after the rotation.
        rewardView[rewardView.Count - 1].GetComponent<UIView>().ChangeAlphaAnimation(0.01f, 1.0f);

        rewardView[2].GetComponent<UIView>().ChangeAlphaAnimation(0.15f, 0, UIView.AnimationCurveOption.Linear, delegate
        {
            rewardView[2].GetComponent<UIView>().ChangeAlphaAnimation(0.25f, 1.0f, UIView.AnimationCurveOption.Linear);
        });


        rewardView[1].GetComponent<UIView>().ChangeAlphaAnimation(0.01f, 0f);

        for (int i = 0; i < rewardView.Count; i++)
        {
            rewardView[i].GetComponent<UIView>().ChangePositionAnimation(0.1f, rewardView[i].gameObject.transform.localPosition.x - 85, rewardView[i].gameObject.transform.localPosition.y);

            // Day numbers are currentIndex + i - 2 because after the rotation old slot i becomes
            // slot i - 1, which SetSlot maps to currentIndex + (i - 1) - 1. Slots 0 and 1 become
            // the wrapped end slot and the new hidden slot 0, so they get no reward. The list
            // index is the day minus one.
            if (i == 0 || i == 1)
            {
                rewardView[i].SetData(currentIndex + i - 2, null, TeaTimeRewardSlot.RewardState.NotRecived);
            }
            else if (currentIndex + i - 2 == rewardIndex)
            {
                if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToButton)
                {
                    rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.Recived);
                }
                else if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToLogin)
                {
                    rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.TodayReward);
                }
                else
                {
                    if (rewardIndex != LSHandler.Inst.teatimes[_id].iRewardDay)
                    {
                        if (_route == ShowPopupRoute.ToLogin)
                        {
                            rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.TodayReward);
                        }
                        else
                        {
                            rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.NotRecived);
                        }
                    }
                    else
                    {
                        rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.Recived);
                    }
                }
            }
            else if (currentIndex + i - 2 < rewardIndex)
            {
                rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.Recived);
            }
            else
            {
                // Later days outside rewardList get an empty slot instead of an out-of-range
                // index.
                if ((currentIndex + i - 3) < 0 || (currentIndex + i - 3) > rewardList.Count - 1)
                {
                    rewardView[i].SetData(currentIndex + i - 2, null, TeaTimeRewardSlot.RewardState.NotRecived);
                }
                else
                {
                    rewardView[i].SetData(currentIndex + i - 2, rewardList[currentIndex + i - 3], TeaTimeRewardSlot.RewardState.NotRecived);
                }
            }
        }

        // The rotation waits 0.2 s, past the 0.1 s move, so the list is reordered only after the
        // slots have reached their new places.
        Invoke("ChangeLeftItem", 0.2f);

        RewardSlotMoveButtonSetting();
    }

    /// <summary>
    /// Mirror of TouchLeftButton: the window moves one day later, slots slide 85 units right, and
    /// ChangeRightItem later moves the last slot to the front.
    /// </summary>
    void TouchRightButton(UIButton btn)
    {
        if (currentLastIndex == MaxIndex)
        {
            return;
        }
        else
        {
            if (animFlag)
                return;
            else
                animFlag = true;

        }

        currentIndex += 1;
        currentLastIndex += 1;

        saveLastItemPosition = rewardView[rewardView.Count - 1].gameObject.transform.localPosition;
        saveFirstItemPosition = rewardView[0].gameObject.transform.localPosition;

        // The second-to-last slot is hidden at once because the rotation makes it the new hidden
        // last slot. Slot 0 is shown because it becomes slot 1.
        rewardView[rewardView.Count - 2].GetComponent<UIView>().ChangeAlphaAnimation(0.01f, 0f);
        rewardView[rewardView.Count - 3].GetComponent<UIView>().ChangeAlphaAnimation(0.15f, 0, UIView.AnimationCurveOption.Linear, delegate
        {
            rewardView[rewardView.Count - 3].GetComponent<UIView>().ChangeAlphaAnimation(0.25f, 1.0f, UIView.AnimationCurveOption.Linear);
        });


        rewardView[0].GetComponent<UIView>().ChangeAlphaAnimation(0.01f, 1.0f);

        for (int i = 0; i < rewardView.Count; i++)
        {
            rewardView[i].GetComponent<UIView>().ChangePositionAnimation(0.1f, rewardView[i].gameObject.transform.localPosition.x + 85, rewardView[i].gameObject.transform.localPosition.y);

            // Day numbers are currentIndex + i because after the rotation slot i becomes slot i +
            // 1, which SetSlot maps to currentIndex + i. The list index is the day minus one.
            if (currentIndex + i == rewardIndex)
            {
                if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToButton)
                {
                    rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.Recived);
                }
                else if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToLogin)
                {
                    rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.TodayReward);
                }
                else
                {
                    if (rewardIndex != LSHandler.Inst.teatimes[_id].iRewardDay)
                    {
                        if (_route == ShowPopupRoute.ToLogin)
                        {
                            rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.TodayReward);
                        }
                        else
                        {
                            if (currentIndex + i - 1 > rewardList.Count - 1)
                            {
                                rewardView[i].SetData(currentIndex + i, null, TeaTimeRewardSlot.RewardState.NotRecived);
                            }
                            else
                            {
                                rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.NotRecived);
                            }
                        }
                    }
                    else
                    {
                        rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.Recived);
                    }
                }
            }
            // 현재 가지고 있는 티타임 인덱스 보다 작은 경우
            else if (currentIndex + i < rewardIndex)
            {
                rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.Recived);
            }
            else
            {
                if ((currentIndex + i - 1) < rewardList.Count)
                {
                    rewardView[i].SetData(currentIndex + i, rewardList[currentIndex + i - 1], TeaTimeRewardSlot.RewardState.NotRecived);
                }
                else
                {
                    rewardView[i].SetData(currentIndex + i, null, TeaTimeRewardSlot.RewardState.NotRecived);
                }
            }
        }

        Invoke("ChangeRightItem", 0.2f);

        RewardSlotMoveButtonSetting();
    }

    /// <summary>
    /// Completes a left slide. The first slot is placed at the last slot's pre-slide position and
    /// moved to the end of rewardView, then animFlag is released so another slide can start.
    /// </summary>
    void ChangeLeftItem()
    {
        rewardView[0].transform.localPosition = saveLastItemPosition;
        var item = rewardView[0];
        rewardView.RemoveAt(0);
        rewardView.Add(item);
        animFlag = false;
    }

    /// <summary>
    /// Completes a right slide. The last slot is placed at the first slot's pre-slide position and
    /// inserted at the front of rewardView, then animFlag is released.
    /// </summary>
    void ChangeRightItem()
    {
        rewardView[rewardView.Count - 1].transform.localPosition = saveFirstItemPosition;
        var item = rewardView[rewardView.Count - 1];
        rewardView.RemoveAt(rewardView.Count - 1);
        rewardView.Insert(0, item);
        animFlag = false;
    }

    /// <summary>
    /// Rebuilds the reward list for group _id. Rows are sorted by ID so that list position gives
    /// the day. Each row's RWD_ID is split on commas: Item uses the first two fields, and every
    /// other listed type uses the first one.
    /// </summary>
    void MakeData()
    {
        // Clearing first keeps the lists from doubling, since both Init and the ShowPopup
        // overloads call this method.
        rewardList.Clear();
        veronicaTeatimeRewardList.Clear();

        foreach (var item in Datatable.Inst.dtVeronicaTeatimeReward)
        {
            if (item.Value.Group == _id)
                veronicaTeatimeRewardList.Add(item.Value);
        }
        veronicaTeatimeRewardList.Sort((x, y) => TeaTimeComparer(x, y));

        char separator = ',';
        for (int i = 0; i < veronicaTeatimeRewardList.Count; i++)
        {
            string[] splitStr = veronicaTeatimeRewardList[i].RWD_ID.Split(separator);

            // A type not listed here adds nothing, so rewardList can be shorter than
            // veronicaTeatimeRewardList, and MaxIndex follows rewardList.
            switch (veronicaTeatimeRewardList[i].RWD_Type)
            {
                case "Item":
                    {
                        // Item needs at least two comma-separated fields in RWD_ID; with only one,
                        // splitStr[1] throws.
                        rewardList.Add(LSHandler.MakeReward(null, "Item", new string[2] { splitStr[0], splitStr[1] }));
                    }
                    break;
                case "Ticket":
                    {
                        rewardList.Add(LSHandler.MakeReward(null, "Ticket", new string[1] { splitStr[0] }));
                    }
                    break;
                case "Gold":
                    {
                        rewardList.Add(LSHandler.MakeReward(null, "Gold", new string[1] { splitStr[0] }));
                    }
                    break;
                case "Crystal":
                    {
                        rewardList.Add(LSHandler.MakeReward(null, "Crystal", new string[1] { splitStr[0] }));
                    }
                    break;
                case "Servant":
                    {
                        rewardList.Add(LSHandler.MakeReward(null, "Servant", new string[1] { splitStr[0] }));
                    }
                    break;
            }
        }

        MaxIndex = rewardList.Count;
    }

    void ArrangeReward()
    {
        
    }

    /// <summary>
    /// Orders rows by ascending ID; equal IDs compare as 0.
    /// </summary>
    int TeaTimeComparer(_Datatable.VeronicaTeatimeReward reward1, _Datatable.VeronicaTeatimeReward reward2)
    {
        if (reward1.ID > reward2.ID)
            return 1;
        if (reward2.ID > reward1.ID)
            return -1;
        else
            return 0;
    }

    

    /// <summary>
    /// Returns whether today's server day is still within the record's period, using iCreated as a
    /// day number. With iCreated 100 and period 7, the last day is 106: day 106 leaves 0 days and
    /// returns true, day 107 gives -1 and returns false. It reads teatimes[_id] directly, so
    /// callers check that the key exists first.
    /// </summary>
    bool checkSpareDay()
    {
        long start = _ts.start;
        long end = LSHandler.Inst.teatimes[_id].iCreated;
        // serverOffsetTime is divided from milliseconds down to whole days.
        long serverTime = LSHandler.Inst.serverOffsetTime / 1000 / 3600 / 24;

        long createdDay = (end + _ts.iPeriod) - 1;

        createdDay = (end + _ts.iPeriod) - 1;
        long rewardRemainDays = createdDay - serverTime;

        if (rewardRemainDays < 0)
            return false;

        return true;
    }

    /// <summary>
    /// Login route. It decides on its own whether a claim is possible today; if not, or if Init
    /// fails, it calls hideDelegate straight away without showing anything. hideDelegate must not
    /// be null, because both early exits call it without a check.
    /// </summary>
    public void ShowPopup(System.Action hideDelegate)
    {
        _route = ShowPopupRoute.ToLogin;

        _endofdelegate = hideDelegate;

        SetBackgroundImageView(GameSetting.Inst.VeronicaTeatimeBgImage);
        
        bool initKey = Init();

        bool active = false;

        // Same test as in PopupButtonSetting: either no record yet, or a record still inside its
        // period, not claimed today and not already at the last reward.
        if (!LSHandler.Inst.teatimes.ContainsKey(_id))
        {
            active = true;
        }
        else if (checkSpareDay())
        {
            if (LSHandler.Inst.teatimes[_id].iRewardKey != LSHandler.Inst.GetServerTimeDay())
            {
                active = true;

                // 마지막 날에는 코드 실행을 중지
                if (veronicaTeatimeRewardList.Count == LSHandler.Inst.teatimes[_id].iRewardDay)
                {
                    active = false;
                }
            }
            else
            {
                active = false;
            }
        }
        else
        {
            active = false;
        }

        if (active == false)
        {
            // Init may already have started the repeating countdown, so it is stopped before
            // giving up.
            CancelInvoke("UpdateRemainTime");
            _endofdelegate();
            return;
        }

        if (initKey == false)
        {
            CancelInvoke("UpdateRemainTime");
            _endofdelegate();
            return;
        }

        MakeData();

        SetSlot();

        Action _endOfAnimation = null;

        _endOfAnimation = () =>
        {

        };

        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), _endOfAnimation);
    }

    /// <summary>
    /// Button route. It shows the popup whenever Init succeeds, even if today's reward is already
    /// claimed, and shows a not-exist alert when Init fails. It leaves _endofdelegate as it was.
    /// </summary>
    public void ShowPopup()
    {
        _route = ShowPopupRoute.ToButton;

        bool initKey = Init();

        if (initKey == false)
        {
            CancelInvoke("UpdateRemainTime");
            SSAlertView.ShowConfirmAlertView(UIText.TEATIME_POPUP_NOT_EXIST);
            return;
        }

        SetBackgroundImageView(GameSetting.Inst.VeronicaTeatimeBgImage);

        MakeData();

        SetSlot();

        Action _endOfAnimation = null;

        _endOfAnimation = () =>
        {

        };

        AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), _endOfAnimation);
    }

    /// <summary>
    /// Fills every slot from the current window: slot i shows day currentIndex + i - 1 with
    /// rewardList[day - 1]. With currentIndex 3, slot 0 holds the hidden day 2 and slot 1 the first
    /// visible day 3. The two end slots are made transparent because they only serve as wrap-around
    /// buffers for sliding.
    /// </summary>
    void SetSlot()
    {
        rewardView[0].GetComponent<UIView>().alpha = 0;
        rewardView[rewardView.Count - 1].GetComponent<UIView>().alpha = 0;

        for (int i = 0; i < rewardView.Count; i++)
        {
            if (i == 0)
            {
                rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.NotRecived);
            }
            else if (currentIndex + i - 1 == rewardIndex)
            {
                // Button route with no record: besides marking the slot, this sets the claim title
                // and state on the button.
                if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToButton)
                {
                    rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.TodayReward);
                    popupButton.SetTitle(UIButton.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEATIME_POPUP_GET_REWARD));
                    rewardState = RewardState.NotRecived;
                }
                else if (!LSHandler.Inst.teatimes.ContainsKey(_id) && _route == ShowPopupRoute.ToLogin)
                {
                    rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.TodayReward);
                }
                else
                {
                    if (rewardIndex != LSHandler.Inst.teatimes[_id].iRewardDay)
                    {
                        if (_route == ShowPopupRoute.ToLogin)
                        {
                            // Days past the end of rewardList get an empty slot; the same guard
                            // appears in the branches below.
                            if (currentIndex + i - 2 > rewardList.Count - 1)
                            {
                                rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.TodayReward);
                            }
                            else
                            {
                                rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.TodayReward);
                            }
                        }
                        else
                        {
                            if (currentIndex + i - 2 > rewardList.Count - 1)
                            {
                                rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.NotRecived);
                            }
                            else
                            {
                                rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.NotRecived);
                            }
                        }
                    }
                    else
                    {
                        if (currentIndex + i - 2 > rewardList.Count - 1)
                        {
                            rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.Recived);
                        }
                        else
                        {
                            rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.Recived);
                        }
                    }
                }
            }
            else if(currentIndex + i - 1 < rewardIndex)
            {
                if (currentIndex + i - 2 > rewardList.Count - 1)
                {
                    rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.Recived);
                }
                else
                {
                    rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.Recived);
                }                             
            }
            else
            {
                if(currentIndex + i - 2 > rewardList.Count -1)
                {
                    rewardView[i].SetData(currentIndex + i - 1, null, TeaTimeRewardSlot.RewardState.NotRecived);
                }
                else
                {
                    rewardView[i].SetData(currentIndex + i - 1, rewardList[currentIndex + i - 2], TeaTimeRewardSlot.RewardState.NotRecived);
                }
            }
        }
    }

    /// <summary>
    /// Stops the countdown and plays the hide animation. Only after the animation ends does SetSlot
    /// reset the slots, restoring the transparent end slots for the next show. It does not call
    /// _endofdelegate.
    /// </summary>
    public void Hide()
    {
        CancelInvoke("UpdateRemainTime");

        Action _endOfAnimation = null;

        _endOfAnimation = () =>
        {
            SetSlot();
        };

        AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), _endOfAnimation);
    }

    /// <summary>
    /// Hides the popup and displays _reward. Currency and item types go to itemPopup and servant
    /// types to the card animation; both call _endofdelegate on close when it is set. A type not
    /// listed does nothing, leaving the popup open.
    /// </summary>
    public void ShowReward()
    {
        switch (_reward.type)
        {
            case "Crystal":
            case "Gold":
            case "Ticket":
            case "Item":
                {
                    Hide();

                    itemPopup.ShowReward(_reward, null, () =>
                    {
                        if (_endofdelegate != null)
                            _endofdelegate();
                    });
                }
                break;
            case "Servant":
            case "ServantID":
                {
                    Hide();

                    MakeServantCardShopPlayer();

                    _servantCardShopPlayer.SetHideDelegate(() =>
                    {
                        if (_endofdelegate != null)
                            _endofdelegate();
                    });

                    List<long> idList = new List<long>();
                    // The first value of a servant reward is parsed as its id; a non-numeric value
                    // throws FormatException.
                    idList.Add(long.Parse(_reward.values[0]));

                    _servantCardShopPlayer.Play(idList, null, ServantCardShopPlayer.Type.GoldOrTicket);
                }
                break;
        }
    }

    /// <summary>
    /// Creates the card animation once and reuses it afterwards. The prefab's local position is
    /// read before reparenting because setting transform.parent keeps the world position; that
    /// position is then reapplied with z set to -1100.
    /// </summary>
    void MakeServantCardShopPlayer()
    {
        if (_servantCardShopPlayer != null)
            return;

        _servantCardShopPlayer = Instantiate(Resources.Load<ServantCardShopPlayer>("prefab/animation/ServantCardShopPlayer"));

        Vector3 localPosition = _servantCardShopPlayer.transform.localPosition;
        _servantCardShopPlayer.transform.parent = _guideObject.transform;

        _servantCardShopPlayer.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -1100);

        _servantCardShopPlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only when a record exists, its last day is today or earlier, and server time
    /// has passed the end of the period. The end is midnight of the schedule start day, plus the
    /// record's day offset from it, plus iPeriod days. With start on day 100, iCreated 102 and
    /// period 7, the end is midnight starting day 109, just after the last day 108.
    /// </summary>
    bool expireCheck()
    {
        long start = _ts.start;
        if (LSHandler.Inst.teatimes.ContainsKey(_id))
        {
            long end = LSHandler.Inst.teatimes[_id].iCreated;
            long serverTime = LSHandler.Inst.serverOffsetTime / 1000 / 3600 / 24;

            long createdDay = (end + _ts.iPeriod) - 1;
            long currentdDay = start / 1000 / 3600 / 24;

            long user_start_day = end - currentdDay;

            long rewardRemainDays = createdDay - serverTime;

            DateTime userCreatedDayTime = GetUserCreatedDayTime(start);
            userCreatedDayTime = userCreatedDayTime.AddDays(user_start_day);

            DateTime userEndDateTime = userCreatedDayTime.AddDays(_ts.iPeriod);

            DateTime currentServerTime = LSHandler.Inst.GetServerDateTime();

            TimeSpan leftTime = userEndDateTime - currentServerTime;

            // A last day still in the future settles the result without comparing times.
            if (rewardRemainDays > 0)
            {
                return false;
            }
            else
            {
                int result = DateTime.Compare(userEndDateTime, currentServerTime);

                if (result > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {                        
            return false;
        }
    }

    /// <summary>
    /// NotRecived re-reads the schedule and checks expiry, then sends the claim with the group id
    /// and store name. Recived only closes the popup.
    /// </summary>
    void TouchButton(UIButton btn)
    {
        switch (rewardState)
        {
            case RewardState.NotRecived:
                
                LSHandler.TeaTimeSchedule ts = LSHandler.Inst.GetCurrentTeatimeSchedule();

                if(ts == null)
                {
                    SSAlertView.ShowConfirmAlertView(UIText.TEATIME_POPUP_NOT_EXIST, (UIAlertView) => {

                        Hide();
                    });

                    return;
                }

                if (expireCheck() == true)
                {
                    SSAlertView.ShowConfirmAlertView(UIText.TEATIME_POPUP_EXPIRE, (UIAlertView) => {

                        Hide();

                    });

                    return;
                }

                // The state flips before the request, so a second tap while waiting only hides the
                // popup instead of sending another claim. It stays Recived even if the server
                // returns an error.
                rewardState = RewardState.Recived;

                SceneManager.Inst.ShowLoadingView(0.3f);
                LSHandler.Inst.doVeronicaTeatimeReward(_ts.iGroup, _storeName, (callback) => {

                    SceneManager.Inst.HideLoadingView();

                    // A null callback value means success. Only the first entry of
                    // LSHandler.Inst.rewards is shown; with an empty list, the loading view closes
                    // and the popup stays as it is.
                    if (callback == null)
                    {
                        if (LSHandler.Inst.rewards.Count > 0)
                        {
                            _reward = LSHandler.Inst.rewards[0];
                            ShowReward();
                        }
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(callback.ToString()), (UIAlertView) => {

                            Hide();

                        });
                    }

                });

                break;
            case RewardState.Recived:
                {
                    Hide();
                }
                break;
        }

    }

    /// <summary>
    /// Converts a server timestamp and strips the time of day, e.g. 14:25:30.500 becomes
    /// 00:00:00.000 of the same date.
    /// </summary>
    System.DateTime GetUserCreatedDayTime(long time)
    {
        DateTime _startTime = LSHandler.Inst.ServerTimeConvert(time);

        _startTime = _startTime.AddHours(-_startTime.Hour)
                                .AddMinutes(-_startTime.Minute)
                                .AddSeconds(-_startTime.Second)
                                .AddMilliseconds(-_startTime.Millisecond);

        return _startTime;
    }

    /// <summary>
    /// Writes the remaining time into leftTimeLabel: whole days with the days suffix while days
    /// remain, otherwise HH:MM:SS. With a record, the day count is the record's last day minus
    /// today, so last day 108 on day 105 shows 3 days, and the end moment is computed as in
    /// expireCheck. Without a record, the period is counted from today's midnight.
    /// </summary>
    public bool UpdateRemainTime()
    {
        string regt = string.Empty;

        long start = _ts.start;

        if (LSHandler.Inst.teatimes.ContainsKey(_id))
        {
            long end = LSHandler.Inst.teatimes[_id].iCreated;
            long serverTime = LSHandler.Inst.serverOffsetTime / 1000 / 3600 / 24;

            long createdDay = (end + _ts.iPeriod) - 1;
            long currentdDay = start / 1000 / 3600 / 24;

            long user_start_day = end - currentdDay;

            long rewardRemainDays = createdDay - serverTime;

            DateTime userCreatedDayTime = GetUserCreatedDayTime(start);
            userCreatedDayTime = userCreatedDayTime.AddDays(user_start_day);

            DateTime userEndDateTime = userCreatedDayTime.AddDays(_ts.iPeriod);

            DateTime currentServerTime = LSHandler.Inst.GetServerDateTime();

            TimeSpan leftTime = userEndDateTime - currentServerTime;

            if (rewardRemainDays > 0)
            {
                regt = rewardRemainDays + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
            }
            else
            {
                int result = DateTime.Compare(userEndDateTime, currentServerTime);

                if (result > 0)
                {
                    // The Days part of the span is not shown, only hours, minutes and seconds.
                    regt = string.Format("{0:00}:{1:00}:{2:00}", leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
                }
                else
                {
                    // Once the end has passed, this shows 00:00:00 instead of a negative span.
                    regt = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
                }
            }

            leftTimeLabel.text = regt;
        }
        else
        {
            // Without a record the end moves with each day, staying iPeriod days after the current
            // day's midnight. With period 7 at 10:00, 6 days 14 hours are left and the label shows
            // 6 days.
            DateTime userCreatedDayTime = GetUserCreatedDayTime(LSHandler.Inst.serverOffsetTime);

            DateTime userEndDateTime = userCreatedDayTime.AddDays(_ts.iPeriod);

            DateTime currentServerTime = LSHandler.Inst.GetServerDateTime();

            TimeSpan leftTime = userEndDateTime - currentServerTime;

            if (leftTime.Days > 0)
            {
                regt = leftTime.Days + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
            }
            else
            {
                regt = string.Format("{0:00}:{1:00}:{2:00}", leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
            }

            leftTimeLabel.text = regt;
        }

        return true;
    }

    /// <summary>
    /// Fills the label at once, then restarts the one-second repeat. Cancelling first keeps
    /// repeated Init calls from stacking several repeats.
    /// </summary>
    public void SetLeftTime()
    {
        UpdateRemainTime();

        CancelInvoke("UpdateRemainTime");
        InvokeRepeating("UpdateRemainTime", 1.0f, 1.0f);
    }
}
