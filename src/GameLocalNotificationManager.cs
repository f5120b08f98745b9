/*
 * Schedules device-level reminders when the app is paused and removes them when it resumes. Each
 * alarm ID is kept in PlayerPrefs under a fixed key so the matching Clear_ method can cancel it
 * later. OnApplicationPause drives everything: on pause it first runs its own resume branch to
 * wipe old alarms, then calls each Regist_ method. Each of those checks the player's push setting
 * and current timers before passing a delay in milliseconds to RegistNotifaicaltion. On resume it
 * cancels every alarm, re-arms the in-app exploration message and starts CheckRequireReward, a
 * coroutine that asks the server for any retention reward now due. Smart-push reminders are
 * scheduled in pairs per table row, and their IDs are stored together as one comma-separated
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 로컬 푸쉬 알림 매니저
/// 1. 탐색 완료 알림
/// 2. 복귀 유저 푸쉬 : 스마트 푸쉬 타입2, 타입3
/// 3. 신규 가입자 전환 유도 : 스마트 푸쉬 타입1
/// 4. 재화 갯수 : AP, MP, 유료 크리스탈으로 사냥터 갱신
/// 5. 광고 횟수 초기화
/// 6. 피드 삭제
/// 7. 탐험 시작 안했을 때
/// 8. JJ랜덤뽑기
/// 9. 단체뽑기
/// 10. 컴백 베이비
/// </summary>
public class GameLocalNotificationManager : MonoSingle<GameLocalNotificationManager>
{
    //System.StringBuilder 재활용
    StringBuilder builder;

    #region Methods

    /// <summary>
    /// Reads the comma-separated alarm IDs that RegistSmartPush stored under SmartPushIDs back into
    /// a list of integers.
    /// </summary>
    List<int> GetPushSmartPushIDs()
    {
        List<int> list = new List<int>();

        string saveDatas = PlayerPrefs.GetString("SmartPushIDs", string.Empty);

        string[] strings = saveDatas.Split(',');

        if (strings != null && strings.Length >0)
        {
            for (int i = 0; i < strings.Length; ++i)
            {
                // Empty pieces, such as those from a missing key or doubled commas, are skipped
                // before parsing, so a missing key gives an empty list.
                if (!string.IsNullOrEmpty(strings[i]))
                {
                    // A piece that is not a valid integer is logged and dropped, so one bad entry
                    // does not lose the rest.
                    try
                    {
                        list.Add(int.Parse(strings[i]));
                    }
                    catch
                    {
                        Debug.Log(string.Format("strings : {0}", strings));
                        Debug.Log(string.Format("strings[i] : {0}", strings[i]));
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Schedules one device alarm that fires delayTimeMilli from now and records its ID under key,
    /// which is how CancelNotification finds it again. Passing bSave writes PlayerPrefs to disk at
    /// once; otherwise the caller's later Save does it.
    /// </summary>
    private void RegistNotifaicaltion(string key, long delayTimeMilli, string notificationMessage, bool bSave = false)
    {
        // Zero or negative delays mean the moment has passed or the caller returned -1 for nothing
        // to do, so nothing is scheduled and any earlier ID under key is left as it is.
        if (delayTimeMilli <= 0)
            return;

        string notificationTitle = DatatableManager.GetUIText(UIText.NOTI_LOCAL_TITLE);
        long curTimeMilli = AL.Util.Millis; //AlarmManager가 갖고 있는 UTC 시각과 비교되어야 하기 때문에
        int alarmID = ALLocalNotificationManager.ScheduleNotification(curTimeMilli, curTimeMilli + delayTimeMilli, notificationTitle, notificationMessage, notificationMessage);

        // Overwrites any earlier ID under the same key, so only the newest alarm for a key can be
        // cancelled through it.
        PlayerPrefs.SetInt(key, alarmID);

        if (bSave)
            PlayerPrefs.Save();
    }

    /// <summary>
    /// Cancels the alarm whose ID RegistNotifaicaltion stored under key, then forgets the key.
    /// </summary>
    private void CancelNotification(string key, bool bSave = false)
    {
        int alarmID = PlayerPrefs.GetInt(key, 0);


        // A missing key reads as 0, so keys never registered or already cancelled are ignored, and
        // deleting the key makes a second call a no-op.
        if (alarmID > 0)
        {
            ALLocalNotificationManager.CancelNotification(alarmID);
            PlayerPrefs.DeleteKey(key);

            if (bSave)
                PlayerPrefs.Save();
        }
    }

    #region Method - Explore/Peak/APMP/FOND/AD/FEED/EXP/JJ/COM/FAME
    /// <summary>
    /// Arms an in-app version of the exploration message that runs while the game stays in the
    /// foreground, using the same completion delay as the device alarm.
    /// </summary>
    public void ReserveExploreComplete()
    {
        if (LSUIHandler.Inst.localNotificationData.CanRegistExploreCompleteNotification())
        {
            long cmpDelayTimeMilli = LSUIHandler.Inst.localNotificationData.GetExploreCompleteDelayMillis();

            // Invoke takes seconds and the integer division truncates, e.g. 90,500 ms becomes 90
            // s.
            if (cmpDelayTimeMilli > 0)
                Invoke("ShowExploreNotiMessage", cmpDelayTimeMilli / 1000);
        }
    }
    /// <summary>
    /// Reads spotName at the moment it fires, so it shows whatever name is cached then.
    /// </summary>
    void ShowExploreNotiMessage()
    {
        TopBar.Inst.ShowNotificationMessage(string.Format(DatatableManager.GetUIText(UIText.NOTI_LOCAL_EXPLORATION_COMPLETE), LSUIHandler.Inst.localNotificationData.spotName));
    }
    /// <summary>
    /// Stops a pending in-app exploration message; Regist_ExploreComplete calls this so the device
    /// alarm and this timer are not both active.
    /// </summary>
    public void CancelExploreComplete()
    {
        CancelInvoke("ShowExploreNotiMessage");
    }
    #endregion 

    #region Methods - Apllication Pause / Resume

    //제일 중요한 함수
    void OnApplicationPause(bool pause_)
    {
        if (pause_)
        {
            // With the data table not loaded or no account yet there is nothing to schedule, and
            // returning here also skips the final PlayerPrefs.Save.
            if (!Datatable.Inst.isLoaded || LSHandler.Inst.user.iCreated == 0)
                return;


            // Running the resume branch first cancels every alarm left from an earlier pause, so
            // each pause starts from a clean set. It also re-arms the in-app exploration timer and
            // starts the reward coroutine, which the calls below undo.
            OnApplicationPause(false); //20171228 우선 알림을 모두 끈다음 종료한다


            //1. 탐색 완료 신호 ----------------------------
            Regist_ExploreComplete();


            // Stops the CheckRequireReward coroutine the resume branch just started, so no reward
            // wait or request runs while in the background.
            StopCheckRequireReward(); //보상 등록중이라면 중단

            //SmartPush 이벤트 등록
            RegistSmartPush();

            //2. 피로도/매력도 충전 완료 신호 ----------------------------
            Regist_APMP();

            //3. 연못/숲 크리스탈 초기화 신호 ----------------------------
            Regist_FOND_FOREST_CRYSTAL_FREE();

            //4. 광고 횟수 초기화 신호 ----------------------------
            Regist_AD();

            //5. 피드 임박 신호 ----------------------------
            Regist_FEED_END();

            //6. 탐험 시작 아예 안했을 시 신호  ----------------------------
            Regist_Explore();

            //7. JJ 랜덤 뽑기 ----------------------------
            Regist_JJ_FREE();

            //8. 단체뽑기  ----------------------------
            Regist_SERVANT_FREE();

            //9 컴백 베이비 ----------------------------
            Regist_Comeback();

            Debug.LogWarning(AL.Logger.Write("pause"));
        }
        else
        {
            //20171228 리쥼에서는 모든 알림을 끈다

            //1. 탐색 완료 신호 ----------------------------
            Clear_ExploreComplete();


            // Checking on every resume, not only at launch, lets a reward whose day or hour
            // arrived while paused be claimed.
            StartCheckRequireReward(); //서버 패치 시간이후에 알림 재시도


            // Calls CacelALL and drops the stored smart-push ID list before the per-key Clear_
            // calls below.
            RemoveSmartPush();

            //2. 피로도/매력도 충전 완료 신호 ----------------------------
            Clear_APMP();

            //3. 연못/숲 크리스탈 초기화 신호 ----------------------------
            Clear_FOND_FOREST_CRYSTAL_FREE();

            //4. 광고 횟수 초기화 신호 ----------------------------
            Clear_AD();

            //5. 피드 임박 신호 ----------------------------
            Clear_FEED_END();

            //6. 탐험 시작 아예 안했을 시 신호  ----------------------------
            Clear_Explore();

            //7. JJ 랜덤 뽑기 ----------------------------
            Clear_JJ_FREE();

            //8. 단체뽑기  ----------------------------
            Clear_SERVANT_FREE();

            //9. 컴백 베이비   ----------------------------
            Clear_Comeback();


            Debug.LogWarning(AL.Logger.Write("pause"));
        }

        // Both branches end by flushing PlayerPrefs because every helper above passes bSave false,
        // so the alarm IDs are still there to cancel on the next resume even if the process ends
        // while paused.
        PlayerPrefs.Save();
    }
    #endregion 

    #endregion

    #region Method - Reward - SmartPush

    void StartCheckRequireReward()
    {
        // Started and stopped by name, since Unity's string form of StopCoroutine only stops
        // coroutines started with the same string.
        StartCoroutine("CheckRequireReward");
    }

    void StopCheckRequireReward()
    {
        StopCoroutine("CheckRequireReward");
    }


    #endregion 

    #region Method - Regist/Clear - Each Push
    //1. 탐색 완료

    public void Regist_ExploreComplete()
    {
        if (!LSUIHandler.Inst.gameSettingData.Check_Sub_ExploreComplete)
        {//1. 푸쉬 설정에서 시그널 메세지? 를 체크합니다.
            return;
        }

        if (LSUIHandler.Inst.localNotificationData.idExploreSpot == 0)
        { //2. 현재 탐사중인 사냥터의 수치가 잘못 되었으면 등록하지 않음
            return;
        }

        if (LSHandler.Inst.user.isExploreComplete)
        { //3. 탐색이 이미 완료된 상태이면 등록하지 않음
            return;
        }

        // Caches the localized spot name so ShowExploreNotiMessage, which may run later, can use
        // the same name as the device alarm text.
        LSUIHandler.Inst.localNotificationData.spotName = DatatableManager.GetSpotName(LSUIHandler.Inst.localNotificationData.idExploreSpot);
        string notificationTitle = DatatableManager.GetUIText(UIText.NOTI_LOCAL_TITLE);
        string notificationMessage = string.Format(DatatableManager.GetUIText(UIText.NOTI_LOCAL_EXPLORATION_COMPLETE), LSUIHandler.Inst.localNotificationData.spotName);
        // Both values are server time, so the difference is the remaining exploration time in
        // milliseconds; if it is already past, RegistNotifaicaltion drops it.
        long delayTimeMilli = LSUIHandler.Inst.localNotificationData.iExploreEnd - LSHandler.Inst.serverTime;

        RegistNotifaicaltion("EXPLORE_COMPLETE", delayTimeMilli, notificationMessage, false);

        // The device alarm now covers completion, so the in-app timer armed on resume is
        // cancelled.
        CancelExploreComplete();

        LSUIHandler.Inst.SaveData();
    }

    public void Clear_ExploreComplete()
    {
        // Called on resume: removes the device alarm, hands the reminder back to the in-app timer,
        // then clears the cached name.
        CancelNotification("EXPLORE_COMPLETE", false);
        ReserveExploreComplete();

        LSUIHandler.Inst.localNotificationData.spotName = string.Empty; ;
        LSUIHandler.Inst.SaveData();
    }


    //내부 함수
    IEnumerator CheckRequireReward()
    {
        // Waits one frame, then keeps waiting until the data table is loaded and the account
        // exists, since both are read below.
        yield return null;

        while (!Datatable.Inst.isLoaded || LSHandler.Inst.user.iCreated == 0)
        {
            yield return null;
        }

        long retensionDay = LSHandler.Inst.user.iRetentionDay;

        List<_Datatable.SmartPush> listPushData = new List<_Datatable.SmartPush>();

        // Only rows of check type 1 take part, kept in the dictionary's enumeration order rather
        // than sorted.
        foreach (var data in Datatable.Inst.dtSmartPush.Values)
        {
            if (data.CheckType == 1)
            {
                listPushData.Add(data);
            }
        }

        // If the last collected row's required day is already below the player's retention day,
        // the coroutine ends without requesting anything.
        if (listPushData[listPushData.Count - 1].CheckValue < retensionDay)
        {
            yield break;
        }

        long AlreadySmartPushRewardID = 0;

        LSHandler.Flag flag = null;

        // The smartPush_1 flag holds the reward ID already granted; rows with an ID at or below it
        // count as claimed, and with no flag every row is unclaimed.
        if (LSHandler.Inst.flags.TryGetValue("smartPush_1", out flag))
        {
            AlreadySmartPushRewardID = flag.iValue;
        }


        _Datatable.SmartPush data2 = null;

        // Claims the first row whose day has been reached and whose ID is above the granted one,
        // one request per run; a null result restarts the coroutine so it checks again.
        for (int i=0; i< listPushData.Count; ++i)
        {
            data2 = listPushData[i];

            if (retensionDay >= data2.CheckValue && AlreadySmartPushRewardID < data2.ID)
            {
                LSHandler.Inst.doSmartPushRewardRequire(data2.ID, (result) =>
                {
                    //check 
                    if (result == null)
                        StartCheckRequireReward();
                });

                yield break;
            }
        }

        long currentMilliSec = AL.Util.Millis;
        // Hour setting in milliseconds, e.g. 12 becomes 43,200,000.
        long firstPushHourMillis = GameSetting.Inst.SmartPushType1Time1 * 60 * 60 * 1000;
        float remainTime = -1.0f;


        data2 = null;

        for (int i = 0; i < listPushData.Count; ++i)
        {
            data2 = listPushData[i];

            // Looks for an unclaimed row for exactly today and, if today's configured hour is
            // still ahead, sets how many seconds remain.
            if (retensionDay == data2.CheckValue && AlreadySmartPushRewardID < data2.ID)
            {
                //오늘 오전 12시 밀리초 계산
                long todayTime = firstPushHourMillis + (long)(DateTime.Today - new DateTime()).TotalMilliseconds;

                // todayTime is today's local midnight, counted in milliseconds from DateTime's
                // zero point, plus the configured hour, compared directly with AL.Util.Millis;
                // remainTime stays -1 once that hour has passed.
                if (currentMilliSec < todayTime)
                {
                    remainTime = (todayTime - currentMilliSec) * 0.001f;
                }
                break;
            }
        }

        // Counts the remaining seconds down frame by frame with Time.deltaTime, then requests the
        // reward for the row found above.
        if (remainTime >= 0.0f)
        {
            while(remainTime > 0.0f)
            {
                remainTime -= Time.deltaTime;
                yield return null;
            }

            LSHandler.Inst.doSmartPushRewardRequire(data2.ID, (result) =>
            {
                //check 
                if (result == null)
                {
                       
                }
            });
        }
    }


    //스마트 푸쉬 등록

    void RegistSmartPush()
    {
        Debug.Log("RegistSmartPush()");

        // Nothing is scheduled until the data table is loaded and the account exists; the stored
        // SmartPushIDs value is then left untouched.
        if (Datatable.Inst.isLoaded && LSHandler.Inst.user.iCreated != 0)
        {
            long retensionDay = LSHandler.Inst.user.iRetentionDay;

            // A fresh builder on each call, so the ID list never carries entries from an earlier
            // pause.
            builder = new StringBuilder();

            List<_Datatable.SmartPush> listPushData = new List<_Datatable.SmartPush>(Datatable.Inst.dtSmartPush.Values);

            // Keeps only check type 1 rows and sorts them by ascending ID so the loop below can
            // walk them from the highest ID down.
            listPushData.RemoveAll(data => data.CheckType != 1);

            listPushData.Sort(delegate (_Datatable.SmartPush left, _Datatable.SmartPush right)
            {
                if (left.ID < right.ID)
                    return -1;
                else if (left.ID > right.ID)
                    return 1;

                return 0;
            });

            long currentMilliSec = AL.Util.Millis;

            int hour = DateTime.Now.Hour;

            // Two hours of the day taken from GameSetting, in milliseconds; every scheduled row
            // gets one reminder at each.
            long firstPushHourMillis = GameSetting.Inst.SmartPushType1Time1 * 60 * 60 * 1000;
            long secondPushHourMillis = GameSetting.Inst.SmartPushType1Time2 * 60 * 60 * 1000;

            // Stops at the first row, going down from the highest ID, whose day the player has
            // already passed, so only today's and later rows are scheduled.
            for (int i = listPushData.Count - 1; i >= 0; --i)
            {
                long remainDay = 0;

                _Datatable.SmartPush data = listPushData[i];

                if (retensionDay > data.CheckValue)
                {
                    break;
                }
                else if (retensionDay == data.CheckValue)
                {
                    //오늘 오전 xx시 밀리초 계산
                    long todayTime = firstPushHourMillis + (long)(DateTime.Today - new DateTime()).TotalMilliseconds;

                    // A row for today is skipped when its first hour has already passed, so
                    // neither of its two reminders is scheduled.
                    if (currentMilliSec >= todayTime)
                    {
                        continue;
                    }

                    // Builds the two target moments for today from the configured hours.
                    long todayTime2 = secondPushHourMillis + (long)(DateTime.Today - new DateTime()).TotalMilliseconds;
                    var timespan = new DateTime().AddMilliseconds(todayTime) - new DateTime().AddMilliseconds(currentMilliSec);
                    var timespan2 = new DateTime().AddMilliseconds(todayTime2) - new DateTime().AddMilliseconds(currentMilliSec);

                    string notificationTitle = DatatableManager.GetUIText(UIText.NOTI_LOCAL_TITLE);
                    string notificationMessage = data.PushText_1;

                    int alarmID = ALLocalNotificationManager.ScheduleNotification(currentMilliSec, currentMilliSec + (long)timespan.TotalMilliseconds, notificationTitle, notificationMessage, notificationMessage);

                    // IDs form one comma-separated string: the first row processed (index Count -
                    // 1) gets no leading comma and every later pair starts with one, e.g. two rows
                    // give a,b,c,d.
                    if (listPushData.Count - 1 != i)
                        builder.Append(",");

                    builder.AppendFormat("{0}", alarmID);

                    alarmID = ALLocalNotificationManager.ScheduleNotification(currentMilliSec, currentMilliSec + (long)timespan2.TotalMilliseconds, notificationTitle, notificationMessage, notificationMessage);

                    builder.AppendFormat(",{0}", alarmID);

                    Debug.Log("RegistSmartPush() ID : " + data.ID + " , remainDay : " + remainDay);
                }
                else
                {
                    // For a future row, remainDay is the number of days until its required day,
                    // e.g. retention day 3 and required day 5 give 2.
                    remainDay = data.CheckValue - retensionDay;
                    //오늘 오전 24시 밀리초 계산
                    DateTime dt = DateTime.Today.AddDays(1);
                    // Time left until the next local midnight, with currentMilliSec read as
                    // milliseconds from DateTime's zero point.
                    var timespan = (dt - new DateTime().AddMilliseconds(currentMilliSec));

                    // From that midnight it adds remainDay - 1 more days and the first hour, so
                    // remainDay 2 with an hour of 12 lands at 12:00 two days after today;
                    // timespan3 does the same with the second hour.
                    var timespan2 = new DateTime().Add(timespan).AddDays(remainDay - 1).AddMilliseconds(firstPushHourMillis) - new DateTime();
                    var timespan3 = new DateTime().Add(timespan).AddDays(remainDay - 1).AddMilliseconds(secondPushHourMillis) - new DateTime();

                    string notificationTitle = DatatableManager.GetUIText(UIText.NOTI_LOCAL_TITLE);
                    string notificationMessage = data.PushText_1;

                    int alarmID = ALLocalNotificationManager.ScheduleNotification(currentMilliSec, currentMilliSec + (long)timespan2.TotalMilliseconds, notificationTitle, notificationMessage, notificationMessage);

                    if (listPushData.Count - 1 != i)
                        builder.Append(",");

                    builder.AppendFormat("{0}", alarmID);

                    alarmID = ALLocalNotificationManager.ScheduleNotification(currentMilliSec, currentMilliSec + (long)timespan3.TotalMilliseconds, notificationTitle, notificationMessage, notificationMessage);

                    builder.AppendFormat(",{0}", alarmID);

                    Debug.Log("RegistSmartPush() ID : " + data.ID + " , remainDay : " + remainDay);
                }                
            }

            string saveDatas = builder.ToString();

            // With no rows scheduled the builder is empty and the previous stored value is not
            // overwritten.
            if (!string.IsNullOrEmpty(saveDatas))
            {
                PlayerPrefs.SetString("SmartPushIDs", saveDatas);
                PlayerPrefs.Save();
            }
        }
    }

    void RemoveSmartPush()
    {
        Debug.Log("RemoveSmartPush()");

        ALLocalNotificationManager.CacelALL();

        PlayerPrefs.DeleteKey("SmartPushIDs");
        PlayerPrefs.Save();
    }

    //2. 피로/매력 완충
    void Regist_APMP()
    {
        // Needs an existing account; AP and MP are handled separately, each only when its own push
        // setting is on and the value is below its maximum.
        if (LSHandler.Inst.user.iCreated != 0)
        {
            if (LSUIHandler.Inst.gameSettingData.Check_Sub_AP_Charge) //2. 푸쉬 설정에서 완충 메세지?를 체크합니다.
            {
                if (LSHandler.Inst.user.iAPCur < LSHandler.Inst.user.iAPMax)
                {
                    // Counts the whole regeneration steps still needed after the one in progress
                    // and adds that step's remaining time, e.g. max 10, current 7, 300 s per point
                    // and 120,000 ms left give 2 × 300,000 + 120,000 = 720,000 ms.
                    long diff_AP = (long)((LSHandler.Inst.user.iAPMax - LSHandler.Inst.user.iAPCur - 1) * GameSetting.Inst.APRegenSec * 1000);
                    long baseAP = LSHandler.Inst.user.iAPNextRegenMilli;
                    if (baseAP > 0)
                    {//남은 시간이 있을 시 추가
                        diff_AP += baseAP;
                    }

                    string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_AP_CHARGE_COMPLETE);

                    RegistNotifaicaltion("APCheckPush", diff_AP, notificationMessage, false);
                }
            }
            if (LSUIHandler.Inst.gameSettingData.Check_Sub_MP_Charge) //2. 푸쉬 설정에서 완충 메세지?를 체크합니다.
            {
                if (LSHandler.Inst.user.iMPCur < LSHandler.Inst.user.iMPMax)
                {
                    // Same calculation as for AP, using the MP regeneration values.
                    long diff_MP = (long)((LSHandler.Inst.user.iMPMax - LSHandler.Inst.user.iMPCur - 1) * GameSetting.Inst.MPRegenSec * 1000);
                    long baseMP = LSHandler.Inst.user.iMPNextRegenMilli;
                    if (baseMP > 0)
                    {//남은 시간이 있을 시 추가
                        diff_MP += baseMP;
                    }

                    string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_MP_CHARGE_COMPLETE);

                    RegistNotifaicaltion("MPCheckPush", diff_MP, notificationMessage, false);
                }
            }
        }
    }

    void Clear_APMP()
    {
        CancelNotification("APCheckPush", false);
        CancelNotification("MPCheckPush", false);
    }


    //3. 연못갱신
    void Regist_FOND_FOREST_CRYSTAL_FREE()
    {
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_PondForestFreeChange)
        {
            // Registers only while a free refresh is still counting down, using the remaining
            // milliseconds directly as the delay.
            if (LSHandler.Inst.user.iRemainFreeCrystalFondForestRefreshMilli > 0)
            {
                string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_FONDFOREST_REFRESH_ENABLE);

                RegistNotifaicaltion("FondForest", LSHandler.Inst.user.iRemainFreeCrystalFondForestRefreshMilli, notificationMessage, false);
            }
        }
    }

    void Clear_FOND_FOREST_CRYSTAL_FREE()
    {
        CancelNotification("FondForest", false);
    }


    //4. 광고 횟수 초기화됨
    void Regist_AD()
    {
        // Only a feed video ad that exists but has not started yet gets a reminder, timed for its
        // start in server time.
        LSHandler.FeedCustomVideoAD videoAD = LSHandler.Inst.IsExistFeedCustomVideoAD();

        if (LSUIHandler.Inst.gameSettingData.Check_Sub_AdvertiseFeedInit
            && videoAD != null && videoAD.isStarted == false)
        {
            string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_AD_INIT_ENABLE);

            RegistNotifaicaltion("AdvertizeInit", videoAD.iStart - LSHandler.Inst.serverTime, notificationMessage, false);
        }
    }

    void Clear_AD()
    {
        CancelNotification("AdvertizeInit", false);
    }


    //5. 피드 삭제
    long GetFeedEndDelay()
    {
        // Finds the soonest moment at which any feed reaches one hour before its expiry, measured
        // from the current server time.
        List<LSHandler.Feed> feedList = LSUIHandler.Inst.feedData.GetFeedList(0);

        long feedEndDelayTick = 60 * 60 * 1000;

        long endTime = long.MaxValue;

        long serverCurrentTimeTick = LSHandler.Inst.serverTime;

        for (int i = 0; i < feedList.Count; ++i)
        {
            // Feeds with no expiry, already expired, or within their last hour are ignored, e.g. a
            // feed expiring in 3 h gives a 2 h delay.
            if (feedList[i].iExpire > 0 && feedList[i].iExpire > serverCurrentTimeTick)
            {
                if (feedList[i].iExpire - serverCurrentTimeTick > feedEndDelayTick)
                {
                    long temp = feedList[i].iExpire - serverCurrentTimeTick - feedEndDelayTick;

                    if (temp < endTime)
                        endTime = temp;
                }
            }
        }

        // No qualifying feed returns -1, which Regist_FEED_END treats as nothing to schedule.
        if (endTime == long.MaxValue)
            return -1;

        return endTime;
    }

    void Regist_FEED_END()
    {
        long remainTime = GetFeedEndDelay();

        if (LSUIHandler.Inst.gameSettingData.Check_Sub_FeedDestroy 
            && remainTime > 0)
        {
            string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_FEED_SOON_DISAPPER);

            RegistNotifaicaltion("FEED_END", remainTime, notificationMessage, false);
        }
    }

    void Clear_FEED_END()
    {
        CancelNotification("FEED_END", false);
    }



    //6. 탐험 시작 아예 안했을 시 신호
    long GetExploreGoDelay()
    {
        // Gives a fixed one-hour reminder only when no exploration spot is set; -1 means none.
        if (LSHandler.Inst.user.idExploreSpot == 0)
        {
            return 60 * 60 * 1000;
        }
        return -1;
    }

    void Regist_Explore()
    {
        long remainTime = GetExploreGoDelay();
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_NotExplore &&  remainTime > 0)
        {
            string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_EXPLORE);
            RegistNotifaicaltion("EXPLORE_GO", remainTime, notificationMessage, false);
        }
    }

    void Clear_Explore()
    {
        CancelNotification("EXPLORE_GO", false);
    }


    //7. JJ 랜덤 뽑기
    void Regist_JJ_FREE()
    {
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_JJLuckyDrawFree)
        {
            string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_JJ_FREE);
            long remainTime;
            LSHandler.Flag flag;

            // With no JJRouletteReward flag, or a value of 0, no reminder is made.
            if (LSHandler.Inst.flags.TryGetValue("JJRouletteReward", out flag) && flag.iValue > 0)
            {
                long deltatime = LSHandler.Inst.ToClientTime(flag.iValue);

                DateTime dt, dt2;

                dt2 = new DateTime();
                // The converted flag time plus the refresh hours, minus AL.Util.Millis, is the
                // delay, e.g. a time one hour ago with a 24-hour refresh gives 23 h.
                dt = dt2.AddMilliseconds(deltatime).AddHours(GameSetting.Inst.JJRouletteRefreshHour);

                remainTime = (long)(dt - new DateTime()).TotalMilliseconds - AL.Util.Millis;
                if (remainTime > 0)
                {
                    RegistNotifaicaltion("JJFree", remainTime, notificationMessage, false);
                }
            }
        }
    }

    void Clear_JJ_FREE()
    {
        CancelNotification("JJFree", false);
    }


    //8. 단체뽑기
    void Regist_SERVANT_FREE()
    {
        if (LSUIHandler.Inst.gameSettingData.Check_Sub_FreeLuckyDraw)
        {
            string notificationMessage = DatatableManager.GetUIText(UIText.NOTI_SERVANT_FREE);

            // Walks the currently free servant offers and schedules at most four reminders for
            // those not yet buyable for free.
            List<_Datatable.ServantShop> tmp = GameExtend.GetCurrentFreeServants(Datatable.Inst.dtServantShop);
            
            // j scans every offer while i counts only registered reminders, so keys stay
            // consecutive from ServantFree0 and match the four keys Clear_SERVANT_FREE cancels.
            for (int i = 0, j = 0; j < tmp.Count && i < 4; ++j)
            {
                if(!GameExtend.IsEnableBuyFree(tmp[j]))
                {
                    long remainMilli = GameExtend.GetRemainFreeRemainMillis(tmp[j]);

                    if (remainMilli > 0)
                    {
                        RegistNotifaicaltion(LSUIHandler.Inst.StringBuilderAppendFormat("ServantFree{0}", i),
                                     remainMilli, notificationMessage, false);
                        ++i;
                    }
                }
            }
        }
    }

    void Clear_SERVANT_FREE()
    {
        CancelNotification("ServantFree0", false);
        CancelNotification("ServantFree1", false);
        CancelNotification("ServantFree2", false);
        CancelNotification("ServantFree3", false);
    }

    void Regist_Comeback()
    {
        // A negative period turns comeback reminders off.
        if (LSHandler.Inst.m_iComebackPushPeriod >= 0)
        {
            int registPeriod = LSHandler.Inst.m_iComebackPushPeriod;

            // The configured hour becomes milliseconds and passes through ToClientTime before
            // being used as a time of day.
            long pushPublishTime = LSHandler.Inst.ToClientTime(LSHandler.Inst.m_iComebackPushTime * 60 * 60 * 1000);

            // Target is local midnight today plus registPeriod days plus that time, counted from
            // DateTime's zero point, minus AL.Util.Millis; a target already past gives a
            // non-positive delay that is dropped.
            long delayTick = (long)(DateTime.Today.AddDays(registPeriod).AddMilliseconds(pushPublishTime) - new DateTime()).TotalMilliseconds - AL.Util.Millis;

            // The check type 2 row supplies the first message and the check type 3 row the second,
            // and either may be absent.
            _Datatable.SmartPush data = GameExtend.FindByCheckType(Datatable.Inst.dtSmartPush, 2);

            if (data != null)
            {
                RegistNotifaicaltion("COMBACK_BABY01", delayTick, data.PushText_0, false);
            }

            data = GameExtend.FindByCheckType(Datatable.Inst.dtSmartPush, 3);

            if(data != null)
            {
                // The second reminder falls CheckValue days after the first, at the same time of
                // day.
                long delayTick2 = (long)(DateTime.Today.AddDays(registPeriod + data.CheckValue).AddMilliseconds(pushPublishTime) - new DateTime()).TotalMilliseconds - AL.Util.Millis;

                RegistNotifaicaltion("COMBACK_BABY02", delayTick2, data.PushText_0, false);
            }
        }
    }

    void Clear_Comeback()
    {
        CancelNotification("COMBACK_BABY01", false);

        CancelNotification("COMBACK_BABY02", false);
    }

    #endregion 

}
