/*
 * Derives the player's live game state from raw server fields and defines the network records for
 * lessons, servants, items, friends, raids and feeds. The User properties recompute on every read
 * from LSHandler.Inst.serverTime, the Datatable and GameSetting tables, and the singleton's
 * collections (servants, flags, battles, friends), so nothing is cached and values shift as server
 * time advances. Feed.Create picks a Feed subclass from the numeric idFeed, and OnUpdated hands
 * the decoded sData JSON to AL.Util.GetFields for this instance. FeedBattle overrides expiry and
 * state using the matching entry in LSHandler.Inst.battles, and its enemy stats and MP costs
 * switch between boss, raid and plain table values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AL;

public partial class LSHandler
{

    public partial class User : _User
    {
        ///<summary>
        ///최대레벨객체의 경우 MAXSTEP 을 리턴, 그외는 None을 리턴
        ///</summary>
        public ServantBookType GetMaxServantStep(int idServant)
        {
            // Unknown ids return None before the dictionary is indexed, because indexing a missing
            // key would throw KeyNotFoundException.
            if (!Datatable.Inst.dtServant.ContainsKey(idServant))
                return ServantBookType.None;

            // Only the Servant type tops out at MakeUp2. Monster, EXPJoker, FusionJoker4 and
            // FusionLesser all stop at MakeUp0, and any other type gets None.
            switch ((ServantType)Datatable.Inst.dtServant[idServant].type)
            {
                case ServantType.Servant: return ServantBookType.MakeUp2;
                case ServantType.Monster: return ServantBookType.MakeUp0;
                case ServantType.EXPJoker: return ServantBookType.MakeUp0;
                case ServantType.FusionJoker4: return ServantBookType.MakeUp0;
                case ServantType.FusionLesser: return ServantBookType.MakeUp0;
                default: return ServantBookType.None;
            }
        }

        public string sUidUser { get { return uidUser.ToString(); } }
        public string sClientUidUser { get { return clientUidUser.ToString(); } }
        /// <summary>
        /// A zero uid short-circuits to 0 without calling ConvertUIDUser, so an unset user keeps
        /// reporting 0 on the client side as well.
        /// </summary>
        public long clientUidUser
        {
            get
            {
                if (uidUser == 0) return 0;
                return ConvertUIDUser(uidUser);
            }
        }
        /// <summary>
        /// The player level table is keyed by level, so its largest key is the level cap. The empty
        /// check is needed because Max() on an empty sequence throws InvalidOperationException.
        /// </summary>
        public int maxLevel
        {
            get
            {
                if (Datatable.Inst.dtPlayerEXP.Keys.Count > 0)
                {
                    return Datatable.Inst.dtPlayerEXP.Keys.Max();
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// The cast truncates the fractional regeneration toward zero, so a dAPCur of 4.7 shows as
        /// 4 usable points.
        /// </summary>
        public long iAPCur
        {
            get
            {
                return (long)dAPCur;
            }
        }
        public long iMPCur
        {
            get
            {
                return (long)dMPCur;
            }
        }

        /// <summary>
        /// Regeneration is computed lazily from the last server sync instead of being stored. The
        /// elapsed time divided by the regen span gives the points gained, capped at the gap to the
        /// maximum. For example, iAP 10, iAPMax 20, a span of 60000 and 150000 ms since iAPSync
        /// give 10 + 2.5 = 12.5. When iAP already meets or exceeds iAPMax, the cap is 0 and iAP is
        /// returned unchanged.
        /// </summary>
        public double dAPCur
        {
            get
            {
                double apRegSpan = GameSetting.Inst.APRegenMilli;
                double apRegRemain = Math.Max(iAPMax - iAP, 0);
                double iApCurrent
                    = iAP + Math.Min((LSHandler.Inst.serverTime - iAPSync) / apRegSpan, apRegRemain);
                return iApCurrent;
            }
        }
        /// <summary>
        /// Works the same way as dAPCur, using the MP sync time, MP maximum and MPRegenMilli.
        /// </summary>
        public double dMPCur
        {
            get
            {
                double mpRegSpan = GameSetting.Inst.MPRegenMilli;
                double mpRegRemain = Math.Max(iMPMax - iMP, 0);
                double iMpCurrent
                    = iMP + Math.Min((LSHandler.Inst.serverTime - iMPSync) / mpRegSpan, mpRegRemain);
                return iMpCurrent;
            }
        }
        /// <summary>
        /// Returns the sentinel -1000 once whole points reach the maximum. Otherwise the unfinished
        /// fraction of the current point is turned into remaining milliseconds. For example, a
        /// dAPCur of 12.25 with a 60000 ms span leaves (1 - 0.25) * 60000 = 45000 ms.
        /// </summary>
        public long iAPNextRegenMilli
        {
            get
            {
                double iApCurrent = dAPCur;
                if ((long)iApCurrent >= iAPMax)
                    return -1000;

                return Math.Max((long)((1 - (iApCurrent - (long)iApCurrent)) * GameSetting.Inst.APRegenMilli), 0);
            }
        }
        /// <summary>
        /// Same as iAPNextRegenMilli, applied to MP, with the same -1000 sentinel when MP is full.
        /// </summary>
        public long iMPNextRegenMilli
        {
            get
            {
                double iMpCurrent = dMPCur;
                if ((long)iMpCurrent >= iMPMax)
                    return -1000;

                return Math.Max((long)((1 - (iMpCurrent - (long)iMpCurrent)) * GameSetting.Inst.MPRegenMilli), 0);
            }
        }


        /// <summary>
        /// Multiplies the fractional points still missing by the span. With 12.5 of 20 points and
        /// 60000 ms per point, this gives 7.5 * 60000 = 450000 ms. The result is 0 at or above the
        /// maximum.
        /// </summary>
        public long iAPFullRegenMilli
        {
            get
            {
                double apRegRemain = Math.Max(iAPMax - dAPCur, 0);
                return (long)(apRegRemain * GameSetting.Inst.APRegenMilli);
            }
        }
        public long iMPFullRegenMilli
        {
            get
            {
                double mpRegRemain = Math.Max(iMPMax - dMPCur, 0);
                return (long)(mpRegRemain * GameSetting.Inst.MPRegenMilli);
            }
        }

        /// <summary>
        /// At the level cap iEXPMax is 0 while iEXPCur is not negative, so this becomes zero or
        /// negative.
        /// </summary>
        public long iExpRemain { get { return iEXPMax - iEXPCur; } }
        /// <summary>
        /// dtPlayerEXP holds cumulative EXP thresholds, so the span of a level is the next
        /// threshold minus the current one. For example, 1000 at level 5 and 1500 at level 6 give
        /// 500. The result is 0 when either level is missing, including at the cap.
        /// </summary>
        public long iEXPMax
        {
            get
            {
                if (Datatable.Inst.dtPlayerEXP.ContainsKey(iLV)
                    && Datatable.Inst.dtPlayerEXP.ContainsKey(iLV + 1)
                )
                    return (Datatable.Inst.dtPlayerEXP[iLV + 1].EXP - Datatable.Inst.dtPlayerEXP[iLV].EXP);
                else
                    return 0;
            }
        }
        /// <summary>
        /// Subtracts the current level's cumulative threshold from the total, so a total of 1200 at
        /// a level-5 threshold of 1000 gives 200 into the level.
        /// </summary>
        public long iEXPCur
        {
            get
            {
                if (Datatable.Inst.dtPlayerEXP.ContainsKey(iLV))
                    return iEXP - Datatable.Inst.dtPlayerEXP[iLV].EXP;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Any non-zero spot id counts as an exploration in progress or awaiting completion.
        /// </summary>
        public bool isExploring { get { return (idExploreSpot != 0); } }
        /// <summary>
        /// Together with isExploreComplete, this splits isExploring into two cases. An end time
        /// exactly equal to serverTime already counts as complete.
        /// </summary>
        public bool isExploringAndNotComplete { get { return isExploring && (long)iExploreEnd - LSHandler.Inst.serverTime > 0; } }
        public bool isExploreComplete { get { return isExploring && !((long)iExploreEnd - LSHandler.Inst.serverTime > 0); } }

        /// <summary>
        /// Hides the base member with new rather than overriding it. Reads through User are clamped
        /// to ExploreServantSlotMax, while writes store the raw value. Code that holds a _User
        /// reference reads the unclamped base value.
        /// </summary>
        public new int iExploreSlot
        {
            get { return Mathf.Min(base.iExploreSlot, __Datatable.GameSettingEx.Inst.ExploreServantSlotMax); }
            set { base.iExploreSlot = value; }
        }

        /// <summary>
        /// Needs both the leader in the owned servant list and its id in dtServant. The result is
        /// the servant's type id offset by iLeaderType, and 0 means no valid leader.
        /// </summary>
        public int idLeaderServant
        {
            get
            {
                if (LSHandler.Inst.servants.ContainsKey(uidLeader) &&
                    Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[uidLeader].idServant)
                    )
                {
                    return DatatableManager.GetServantTypeID(LSHandler.Inst.servants[uidLeader].idServant) + iLeaderType;
                }
                return 0;
            }
        }
        /// <summary>
        /// Returns 0 when uidLeader isn't among the owned servants.
        /// </summary>
        public int iLeaderLV
        {
            get
            {
                if (LSHandler.Inst.servants.ContainsKey(uidLeader))
                {
                    return LSHandler.Inst.servants[uidLeader].iLV;
                }
                return 0;
            }
        }

        /// <summary>
        /// One extra friend slot is earned every LVTermAddFriend levels above FriendMin, capped at
        /// FriendMax. Purchased iFriendSlot is added after the cap, so it can push the total past
        /// FriendMax. For example, with FriendMin 20, a term of 10, FriendMax 50 and level 45, the
        /// result is min(50, 20 + 4) = 24 plus slots.
        /// </summary>
        public int FriendMaxCount
        {
            get { return Math.Min(GameSetting.Inst.FriendMax, iLV / GameSetting.Inst.LVTermAddFriend + GameSetting.Inst.FriendMin) + iFriendSlot; }
        }
        public int ServantMaxCount { get { return GameSetting.Inst.ServantMax + iServantSlot; } }
        public int AlterClassMaxCount { get { return PvPSetting.Inst.PvPServantClass_Max + iAlterSidianClassSlot; } }
        public int FeedMaxCount { get { return GameSetting.Inst.FeedMax; } }
        /// <summary>
        /// Uses &gt;=, so reaching the cap already counts as exceeded and blocks further additions.
        /// </summary>
        public bool isExceedServant { get { return (LSHandler.Inst.servants.Count >= ServantMaxCount); } }
        public bool isExceedFeed { get { return (LSHandler.Inst.UseableFeedCount() >= FeedMaxCount); } }

        public bool isAltarEnergyFull1 { get { return iAltarEnergy >= GameSetting.Inst.AltarFull1; } }
        public bool isAltarEnergyFull2 { get { return iAltarEnergy >= GameSetting.Inst.AltarFull2; } }
        public bool isAltarEnergyFull3 { get { return iAltarEnergy >= GameSetting.Inst.AltarFull3; } }

        public bool isAltarOpen { get { return iLV >= GameSetting.Inst.AltarOpenLV; } }

        /// <summary>
        /// Checks the highest threshold first so that the largest reached threshold is subtracted.
        /// With thresholds of 100, 200 and 300 and energy 250, Full2 matches and 50 remains. Below
        /// Full1, the energy is returned untouched.
        /// </summary>
        public int iAltarEnergyAfterSummon
        {
            get
            {
                if (isAltarEnergyFull3)
                    return iAltarEnergy - GameSetting.Inst.AltarFull3;
                else if (isAltarEnergyFull2)
                    return iAltarEnergy - GameSetting.Inst.AltarFull2;
                else if (isAltarEnergyFull1)
                    return iAltarEnergy - GameSetting.Inst.AltarFull1;
                else
                    return iAltarEnergy;
            }
        }

        public bool isGuildManagement
        {
            // Only guild classes 1 and 2 count as management.
            get { return (iGuildClass == 1 || iGuildClass == 2); }
        }

        public bool isGuildReward
        {
            get
            {
                // Members qualify only on ClubRwdDay, and only if the guildPointReward flag is
                // missing or holds a day other than today's serverOffsetTimeDay. The flag records
                // the day the reward was last taken.
                if (uidGuild != 0)
                {
                    // 교단 가입시 확인
                    return LSHandler.Inst.serverDayOfWeek == ClubSetting.Inst.ClubRwdDay && (LSHandler.Inst.flags.ContainsKey("guildPointReward") == false || LSHandler.Inst.flags["guildPointReward"].iValue != LSHandler.Inst.serverOffsetTimeDay);
                }
                else
                {
                    // 교단 미가입시 확인
                    if (LSHandler.Inst.user.isEnableGetGuildRewardBoxCount > 0)
                    {
                        // For non-members, the first student-council reward skips the weekday
                        // check entirely. When TutorialManager.Inst is absent, Unity's bool
                        // conversion is false and the weekday rule applies instead.
                        if (TutorialManager.Inst && TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward() == false)
                        {
                            return true;
                        }
                        else
                        {
                            return LSHandler.Inst.serverDayOfWeek == ClubSetting.Inst.ClubRwdDay && (LSHandler.Inst.flags.ContainsKey("guildPointReward") == false || LSHandler.Inst.flags["guildPointReward"].iValue != LSHandler.Inst.serverOffsetTimeDay);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// Members and non-members draw their reward settings from different ClubSetting values. A
        /// non-member who hasn't received the first council reward uses StudentCouncilFirstRwdPoint
        /// as the minimum.
        /// </summary>
        public int isEnableGetGuildRewardBoxCount
        {
            get
            {
                int rwdPointMin = 0;
                int maxCount = 0;
                int rwdPointUnit = 0;

                if (IsHaveGuild)
                {
                    rwdPointMin = ClubSetting.Inst.BonusCircleRwdPointMin;
                    rwdPointUnit = ClubSetting.Inst.BonusCircleRwdPointUnit;
                    maxCount = ClubSetting.Inst.BonusCircleMaxCount;
                }
                else
                {
                    bool IsFirstReward = false;
                    if (TutorialManager.Inst && TutorialManager.Inst.IsAlreadyRecivedStudentCouncilFirstReward() == false) IsFirstReward = true;

                    if (IsFirstReward)
                        rwdPointMin = ClubSetting.Inst.StudentCouncilFirstRwdPoint;
                    else
                        rwdPointMin = ClubSetting.Inst.StudentCouncilRwdPointMin;
                    rwdPointUnit = ClubSetting.Inst.StudentCouncilRwdPointUnit;
                    maxCount = ClubSetting.Inst.StudentCouncilMaxCount;
                }

                // Past the minimum, each full unit adds a box. With a minimum of 100, a unit of 50
                // and a sum of 260, the remainder 160 gives 1 + 3 = 4. At or below the minimum,
                // the sum is divided by the minimum, so exactly 100 gives 1 and 60 gives 0.
                int remainGuildPoint = iGuildPointSum - rwdPointMin;

                int pointCount = 0;
                if (remainGuildPoint > 0)
                {
                    pointCount = 1 + (remainGuildPoint / rwdPointUnit);
                }
                else
                {
                    // A minimum of zero makes integer division throw DivideByZeroException. The
                    // catch shows an alert and leaves the count at 0. isGuildReward reads this
                    // property, so the alert can appear on each check.
                    try
                    {
                        pointCount = iGuildPointSum / rwdPointMin;
                    }
                    catch (System.DivideByZeroException)
                    {
                        SSAlertView.ShowConfirmAlertView("DT:  rwdPointMin No Value");
                    }
                }

                return pointCount;
            }
        }

        public bool isGuildRaid
        {
            get
            {
                // Each entry is a Feed, so iState and isExpired dispatch to their FeedBattle
                // overrides where present.
                var lists = LSUIHandler.Inst.feedData.GetBossFeedList();
                FeedBattle feedBattle = null;
                foreach (var feed in lists)
                {
                    feedBattle = feed as FeedBattle;

                    // 레이드
                    if (feed.sData.IndexOf("raid") >= 0)
                    {
                        if (feed.iState != (int)ServerFeedState.End && feed.isExpired == false)
                        {
                            return true;
                        }
                        else
                        {
                            if (LSHandler.Inst.GetSData("iCount", feed) != "0") return true;
                        }
                    }

                    // 몬스터 출현
                    if (feed.sData.IndexOf("members") >= 0)
                    {
                        // A monster-appearance feed counts only after the broadcast delay has
                        // passed. For example, with RaidBattleExpireSec 3600 and a delay of 600,
                        // it becomes true once 3000 or fewer seconds remain.
                        if (feed.iState != (int)ServerFeedState.End && feed.isExpired == false)
                        {
                            long expire = feed.iExpire;
                            // Mathf.Max clamps an already passed expiry to 0. The division by 1000
                            // that follows truncates milliseconds to whole seconds.
                            long remainTime = (long)Mathf.Max(0, expire - LSHandler.Inst.serverTime);
                            remainTime /= 1000;
                            if (remainTime <= GameSetting.Inst.RaidBattleExpireSec - GameSetting.Inst.RaidBattleBroadcastDelaySec)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // A finished or expired appearance feed with iCount "0" is skipped.
                            // Otherwise it goes through the same remaining-time test as an active
                            // one.
                            if (LSHandler.Inst.GetSData("iCount", feed) == "0") continue;
                            long expire = feed.iExpire;
                            long remainTime = (long)Mathf.Max(0, expire - LSHandler.Inst.serverTime);
                            remainTime /= 1000;
                            if (remainTime <= GameSetting.Inst.RaidBattleExpireSec - GameSetting.Inst.RaidBattleBroadcastDelaySec)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }


        public bool isBuyableExploreSlot
        {
            get
            {
                // Compares against the clamped iExploreSlot, so the result is false once the slot
                // count reaches ExploreServantSlotMax.
                return (__Datatable.GameSettingEx.Inst.ExploreServantSlotMax - iExploreSlot) > 0;
            }
        }

        ///<summary>
        ///무료갱신까지 남은밀리초
        ///</summary>
        public long iRemainFreeCrystalFondForestRefreshMilli
        {
            get
            {
                // The refresh interval minus the time since the last refresh becomes negative once
                // overdue. An interval of 3600000 with 4000000 ms elapsed gives -400000.
                return DatatableManager.GetFondForestRefreshMilli(FondForestType.Crystal)
                    - (LSHandler.Inst.serverTime - iFondTime_Crystal);
            }
        }

        ///<summary>
        ///무료갱신까지 남은밀리초
        ///</summary>
        public long iRemainFreeGoldFondForestRefreshMilli
        {
            get
            {
                return DatatableManager.GetFondForestRefreshMilli(FondForestType.Gold)
                    - (LSHandler.Inst.serverTime - iFondTime_Gold);
            }
        }

        ///<summary>
        ///무료갱신까지 남은초
        ///</summary>
        public long iRemainFreeCrystalFondForestRefreshSec
        {
            get
            {
                // Integer division truncates toward zero, so -400 ms reports as 0 seconds. The
                // isFree checks therefore use the millisecond value.
                return iRemainFreeCrystalFondForestRefreshMilli / 1000;
            }
        }

        ///<summary>
        ///무료갱신까지 남은초
        ///</summary>
        public long iRemainFreeGoldFondForestRefreshSec
        {
            get
            {
                return iRemainFreeGoldFondForestRefreshMilli / 1000;
            }
        }


        ///<summary>
        ///무료갱신가능여부
        ///</summary>
        public bool isFreeCrystalFondForestRefresh { get { return 0 >= iRemainFreeCrystalFondForestRefreshMilli; } }

        ///<summary>
        ///무료갱신가능여부
        ///</summary>
        public bool isFreeGoldFondForestRefresh { get { return 0 >= iRemainFreeGoldFondForestRefreshMilli; } }



        public int iCreatedDays
        {
            get
            {
                // Counts whole server days since creation, starting at 1. An account created 30
                // hours ago is on day 2.
                long createdMillis = (LSHandler.Inst.serverTime - iCreated);
                createdMillis /= Defines.OneDayMillis;
                return (int)createdMillis + 1;
            }
        }

        public long iRetentionDay
        {
            get
            {
                // Converts creation into client time so it can be compared with the local
                // AL.Util.Millis clock.
                long created = LSHandler.Inst.ToClientTime(iCreated);
                long now = AL.Util.Millis;
                long createddays, nowdays;
                // Each instant becomes a whole-day index (milliseconds divided by one day,
                // truncated), so the result counts day boundaries crossed rather than elapsed
                // 24-hour spans. Created just before a boundary and read two hours later gives 1.
                createddays = (long)(new DateTime().AddMilliseconds(created) - new DateTime()).TotalDays;
                nowdays = (long)(new DateTime().AddMilliseconds(now) - new DateTime()).TotalDays;
                return nowdays - createddays;
            }
        }

        public string sLocaleNotNull
        {
            get
            {
                // Falls back from the stored locale to the UI's detected country code, then to an
                // empty string.
                if (!string.IsNullOrEmpty(sLocale)) return sLocale;
                if (!string.IsNullOrEmpty(LSUIHandler.Inst.country.countryCode)) return LSUIHandler.Inst.country.countryCode;
                return string.Empty;
            }
        }

        public bool isAlreadyInBattle
        {
            get
            {
                // True while fewer than BattleIntervalMilli have passed since iLastBattle.
                return LSHandler.Inst.serverTime - iLastBattle < GameSetting.Inst.BattleIntervalMilli;
            }
        }

        ///<summary>
        /// 시작한 제일 마지막 이벤트 또는 미싱의 보드 idx
        ///</summary>
        public int iLastEventMission
        {
            get
            {
                // Sorts the shared missionSchedules list in place by uidEventMission, so every
                // other reader of the list sees the new order afterwards. List.Sort is not stable
                // for equal ids.
                LSHandler.Inst.missionSchedules.Sort((ms1, ms2) =>
                                         {
                                             return ms1.uidEventMission.CompareTo(ms2.uidEventMission);
                                         });
                
                int idMissonBoard = 0;
                // Inactive schedules are skipped. The board of each active one is recorded, and
                // the loop stops at the first active one that isAble. If none is able, the last
                // active board is returned. If none is active, the result is 0.
                foreach (var mission in LSHandler.Inst.missionSchedules)
                {
                    if (!mission.isActive) continue;
                    idMissonBoard = mission.idMissionBoard;
                    if (mission.isAble) break;
                }
                return idMissonBoard;
            }
        }
    }

    /// <summary>
    /// Links an exploration to the servant sent on it. Servant.isExploring scans these records by
    /// uidServant.
    /// </summary>
    public class Explore : NetElement
    {
        public long uidExplore;
        public long uidServant;
    }

    public class ExploreReward : NetElement
    {
        public int idSpot;
        public long uidExploreReward;
    }

    public class _Lesson : NetElement
    {
        public long uidLesson;
        public long uidUser;
        public int idLesson;
        public int iKey;
        public int iGrade;
        public int iLV;
        public int iRepeat;
    }

    public class Lesson : _Lesson
    {
        public Lesson()
        {
        }

        /// <summary>
        /// A new lesson starts at grade 1 and level 1. It takes its key immediately so that isValid
        /// holds for the current day or event.
        /// </summary>
        public Lesson(int _idLesson)
        {
            idLesson = _idLesson;
            iGrade = 1;
            iLV = 1;
            SetKey();
        }

        /// <summary>
        /// Category 4 keys on the server-offset day index, so a serverOffsetTime of 3.5 days gives
        /// key 3. Category 5 copies the available event lesson's key, and leaves the key unchanged
        /// when no event is available. Other categories keep their existing key.
        /// </summary>
        public void SetKey()
        {
            if (category == 4)
            {
                iKey = (int)(LSHandler.Inst.serverOffsetTime / Defines.OneDayMillis);
            }
            else if (category == 5)
            {
                LSHandler.EventLesson eventLesson = LSHandler.Inst.GetAvailableEventLesson(idLesson);
                if (eventLesson != null) iKey = eventLesson.iKey;
            }
        }

        public int category
        {
            get
            {
                return DatatableManager.GetLessonCategoryByIDLesson(idLesson);
            }
        }

        /// <summary>
        /// A category-4 lesson becomes invalid once the day index changes. A category-5 lesson
        /// stays valid only while an event with the same key is available. All other categories are
        /// always valid.
        /// </summary>
        public bool isValid
        {
            get
            {
                switch (category)
                {
                    case 4: return isValidDayOfWeekKey;
                    case 5: return isValidEventLesson;
                    default: return true;
                }
            }
        }

        private bool isValidDayOfWeekKey
        {
            get
            {
                int iKeyNew = (int)(LSHandler.Inst.serverOffsetTime / Defines.OneDayMillis);
                return (iKey == iKeyNew);
            }
        }

        private bool isValidEventLesson
        {
            get
            {
                LSHandler.EventLesson eventLesson = LSHandler.Inst.GetAvailableEventLesson(idLesson);
                return (eventLesson != null && eventLesson.iKey == iKey);
            }
        }

    }

    public class EventLesson : NetElement
    {
        public long uidEventLesson;
        public int idEventLesson;
        public int iKey;
        public long start;
        public long finish;
    }

    public class _Servant : NetElement
    {
        public long uidServant;
        public long uidUser;
        public int idServant;
        public int iFusion;
        public int iLV;
        public int iEXP;
        public int iSkillLV;
    }

    public class Servant : _Servant
    {
        /// <summary>
        /// Every server update re-runs the servant book and max-level book checks against this
        /// servant.
        /// </summary>
        public override void OnUpdated()
        {
            LSHandler.Inst.checkServantBook(this);
            LSHandler.Inst.checkServantMaxLvBook(this);
        }

        public int servantTypeID { get { return DatatableManager.GetServantTypeID(idServant); } }
        public int type { get { return DatatableManager.GetServantType(idServant); } }
        public string name { get { return DatatableManager.GetServantNameByID(idServant); } }

        public int rarity { get { return DatatableManager.GetServantRarityByID(idServant); } }
        public int attribute { get { return DatatableManager.GetServantAttributeByID(idServant); } }

        ///<summary>
        ///최대레벨
        ///</summary>
        public int maxLevel { get { return DatatableManager.GetServantMaxLevel(uidServant); } }

        ///<summary>
        ///도달할수있는 풀 최대레벨
        ///</summary>
        public int fullMaxLevel { get { return DatatableManager.GetServantFullMaxLevelByUID(uidServant); } }

        public int maxFusion { get { return DatatableManager.GetServantMaxFusion(uidServant); } }

        ///<summary>
        ///현재레벨에서 현재경험치
        ///</summary>
        public int currentLevelExp { get { return Mathf.Max(0, iEXP - DatatableManager.GetServantExpByLevel(iLV)); } }

        ///<summary>
        ///현재레벨에서 최대경험치
        ///</summary>
        public int currentLevelMaxExp
        {
            // Returns -1 at or beyond maxLevel, where no further EXP requirement exists.
            get
            {
                if (iLV >= maxLevel) return -1;
                return DatatableManager.GetServantRequiredExpByLevel(iLV);
            }
        }

        ///<summary>
        /// HP증가값 , 주사위 특정객체 HP 증가
        ///</summary>
        public int atkMultipleValue { get { return LSHandler.Inst.GetServantATKMultiple(servantTypeID); } }
        public int hpMultipleValue { get { return LSHandler.Inst.GetServantHPMultiple(servantTypeID); } }

        public int hp { get { return DatatableManager.GetServantHP(idServant, iLV); } }
        public int atk { get { return DatatableManager.GetServantATK(idServant, iLV); } }

        /// <summary>
        /// The multiplier comes from LSHandler by servant type id, so every servant of one type
        /// shares it.
        /// </summary>
        public int multipleHP { get { return hpMultipleValue * hp; } }
        public int multipleATK { get { return atkMultipleValue * atk; } }

        public int mp { get { return DatatableManager.GetServantMP(idServant); } }

        public bool isLeader { get { return (LSHandler.Inst.user.uidLeader == uidServant); } }

        public string battleImageName { get { return DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Battle); } }

        public string cardImageName { get { return DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Card); } }

        public string thumbnailImageName { get { return DatatableManager.GetServantImageNameByID(idServant, ServantImageType.Thumb); } }

        public bool isExistSkill { get { return DatatableManager.GetIsExistServantSkill(idServant); } }

        public string skillName { get { return DatatableManager.GetServantSkillDataByID(idServant, ServantSkillDataType.SkillName); } }
        /// <summary>
        /// Fills the description template's {0} with the skill effect at the current iSkillLV,
        /// truncated to an int.
        /// </summary>
        public string skillDescription { get { return String.Format(DatatableManager.GetServantSkillDataByID(idServant, ServantSkillDataType.SkillDescription), (int)DatatableManager.GetServantSkillEffect(idServant, iSkillLV)); } }

        public string skillCastScript { get { return DatatableManager.GetServantSkillDataByID(idServant, ServantSkillDataType.SkillCastScript); } }
        public int skillEffectDisplayType { get { return DatatableManager.GetServantSkillEffectDisplayTypeByID(idServant); } }

        public bool isExploring
        {
            get
            {
                // Linear scan of all active explorations, looking for one that holds this servant.
                foreach (Explore explore in LSHandler.Inst.explores.Values)
                {
                    if (explore.uidServant == uidServant)
                        return true;
                }
                return false;
            }
        }

        public bool isLock
        {
            // Lock state comes from LSHandler.Inst.clientData rather than from this record.
            get { return LSHandler.Inst.clientData.IsContainsLockingServant(uidServant); }
        }

        public int baseServantExp { get { return DatatableManager.GetServantBaseServantExp(idServant); } }

        ///<summary>
        /// 1:foreground, 2:background, 0:none
        ///</summary>
        public int squadNumber { get { return LSHandler.Inst.clientData.GetSquadNumber(uidServant); } }


        ///<summary>
        /// 1~3:, 0:none
        ///</summary>
        public int allianceNumber { get { return LSHandler.Inst.clientData.GetAllianceNumber(uidServant); } }
    }

    public class _Item : NetElement
    {
        public long uidItem;
        public long uidUser;
        public int idItem;
        public int iCount;
    }

    public class Item : _Item
    {
        public int itemType { get { return DatatableManager.GetItemType(idItem); } }
    }

    public class Recipe : NetElement
    {
        public long uidRecipe;
        public long uidUser;
        public int idRecipe;
    }

    public class Friend : NetElement
    {
        public class Leader
        {
            public int idServant;
            public int iLV;
        }

        public long uidFriend;
        public int iTrust;
        public string sName;
        public long iLastLogin;
        public string sGreeting;
        public int iLV;
        public long uidGuild;
        public int iGuildClass;
        public int idTrophyItem;

        /// <summary>
        /// Initialised to an empty Leader, so the leader is non-null unless something assigns null
        /// to it.
        /// </summary>
        public Leader leader = new Leader();
    }

    public class DailyBuffServant : NetElement
    {
        int servntId;
    }

    public class Raid : NetElement
    {
        public long uidRaid;            // 레이드 시퀀스
        public string idEnemy;          // 몬스터 id
        public int iLv;                 // 기준 레벨
        public int iStatus;             // 0오픈 1예약 2배틀 3클리어
        public int iCnt;                // 참가자수
        public int uidRaidGuild;        // 클럽에 존재하는 UID
    }

    public class _Feed : NetElement
    {
        /// <summary>
        /// 어떤 피드를 지울 것인지 알려줌.
        /// </summary>
        public long uidFeed;

        /// <summary>
        /// 일련번호. 어떤 구조체를 사용할지 알려줌 Schema.IDX_Feed 테이블의 iValue와 연결됨
        /// </summary>
        public int idFeed;
        /// <summary>
        /// The JSON string that Feed.OnUpdated hands to AL.Util.GetFields for this instance.
        /// </summary>
        public long uidUser;
        public string sData;

        /// <summary>
        /// 피드의 상태
        /// </summary>
        public int iState;

        /// <summary>
        /// 시작시간
        /// </summary>
        public long iStart;
        public long iExpire;
        public int uidBattle;
        public int iLv;
        public int iTutorial;

        /// <summary>
        /// 보물지도 피드에서는 이어지는 튜토리얼 스팟을 담고 있다.
        /// </summary>
        public int idSpotNext;
    }

    /// <summary>
    /// Virtual wrappers over the base fields let subclasses override expiry and state. Every reader
    /// that works through Feed gets the derived value.
    /// </summary>
    public class Feed : _Feed
    {
        public Feed()
        {
        }

        /// <summary>
        /// Re-declared with new virtual, so code typed as _Feed still reads the raw field rather
        /// than this property.
        /// </summary>
        public new virtual long uidFeed
        {
            get { return base.uidFeed; }
            set { base.uidFeed = value; }
        }

        public new virtual int idFeed
        {
            get { return base.idFeed; }
            set { base.idFeed = value; }
        }

        /// <summary>
        /// Read-only here. FeedBattle overrides it to report finished battles as state 4.
        /// </summary>
        public new virtual int iState { get { return base.iState; } }
        public new virtual long iExpire { get { return base.iExpire; } }

        public virtual bool isStarted
        {
            // A feed counts as started at its start time, since the test uses <=.
            get { return iStart <= LSHandler.Inst.serverTime; }
        }

        public virtual bool isExpired
        {
            // Goes through the virtual iExpire, so FeedBattle's expiry rules apply.
            get { return IsExpired(LSHandler.Inst.serverTime); }
        }

        public virtual string LocationName
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual int feedOwnerServantID
        {
            get
            {
                return 0;
            }
        }

        public virtual string feedOwnerServantName
        {
            get
            {
                return DatatableManager.GetServantNameByID(feedOwnerServantID);
            }
        }

        /// <summary>
        /// Picks the concrete type from idFeed, and unlisted ids fall back to a plain Feed. Type 7
        /// is built by FeedCustom from sData. int.Parse throws FormatException when idFeed isn't an
        /// integer string.
        /// </summary>
        public static Feed Create(IDictionary d)
        {
            switch (int.Parse(d["idFeed"].ToString()))
            {
                case (int)ServerFeedType.Item: return new FeedItem();
                case (int)ServerFeedType.Battle: return new FeedBattle();
                case (int)ServerFeedType.Explore: return new FeedExplore();
                case (int)ServerFeedType.Notice: return new FeedNotice();
                case (int)ServerFeedType.Custom: return FeedCustom.CreateCustomFeed(d["sData"].ToString());
                case (int)ServerFeedType.Goods: return new FeedGoods();
                default: return new Feed();
            }
        }

        public override void OnUpdated()
        {
            // Hands the decoded sData JSON to AL.Util.GetFields together with this instance, on
            // every server update.
            AL.Util.GetFields(this, AL.Util.JsonDecode(sData));
        }

        public bool IsExpired(long serverTime)
        {
            // An expiry of 0 means the feed never expires. Otherwise it expires once serverTime
            // reaches iExpire, with equality counting as expired.
            if (iExpire == 0)
                return false;

            return (0 >= iExpire - serverTime)
                ? true
                : false;
        }
    }

    public class _FeedItem : Feed
    {
        public int idLessonSub;
        /// <summary>
        /// 기린의 말
        /// </summary>
        public int idServant;
        public int idSpot;
        public int idItem;
        public int iCount;
    }

    public class _FeedBattle : Feed
    {
        // 테이머
        public int idLessonSub;
        // 기린의 말
        public int idServant;
        /// <summary>
        /// iTutorial, idSpotNext and iLV hide the _Feed fields of the same names, so code reading
        /// through a _Feed reference gets the base copies.
        /// </summary>
        public int iTutorial;
        public int idSpot;
        public int idSpotNext;
        // 전투 몬스터 아이디
        public string idEnemy;
        // 보스기준 레벨
        public int iLV;
        public long uidFriend;
        public int iAttackHP;
    }

    public class FeedItem : _FeedItem
    {
        public FeedItem()
        {
        }

        public override string LocationName
        {
            get
            {
                return DatatableManager.GetSpotName(idSpot);
            }
        }

        public override int feedOwnerServantID
        {
            get
            {
                return idServant;
            }
        }
    }

    public class FeedBattle : _FeedBattle
    {
        public FeedBattle()
        {
        }

        /// <summary>
        /// Returning 0 makes IsExpired false, keeping the feed alive. The checks run in order. A
        /// tutorial chain (idSpotNext set) never expires. A shared boss (iLV set) never expires
        /// while a reward is pending, otherwise it uses its battle's expiry, or 0 when no battle is
        /// known. Only ordinary battles keep the stored expiry.
        /// </summary>
        public override long iExpire
        {
            get
            {
                // 튜토리얼 스팟 N은 허상 Expire를 연장한다
                if (0 != idSpotNext)
                {
                    return 0;
                }

                // 피드보스
                if (0 != iLV)
                {
                    // 배웠던 튜토리얼 보상을 받기 전까지는 지우지 않는다.
                    if (isNeedReward)
                    {
                        return 0;
                    }
                    else if (LSHandler.Inst.battles.ContainsKey(uidBattle))
                    {
                        return LSHandler.Inst.battles[uidBattle].iExpire;
                    }
                    return 0;
                }

                return base.iExpire;
            }
        }

        public override int iState
        {
            get
            {
                // State 4 is terminal. A state-2 feed whose battle reports isEnd is shown as 4
                // even before the server updates it.
                if (base.iState == (int)ServerFeedState.End) return base.iState;
                if (base.iState == (int)ServerFeedState.After && LSHandler.Inst.battles.ContainsKey(uidBattle) && LSHandler.Inst.battles[uidBattle].isEnd) return (int)ServerFeedState.End;
                return base.iState;
            }
        }

        public override string LocationName
        {
            get
            {
                // The spot takes priority over the lesson for the location name, and the result is
                // empty when neither is set.
                if (idSpot != 0)
                {
                    return DatatableManager.GetSpotName(idSpot);
                }
                else if (idLessonSub != 0)
                {
                    return DatatableManager.GetLessonName(idLessonSub);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override int feedOwnerServantID
        {
            get
            {
                // A friend's feed shows the friend's leader servant first. Otherwise the spot's
                // servant or the lesson's NPC is used, and 0 when neither is set.
                if (uidFriend != 0 && LSHandler.Inst.friends.ContainsKey(uidFriend) && LSHandler.Inst.friends[uidFriend].leader != null)
                    return LSHandler.Inst.friends[uidFriend].leader.idServant;

                if (idSpot != 0)
                {
                    return idServant;
                }
                else if (idLessonSub != 0)
                {
                    return DatatableManager.GetLessonNpcID(idLessonSub);
                }
                else
                {
                    return 0;
                }
            }
        }

        public override string feedOwnerServantName
        {
            get
            {
                // A known friend's name replaces the table lookup that the base class does on
                // feedOwnerServantID.
                if (uidFriend != 0 && LSHandler.Inst.friends.ContainsKey(uidFriend))
                    return LSHandler.Inst.friends[uidFriend].sName;

                return base.feedOwnerServantName;
            }
        }

        public int feedOwnerTrophyItemID
        {
            get
            {
                if (uidFriend != 0 && LSHandler.Inst.friends.ContainsKey(uidFriend))
                    return LSHandler.Inst.friends[uidFriend].idTrophyItem;

                return 0;
            }
        }

        public int idBossEnemy
        {
            get
            {
                // Only BOSS-type enemies with a numeric idEnemy yield an id. This id keys
                // LSHandler.Inst.bosses in levelDownCount.
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    int id;
                    if (System.Int32.TryParse(this.idEnemy, out id))
                    {
                        return id;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// A non-zero boss level marks a shared boss feed, the same test that iExpire and
        /// isNeedReward use.
        /// </summary>
        public bool isSharedBattle { get { return this.iLV != 0; } }

        public int enemyLevel
        {
            get
            {
                // The feed's own boss level overrides the table level.
                if (this.iLV != 0)
                {
                    return this.iLV;
                }
                return DatatableManager.GetEnemyLevel(this.idEnemy);
            }
        }

        public int enemyDownedLevel
        {
            get
            {
                // The downgraded level never goes below 1. With iLV 30 and BossDownedLv 5 it is
                // 25, and with iLV 3 it is 1.
                if (iLV != 0)
                {
                    return Mathf.Max(1, iLV - GameSetting.Inst.BossDownedLv);
                }
                return DatatableManager.GetEnemyLevel(idEnemy);
            }
        }

        public int enemyChangedLevel
        {
            get
            {
                // The upgraded level is one fixed setting that does not depend on this feed's
                // level.
                return GameSetting.Inst.BossChangedLv;
            }
        }

        public int enemyType
        {
            get
            {
                // Takes the overridden iState, so an ended battle is never state 1 here.
                if (iState == (int)ServerFeedState.Before)
                {
                    // 몬스터 출현시 일정 시간 제한이 있기 때문에 화면에서 몬스터 타입에 대한 변경이 필요해서 처리함.
                    return (int)EnemyType.Irregular;
                }
                return DatatableManager.GetEnemyType(this.idEnemy);
            }
        }

        public string enemyName { get { return DatatableManager.GetEnemyName(this.idEnemy); } }

        public int enemyAttribute
        {
            get
            {
                if (iState == (int)ServerFeedState.Before)
                {
                    // 몬스터 출현시 일정 시간 제한이 있기 때문에 화면에서 몬스터 타입에 대한 변경이 필요해서 처리함.
                    return (int)ServantAttributeType.None;
                }
                return DatatableManager.GetServantAttributeByID(idEnemyServant);
            }
        }

        /// <summary>
        /// Unlike enemyAttribute, the rarity is not masked in state 1.
        /// </summary>
        public int enemyRarity { get { return DatatableManager.GetServantRarityByID(idEnemyServant); } }

        public int idEnemyServant { get { return DatatableManager.GetEnemyServantID(idEnemy); } }

        public int enemyMaxHP
        {
            get
            {
                // BOSS enemies scale by the exceptional ratio and RAID enemies by the raid ratio,
                // both at enemyLevel. The int cast truncates, so 1000 * 1.2345 gives 1234.
                int hp = DatatableManager.GetEnemyHP(idEnemy);
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return (int)(hp * DatatableManager.GetExceptionalIncreaseRatioHP(exceptionalType, enemyLevel));
                }
                else if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.RaidBoss)
                {
                    return (int)(hp * DatatableManager.GetRaidBossIncreaseRatioHP(exceptionalType, enemyLevel));

                }
                else
                {
                    return hp;
                }
            }
        }

        public int enemyDownedMaxHP
        {
            get
            {
                // Only BOSS enemies are scaled here, at the downgraded level. RAID enemies get the
                // raw table HP, unlike in enemyMaxHP.
                int hp = DatatableManager.GetEnemyHP(idEnemy);
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return (int)(hp * DatatableManager.GetExceptionalIncreaseRatioHP(exceptionalType, this.enemyDownedLevel));
                }
                else
                {
                    return hp;
                }
            }
        }

        public int enemyChangedMaxHP
        {
            get
            {
                // Only BOSS enemies are scaled here, at the fixed changed level.
                int hp = DatatableManager.GetEnemyHP(idEnemy);
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return (int)(hp * DatatableManager.GetExceptionalIncreaseRatioHP(exceptionalType, this.enemyChangedLevel));
                }
                else
                {
                    return hp;
                }
            }
        }

        public int enemyCurrentHP
        {
            get
            {
                // A live battle's remaining HP wins, and an ended feed reports 0. Because
                // enemyType reports Irregular in state 1, the time-limited subtraction applies only
                // outside state 1.
                if (LSHandler.Inst.battles.ContainsKey(uidBattle)) return LSHandler.Inst.battles[uidBattle].iLeftHP;
                if (iState == (int)ServerFeedState.End) return 0;
                // 기간 제한이 있는 피드보스는 이미 공격한 값을 빼서 보여 줌.
                if (enemyType == (int)EnemyType.Exceptional)
                {
                    return enemyMaxHP - iAttackHP;
                }
                return enemyMaxHP;
            }
        }

        public int enemyATK
        {
            get
            {
                // Only BOSS enemies scale ATK. RAID enemies use the raw table value.
                int atk = DatatableManager.GetEnemyATK(idEnemy);
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return (int)(atk * DatatableManager.GetExceptionalIncreaseRatioATK(exceptionalType, this.enemyLevel));
                }
                else
                {
                    return atk;
                }
            }
        }

        public string battleBackgroundImageName
        {
            get
            {
                // Same priority as LocationName: spot first, then lesson, otherwise an empty
                // string.
                if (idSpot != 0)
                {
                    return DatatableManager.GetBattleImageNameBySpotID(idSpot);
                }
                else if (idLessonSub != 0)
                {
                    return DatatableManager.GetBattleImageNameByLessonID(idLessonSub);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public int costMP
        {
            get
            {
                // Follows the same branching as enemyMaxHP: BOSS and RAID costs come from their
                // own tables at enemyLevel, and other enemies use the plain enemy cost.
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return DatatableManager.GetExceptionalMPCost(exceptionalType, this.enemyLevel);
                }
                else if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.RaidBoss)
                {
                    return DatatableManager.GetRaidBossMPCost(exceptionalType, this.enemyLevel);
                }
                return DatatableManager.GetEnemyCost(this.idEnemy);
            }
        }

        ///<summary>
        ///격하 MP가격
        ///</summary>
        public int downedCostMp
        {
            get
            {
                // Only BOSS enemies get a level-dependent cost, taken at enemyDownedLevel.
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return DatatableManager.GetExceptionalMPCost(exceptionalType, this.enemyDownedLevel);
                }
                return DatatableManager.GetEnemyCost(this.idEnemy);
            }
        }

        ///<summary>
        ///격상 MP 가격
        ///</summary>
        public int changedCostMp
        {
            get
            {
                // Only BOSS enemies get a level-dependent cost, taken at enemyChangedLevel.
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss)
                {
                    return DatatableManager.GetExceptionalMPCost(exceptionalType, this.enemyChangedLevel);
                }
                return DatatableManager.GetEnemyCost(this.idEnemy);
            }
        }

        ///<summary>
        ///보스 상황별 격하 횟수
        ///</summary>
        public int levelDownCount
        {
            get
            {
                // Reads the level-down count from the matching entry in LSHandler.Inst.bosses. It
                // is 0 for non-boss enemies and for bosses that have no entry.
                if (DatatableManager.GetEnemyType(idEnemy) == (int)EnemyType.Boss && LSHandler.Inst.bosses.ContainsKey(idBossEnemy))
                {
                    return LSHandler.Inst.bosses[idBossEnemy].iCntLVDn;
                }
                return 0;
            }
        }

        public int exceptionalType
        {
            // This type selects the ratio and MP-cost rows for all boss and raid lookups above.
            get { return DatatableManager.GetExceptionalType(idEnemy); }
        }

        public bool isEnterFight
        {
            // Any recorded damage counts as having entered the fight.
            get { return 0 != this.iAttackHP; }
        }

        /// <summary>
        /// Marks a feed that ended before the player dealt any damage.
        /// </summary>
        public bool isEndBeforeEnterFight { get { return (this.isEnterFight == false && this.iState == (int)ServerFeedState.End); } }

        ///<summary>
        /// 격하보스이면서 참여는 했지만 보상을 안받은상태
        /// 격하보상때문에 UI셋팅을 따로 해준다
        ///</summary>
        public bool isNeedReward
        {
            get
            {
                // Holds when the player fought a shared boss whose (possibly overridden) state is
                // 4. While true, iExpire returns 0 so the feed stays until the reward is taken.
                return this.isEnterFight && iLV != 0 && iState == (int)ServerFeedState.End;
            }
        }
    }
}
