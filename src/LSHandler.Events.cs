/*
 * Applies server-pushed state to the handler's local collections and sends the version, signup and
 * login requests. Each evtX handler either merges one keyed record, merges or rebuilds a whole
 * dictionary, or clears a list and refills it from a server list. Some handlers also keep
 * cross-cutting state in step, such as the user's club membership and point totals, the OnService
 * flags of datatable rows, and the reward checker. seRequest sends over a retrying channel with a
 * 10-second watchdog and re-resolves the server URL through the router. Request uses the logged-in
 * session channel and turns error codes into UI texts.
 */
using UnityEngine;
using System;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using AL;
using UnityEngine.SceneManagement;
using System.Text;
using System.Linq;
using System.Reflection;


public partial class LSHandler
{
  public void evtUser(object k, IDictionary d)
  {
    // The club change is worked out before users.UpdateValue, because after that call
    // user.uidGuild already holds the new value and the old club could no longer be found.
    bool joinNewGuild = false;
    if(d.Contains("uidGuild"))
    {
      long oldGuild = user.uidGuild;
      long newGuild = long.Parse(d["uidGuild"].ToString());
      if(oldGuild != newGuild)
      {
        // An old club of 0 means there was no club, so there is nothing to remove. Leaving a real
        // club also resets the accumulated club points.
        if(oldGuild != 0)
        {
          RemoveGuildUser(oldGuild, user.uidUser);
          user.iGuildPointSum = 0;          
        }
        if(newGuild != 0)
        {
          joinNewGuild = true;
        }
      }
    }

    // The user record always lives at key 0. The user field is re-read from the dictionary so that
    // later steps see the merged values.
    users.UpdateValue(0, d);
    user = users[0];

    if (d.Contains("sClientData"))
    {
      string clientDataJson = d["sClientData"] as string;
      // A missing or empty payload is decoded as an empty JSON object, so clientData is rebuilt
      // with default field values instead of keeping old ones.
      if(clientDataJson == null || string.Empty == clientDataJson)
      {
        clientDataJson = "{}";
      }
      clientData = new ClientData();
      Util.GetFields(clientData, Util.JsonDecode(clientDataJson));
    }
    if (d.Contains("sServantBook"))
    {
      string servantBookBase64 = d["sServantBook"] as string;
      user.servantBook = Util.Base64Decode(servantBookBase64);
    }
    if (d.Contains("sServantMaxLv"))
    {
      string servantBookBase64MaxLv = d["sServantMaxLv"] as string;
      user.servantMaxLvBook = Util.Base64Decode(servantBookBase64MaxLv);
    }

    // Joining is handled only after user has been reassigned from users[0], so it runs against the
    // refreshed user state, including the new uidGuild.
    if(joinNewGuild)
    {
      AddGuildUser();
    }

  }
  public void evtAp(long ap, long lessontype, long grade, long level)
  {
  }
  public void evtMp(long mp, string enemyid) {}
  public void evtMp(long mp, long enemyid) {}
  public void evtExplore(object k, IDictionary d)
  {
    explores.UpdateValue(k, d);
  }
  public void evtExplores(IDictionary d)
  {
    explores.UpdateValues(d);
  }
  public void evtExploreReward(object k, IDictionary d)
  {
    exploreRewards.UpdateValue(k, d);
  }
  public void evtExploreRewards(IDictionary d)
  {
    exploreRewards.UpdateValues(d);
  }
  public void evtLesson(object k, IDictionary d)
  {
    lessons.UpdateValue(k, d);
  }
  public void evtLessons(IDictionary d)
  {
    lessons.UpdateValues(d);
  }
  public void evtEventLesson(IList l)
  {
    eventLessons.Clear();
    // The list is cleared first, so after this call it holds exactly the entries in l, in server
    // order.
    Util.ForEach(l, (object l2) => {
      var eventLesson = new LSHandler.EventLesson();
      Util.GetFields(eventLesson, l2);
      eventLessons.Add(eventLesson);
    });
  }
  public void evtServant(object k, IDictionary d)
  {
    servants.UpdateValue(k, d);
  }
  public void evtServants(IDictionary d)
  {
    servants.UpdateValues(d);
  }
  public void evtItem(object k, IDictionary d)
  {
    items.UpdateValue(k, d);
  }
  public void evtItems(IDictionary d)
  {
    items.UpdateValues(d);
  }
  public void evtRecipe(object k, IDictionary d)
  {
    recipes.UpdateValue(k, d);
  }
  public void evtRecipes(IDictionary d)
  {
    recipes.UpdateValues(d);
  }
  public void evtFriend(object k, IDictionary d)
  {
    friends.UpdateValue(k, d);
  }
  public void evtFriends(IDictionary d)
  {
    friends.UpdateValues(d);
  }
  public void evtFriendInfo(object k, IDictionary d)
  {
    friendInfos.UpdateValue(k, d);
  }
  public void evtFriendInfos(IDictionary d)
  {
    friendInfos.UpdateValues(d);
  }
  public void evtFeed(object k, IDictionary d)
  {
    feeds.UpdateValue(k, d);
  }
  public void evtFeeds(IDictionary d)
  {
    feeds.UpdateValues(d);
  }
  public void evtSmartPush(object uid, IDictionary dic)
  {
  }
  public void evtSmartPushs(IDictionary dic)
  {
    // Only the first entry is read, and the loop breaks at once. An empty dictionary leaves both
    // push settings unchanged.
    foreach(var d in dic.Keys){
      IDictionary d1 = (IDictionary)dic[d];
      m_iComebackPushPeriod = Convert.ToInt32(d1["iPeriod"]);
      m_iComebackPushTime = Convert.ToInt32(d1["iPushTime"]);
      break;
    }
  }
  public void evtPresentGiftNotify(object o)
  {   
    presentGiftNotifyType = (string)o;
    // Whenever the open call returns a non-null result, the same notification is handled again
    // after 1000 ms. This repeats until the result is null.
    Inst.doPresentGiftOpen((result)=>{
      if(result != null)
      {
        Global.Inst.PushTimeout(1000L, ()=>{evtPresentGiftNotify(o);});
      }
    });
  }
  public void evtRaidDailyBuff(object obj)
  {
    dailyBuff.Clear();
    string jobkey = "";
    // dailyBuff stays empty unless obj is a dictionary. Only the last key enumerated decides the
    // buffs, and its list must hold at least three values, which are parsed as ints in order.
    if (typeof(IDictionary).IsAssignableFrom(obj.GetType())) 
    {
      IDictionary d = (IDictionary)obj;
      var dailybuff_dic = new Dictionary<string, List<object>>();
      foreach (object key in d.Keys)
      {
        dailybuff_dic.Add(key.ToString(), (List<object>)d[key]);
        jobkey = key.ToString();
      }
      var buffdic = dailybuff_dic;
      dailyBuff.Add(int.Parse(buffdic[jobkey][0].ToString()));
      dailyBuff.Add(int.Parse(buffdic[jobkey][1].ToString()));
      dailyBuff.Add(int.Parse(buffdic[jobkey][2].ToString()));
    }
  }

  public void evtRaid(object k, IDictionary d)
  {
    raids.UpdateValue(k, d);
    string str = k.ToString();
    int uid = 0;
    // If the key does not parse as an int, uid stays 0 and the lookup uses key 0.
    Int32.TryParse(str, out uid);
    _raid =raids[uid];
    _raid = raids[uid];
  }
  public void evtRaids(IDictionary d)
  {
    raids.UpdateValues(d);
  }
  public void evtBoss(object k, IDictionary d)
  {
    // Boss records are keyed by the string form of k, whatever type the server sent.
    bosses.UpdateValue(k.ToString(), d);
  }
  public void evtBosss(IDictionary d)
  {
    bosses.UpdateValues(d);
  }
  public void evtBattle(object k, IDictionary d)
  {
    battles.UpdateValue(k, d);
  }
  public void evtBattles(IDictionary d)
  {
    battles.UpdateValues(d);
  }
  public void evtTurns(IList d)
  {
    // A new list replaces the old one, so any reference to the previous turns list keeps the old
    // contents.
    turns = new List<Turn>();
    Util.ForEach(d, (object d2) => {
      var turn = new Turn();
      Util.GetFields(turn, d2);
      turns.Add(turn);
    });
  }
  public void evtMileageRank(IDictionary d)
  {
    // The rank is stored at key 0 and cached in mileageRank for direct access.
    mileageRanks.UpdateValue(0, d);
    mileageRank = mileageRanks[0];
  }
  public void evtMileage(object k, IDictionary d)
  {
    mileages.UpdateValue(k, d);
  }
  public void evtMileages(IDictionary d)
  {
    // Rebuilding the dictionary before the update means mileages missing from d are dropped.
    // Plural handlers that skip this step update the existing dictionary in place.
    mileages = new NetDictionary<int, Mileage>();
    mileages.UpdateValues(d);
  }
  public void evtMileageSchedule(IList l)
  {
    mileageSchedules.Clear();
    Util.ForEach(l, (object l2) =>
    {
      var mileageSchedule = new MileageSchedule();
      Util.GetFields(mileageSchedule, l2);
      // Schedules are keyed by idMileage, so when ids repeat the later entry replaces the earlier
      // one.
      if (mileageSchedules.ContainsKey(mileageSchedule.idMileage))
      {
        mileageSchedules.Remove(mileageSchedule.idMileage);
      }
      mileageSchedules[mileageSchedule.idMileage] = mileageSchedule;
    });
  }

  public void evtVeronicaTeatime(object k, IDictionary d)
  {
    teatimes.UpdateValue(k, d);
  }
  public void evtVeronicaTeatimes(IDictionary d)
  {
    teatimes = new NetDictionary<long, LSHandler.Teatime>();
    teatimes.UpdateValues(d);
  }

  public void evtVeronicaTeatimeSchedule(IList l)
  {
    teatimeSchedules.Clear();
    Util.ForEach(l, (object l2) =>
    {
      var teatimeSchedule = new LSHandler.TeaTimeSchedule();
      Util.GetFields(teatimeSchedule, l2);
      // When uidVeronicaTeatimeSchedule repeats, the later entry in l wins.
      if (teatimeSchedules.ContainsKey(teatimeSchedule.uidVeronicaTeatimeSchedule))
      {
        teatimeSchedules.Remove(teatimeSchedule.uidVeronicaTeatimeSchedule);
      }
      teatimeSchedules[teatimeSchedule.uidVeronicaTeatimeSchedule] = teatimeSchedule;
    });

  }

  public void evtMateQuest(object k, IDictionary d){
    mateQuests.UpdateValue(k, d);
  }
  public void evtMateQuests(IDictionary d){
    // Rebuilt from empty, so quests not present in d are dropped.
    mateQuests = new NetDictionary<int, LSHandler.MateQuest>();
    mateQuests.UpdateValues(d);
  }

  public void evtMateReactionType(object k){
    mateReactionType = 0;
    mateReactionType = Convert.ToInt32(k);
  }
  public void evtMateReactionIdReward(object k){
    mateReactionType = 0;
    // Reward-id notifications force reaction type 3 and store the reward id alongside it.
    mateReactionType = 3;
    mateRewardTypeId = 0;
    mateRewardTypeId = Convert.ToInt32(k);
  }
  public void evtMateRewardIdReward(object k){
    mateReactionType = 0;
    mateReactionType = 3;
    mateRewardTypeId = 0;
    mateRewardTypeId = Convert.ToInt32(k);
  }

  public void evtMsg(object k, IDictionary d)
  {
    messages.UpdateValue(k, d);
  }
  public void evtMsgs(IDictionary d)
  {
    messages.UpdateValues(d);
  }
  public void evtEffect(object k, IDictionary d)
  {
    effects.UpdateValue(k, d);
  }
  public void evtEffects(IDictionary d)
  {
    effects.UpdateValues(d);
  }
  public void evtFlag(object k, IDictionary d)
  {
    flags.UpdateValue(k, d);
  }
  public void evtFlags(IDictionary d)
  {
    // Rebuilt from empty, so flags missing from d do not survive.
    flags = new AL.NetDictionary<string, LSHandler.Flag>();
    flags.UpdateValues(d);
  }
  public void evtLevelupPackReward(object k, IDictionary d)
  {
    levelupPackRewards.UpdateValue(k, d);
  }
  public void evtLevelupPackRewards(IDictionary d)
  {
    levelupPackRewards = new AL.NetDictionary<int, LSHandler.LevelupPackReward>();
    levelupPackRewards.UpdateValues(d);
  }

  public void evtServantShopSchedule(IList l)
  {
    servantShopSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      var gachaSchedule = new LSHandler.ServantShopSchedule();
      Util.GetFields(gachaSchedule, l2);
      // Schedules are grouped by idServantShop, and each group keeps the server order. For
      // example, entries for shops 5, 5, 7 give {5: two schedules, 7: one}.
      int idGacha = gachaSchedule.idServantShop;
      if (! servantShopSchedules.ContainsKey(idGacha)) {
        servantShopSchedules.Add(idGacha, new List<LSHandler.ServantShopSchedule>());
      }
      servantShopSchedules[idGacha].Add(gachaSchedule);
    });
  }
  public void evtCrystalBonus(IList l)
  {
    crystalBonus.Clear();
    Util.ForEach(l, (object l2) => {
      var bonus = new LSHandler.CrystalBonus();
      Util.GetFields(bonus, l2);
      // Bonuses are grouped by idCrystalCharge into lists in the same way the shop schedules are
      // grouped.
      int idCrystalBonus = bonus.idCrystalCharge;
      if (! crystalBonus.ContainsKey(idCrystalBonus)) {
        crystalBonus.Add(idCrystalBonus, new List<LSHandler.CrystalBonus>());
      }
      crystalBonus[idCrystalBonus].Add(bonus);
    });
  }
  public void evtGift(object k, IDictionary d)
  {
  }
  public void evtServantMultiSchedule(IList l)
  {
    servantMultiSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      var gachaSchedule = new LSHandler.ServantMultiSchedule();
      Util.GetFields(gachaSchedule, l2);
      servantMultiSchedules.Add(gachaSchedule);
    });
  }
  /// <summary>
  /// Builds a reward from strings. A null values array adds nothing, and an omitted one is empty.
  /// </summary>
  public static LSHandler.Reward MakeReward(string category = null, string type = null, params string[] values)
  {
    var reward = new LSHandler.Reward();
    reward.category = category;
    reward.type = type;
    if (values != null)
    {
      foreach (string value in values)
      {
        reward.values.Add(value);
      }
    }
    return reward;
  }
  /// <summary>
  /// A null category or type matches any value. The int values are used only for their count: the
  /// reward needs at least that many values, and none of the first that many may be empty. For
  /// example, values (5, 7) against ["3", ""] returns false.
  /// </summary>
  public static bool isCorrectReward(LSHandler.Reward reward, string category = null, string type = null, params int[] values)
  {
    if (reward == null)
      return false;
    if (category != null && reward.category != category)
      return false;
    if (type != null && reward.type != type)
      return false;
    // When values is omitted, params passes an empty array, so the count check always passes.
    if (values != null)
    {
      if (reward.values.Count < values.Length)
        return false;
      for (int i = 0; i < values.Length; i++)
      {
        if (reward.values[i] == string.Empty)
          return false;
      }
    }
    return true;
  }
  public void evtRewards(IList l)
  {
    rewards = new List<LSHandler.Reward>();
    // Each entry is a list laid out as [category, type, values...]. Null values become empty
    // strings, which isCorrectReward treats as missing.
    Util.ForEach(l, (IList r) => {
      var reward = new LSHandler.Reward();
      reward.category = r[0].ToString();
      reward.type = r[1].ToString();

      if (r.Count > 2)
      {
        for(int i=2; i<r.Count; i++)
        {
          reward.values.Add(r[i] == null ? String.Empty : r[i].ToString());
        }
      }
      rewards.Add(reward);

      // Every parsed reward is also passed to the event checker as it is added.
      SSEventChecker.inst.CheckReward(reward);
    });
  }

  public void evtEvent(object k, IDictionary d)
  {
    events.UpdateValue(k, d);
  }
  public void evtEvents(IDictionary d)
  {
    events.UpdateValues(d);
  }
  /// <summary>
  /// An event counts as active only if its key is present in events. The values are not examined.
  /// </summary>
  private bool isEvent(string key)
  {
    return events.ContainsKey(key);
  }

  public bool isNHNFirstReview()
  {
    return isEvent(nhnFirstReviewKey);
  }
  public void evtMetaps(string senario)
  {
    metapsSenario = senario;
  }

  public void evtLessonSchedule(IList l)
  {
    lessonSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      LSHandler.LessonSchedule lessonSchedule = new LSHandler.LessonSchedule();
      Util.GetFields(lessonSchedule, l2);
      lessonSchedules.Add(lessonSchedule);

      // Besides recording the schedule, this refreshes the OnService flag of the matching
      // lesson-sub row. Lessons with no datatable row are only recorded.
      if (Datatable.Inst.dtLessonSubList.ContainsKey(lessonSchedule.idLesson)) {
        Datatable.Inst.dtLessonSubList[lessonSchedule.idLesson].OnService = OnServiceLessonSubList(lessonSchedule.idLesson);
      }
    });
  }

  public void evtAreaSchedule(IList l)
  {
    areaSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      LSHandler.AreaSchedule areaSchedule = new LSHandler.AreaSchedule();
      Util.GetFields(areaSchedule, l2);
      areaSchedules.Add(areaSchedule);

      // The matching area row's OnService flag is recomputed in the same way.
      if (Datatable.Inst.dtArea.ContainsKey(areaSchedule.idArea)) {
        Datatable.Inst.dtArea [areaSchedule.idArea].OnService = OnServiceArea(areaSchedule.idArea);
      }
    });
  }

  
  // Guild
    public void evtGuildInvite(IList l){
    guildInviteList.Clear();
    Util.ForEach(l, (object l2) => {
      var guildInviteData = new LSHandler.GuildInvite();
      Util.GetFields(guildInviteData, l2);
       guildInviteList.Add(guildInviteData);
    });
  }
      public void evtGuildInviteRecommand(IList l){
    guildInviteRecommand.Clear();
    Util.ForEach(l, (object l2) => {
      var recommandGuildFriendData = new LSHandler.GuildFriend();
      // Server fields are written into the friend's info object, not into the GuildFriend itself.
      Util.GetFields(recommandGuildFriendData.info, l2);
      guildInviteRecommand.Add(recommandGuildFriendData);
    });
  }
     public void evtGuildApply(IList l){
      guildApplyList.Clear();
      Util.ForEach(l, (object l2) => {
       var guildApplyData = new LSHandler.GuildApply();
       Util.GetFields(guildApplyData, l2);
       guildApplyList.Add(guildApplyData);
     });
  }
     public void evtGuildApplyRecommand(IList l){
      guildApplyRecommand.Clear();
      Util.ForEach(l, (object l2) => {
       var recommandGuildData = new LSHandler.GuildInfo();
       Util.GetFields(recommandGuildData, l2);
       guildApplyRecommand.Add(recommandGuildData);
     });
  }
  public void evtGuildApplySearch(IList l){
      // Search results go into the same list as recommendations and replace them.
      guildApplyRecommand.Clear();
      Util.ForEach(l, (object l2) => {
       var searchGuildData = new LSHandler.GuildInfo();
       Util.GetFields(searchGuildData, l2);
       guildApplyRecommand.Add(searchGuildData);
     });
  }

  public void evtGuildInfo(IDictionary d)
  {
    long uidGuild = long.Parse(d["uidGuild"].ToString());

    // An existing cached entry is updated in place, so anything holding that object sees the new
    // fields. Otherwise a new entry is created and cached. Either way it is stamped with
    // serverTime.
    LSHandler.GuildInfoShort data;
    if(guildInfoShorts.ContainsKey(uidGuild))
    {
      data = guildInfoShorts[uidGuild];
    }
    else
    {
      data = new LSHandler.GuildInfoShort();
      guildInfoShorts.Add(uidGuild, data);
    }

    Util.GetFields(data, d);
    data.timeStamp = serverTime;
  }

  public void evtGuildInfoDetail(IDictionary d)
  {
    LSHandler.GuildInfoDetailEx temp = new LSHandler.GuildInfoDetailEx();
    Util.GetFields(temp, d);
    temp.timeStamp = serverTime;
    long uidGuild = temp.guild.uidGuild;
    // The cache entry for this club is replaced entirely, not merged.
    guildInfoDetails[uidGuild] = temp;

    // For the user's own club, the accumulated point total is taken from the user's member entry.
    // If the user is not listed, the total is left unchanged.
    if(user.uidGuild == uidGuild)
    {
       long uidUser = user.uidUser;
       int idx = guildInfoDetails[uidGuild].users.FindIndex((LSHandler.GuildFriend friend) => {
         return friend.info.uidFriend == uidUser;
       });
       if(idx >= 0)
       {
         user.iGuildPointSum = guildInfoDetails[uidGuild].users[idx].iPoint;
       }
    }
  }

  public void evtGuildRank(IDictionary d)
  {
    Util.GetFields(guildRank, d);
  }


  public void evtGuildBoardList(long uidGuildBoard, string direction, IList l)
  {
    // An empty page changes nothing.
    if(((ICollection)l).Count <= 0)
    {
      return;
    }

    List<LSHandler.GuildBoard> tempList = new List<LSHandler.GuildBoard>();

    Util.ForEach(l, (object l2) => {
      LSHandler.GuildBoard temp = new LSHandler.GuildBoard();
      Util.GetFields(temp, l2);
      tempList.Add(temp);
    });

    // An anchor of 0 means an initial or plain load, so the page is appended.
    if(uidGuildBoard == 0)
    {
      guildBoardList.AddRange(tempList);
    }
    else
    {
      int focusingIndex = guildBoardList.FindIndex((LSHandler.GuildBoard guildBoard)=>{
        return guildBoard.uidGuildBoard == uidGuildBoard;
      });

      // A "prev" page goes right after the anchor, or at the end if the anchor is not loaded. Any
      // other direction goes at the anchor's position, so before it, or at the start if it is
      // missing. For example, with [A, B, C] and anchor B, "prev" inserts at 2 and the other
      // direction inserts at 1.
      if(direction == "prev")
      {
        if(focusingIndex >= 0)
        {
          focusingIndex +=1;
        }
        else
        {
          focusingIndex = guildBoardList.Count;
        }
      }
      else
      {
        if(focusingIndex < 0)
        {
          focusingIndex = 0;
        }
      }

      guildBoardList.InsertRange(focusingIndex, tempList);
    }
  }

  public void evtGuildLogList(long uidGuildLog, string direction, IList l)
  {
    if(((ICollection)l).Count <= 0)
    {
      return;
    }

    List<LSHandler.GuildLog> tempList = new List<LSHandler.GuildLog>();

    Util.ForEach(l, (object l2) => {
      LSHandler.GuildLog temp = new LSHandler.GuildLog();
      Util.GetFields(temp, l2);
      tempList.Add(temp);
    });

    // Uses the same anchor and direction rules as evtGuildBoardList, applied to the log list.
    if(uidGuildLog == 0)
    {
      guildLogList.AddRange(tempList);
    }
    else
    {
      int focusingIndex = guildLogList.FindIndex((LSHandler.GuildLog guildLog)=>{
        return guildLog.uidGuildLog == uidGuildLog;
      });

      if(direction == "prev")
      {
        if(focusingIndex >= 0)
        {
          focusingIndex +=1;
        }
        else
        {
          focusingIndex = guildLogList.Count;
        }
      }
      else
      {
        if(focusingIndex < 0)
        {
          focusingIndex = 0;
        }
      }

      guildLogList.InsertRange(focusingIndex, tempList);
    }
  }

  public void evtGuildPoint(long point)
  {
    // point is a change, not a total. It is narrowed to int, stored as the latest gain and added
    // to both the user's member entry and the club total. Those totals change only when the user's
    // club detail is cached.
    int deltaPoint = (int)point;
    user.iGuildPoint = deltaPoint;

    long guild = user.uidGuild;
    if(guildInfoDetails.ContainsKey(guild) == true)
    {
      long uidUser = user.uidUser;
      int idx = guildInfoDetails[guild].users.FindIndex((LSHandler.GuildFriend friend) => {
        return friend.info.uidFriend == uidUser;
      });
      if(idx >= 0) {
        // For example, a member at 120 receiving 30 becomes 150, and iGuildPointSum follows that
        // value.
        guildInfoDetails[guild].users[idx].iPoint += deltaPoint;
        user.iGuildPointSum = guildInfoDetails[guild].users[idx].iPoint;
      }

      guildInfoDetails[guild].guild.iPoint += deltaPoint;
    }
  }

    public void evtStudentCouncilPoint(IDictionary d)
	{
		var obj = d["iPoint"];
		// Unlike evtGuildPoint, this sets the total outright from iPoint instead of adding to it.
		user.iGuildPointSum = Convert.ToInt32(obj);
		// 로그는 주석으로 하더라도 남겨두면 추후 test트래킹에 유용할것 같습니다.
		Debug.Log(" evtStudentCouncilPoint : " + user.iGuildPointSum);
	}

  public void evtCollect(object k, IDictionary d)
  {
    collects.UpdateValue(k, d);
  }
  public void evtCollects(IDictionary d)
  {
    collects.UpdateValues(d);
  }


  public void evtFondForest(object k, IDictionary d)
  {
    fondForests.UpdateValue(k, d);
  }
  public void evtFondForests(IDictionary d)
  {
    fondForests.UpdateValues(d);
  }

  public void evtElection(object k, IDictionary d)
  {
    elections.UpdateValue(k, d);
  }
  public void evtElections(IDictionary d)
  {
    // Rebuilt from empty, so elections missing from d are dropped.
    elections = new NetDictionary<int, LSHandler.Election>();
    elections.UpdateValues(d);
  }

  public void evtElectionRank(IDictionary d)
  {
    // A temporary dictionary is used only to build the rank object through UpdateValue at key 0.
    // Only the object is kept.
    NetDictionary<int, LSHandler.ElectionRank> dic = new NetDictionary<int, LSHandler.ElectionRank>();
    dic.UpdateValue(0, d);
    electionRank = dic[0];
  }

  public void evtElectionServantRank(IDictionary d)
  {
    NetDictionary<int, LSHandler.ElectionServantRank> dic = new NetDictionary<int, LSHandler.ElectionServantRank>();
    dic.UpdateValue(0, d);
    electionServantRank = dic[0];
  }

  public void evtElectionRewards(IDictionary d)
  {
    electionRewards.UpdateValues(d);
  }
  public void evtElectionReward(object k, IDictionary d)
  {
    electionRewards.UpdateValue(k, d);
  }

  public void evtCrystalIncentive(object k, IDictionary d)
  {
    crystalIncentive.UpdateValue(k, d);
  }

  public void evtCrystalIncentives(IDictionary d)
  {
    crystalIncentive.UpdateValues(d);
  }

  public void evtElectionSchedule(IList l)
  {
    electionSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      LSHandler.ElectionSchedule temp = new LSHandler.ElectionSchedule();
      Util.GetFields(temp, l2);
      // Only the schedule with the highest uidElectionSchedule is kept for each idElection. For
      // example, uids 4 then 9 then 6 for one election leave 9.
      if (!electionSchedules.ContainsKey(temp.idElection) || electionSchedules[temp.idElection].uidElectionSchedule < temp.uidElectionSchedule)
        electionSchedules[temp.idElection] = temp;
    });
  }


  public void evtSubStory(object k, IDictionary d)
  {
    substorys.UpdateValue(k, d);
  }
  public void evtSubStorys(IDictionary d)
  {
    substorys.UpdateValues(d);
  }

  public void evtMissionBoard(object k, IDictionary d)
  {
    
    missionBoards.UpdateValue(k, d);
  }
  public void evtMissionBoards(IDictionary d)
  {
    missionBoards.UpdateValues(d);
  }

  public void evtMission(object k, IDictionary d)
  {
    missions.UpdateValue(k, d);
  }
  public void evtMissions(IDictionary d)
  {
  
    missions.UpdateValues(d);
  }
  public void evtMateServants(IDictionary d)
  {
    mateServants.UpdateValues(d);
  }
  public void evtMateServant(object k, IDictionary d)
  {
    mateServants.UpdateValue(k, d);
  }

  public void evtEventMission(IList l)
  {
    missionSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      LSHandler.MissionSchedule missionSchedule = new LSHandler.MissionSchedule();
      Util.GetFields(missionSchedule, l2);
      missionSchedules.Add(missionSchedule);
    });
  }

  public void evtEventPackageSchedule(IList l)
  {
    eventPackageSchedules.Clear();
    Util.ForEach(l, (object l2) => {
      LSHandler.EventPackageSchedule eventPackageSchedule = new LSHandler.EventPackageSchedule();
      Util.GetFields(eventPackageSchedule, l2);
      eventPackageSchedules.Add(eventPackageSchedule);
    });
  }
    public void evtDtClient(IList l)
  {
    // Client data is reset before it is filled, so entries from an earlier push do not remain.
    ResetDtClient();
    Util.GetListFields(dtClients, l);
  }


  /// <summary>
  /// retry counts the router and RETRY re-sends still allowed. Each call reuses one client and
  /// points it at the current server URL first.
  /// </summary>
  public void seRequest(object[] args, Action<object> cb, int retry = 3){
    if(sectx == null)
      sectx = new WebClient(SingRouterHandler.Inst.serverURL, this);
    else{
      ((sectx as AL.WebClient)).SetURL(SingRouterHandler.Inst.serverURL);
    }
    
    // These flags belong to this call only. cancel drops a late reply after the watchdog has
    // re-sent, and succ stops the watchdog once any reply has been handled.
    bool cancel = false;
    bool succ = false;

    var done = (Action<object>)((object r) => {

      // Maintenance, or an auth failure during version check, asks the router for a fresh server
      // URL. The request is then re-sent after 2 s with one fewer retry.
      if (((r as string) == "SERVER_CHECKING") || (
        ((r as string) == "AUTH_INVALID")
        && (Global.Inst.loadState == Global.LoadState.CheckVersion)))
      {
        if (retry > 0)
        {
          succ = true;
          AL.HTTPGateway.Inst.Request("sing-router", new System.Object[1]
          {
            "init"
          }, loadServerUrl => {
            retry--;
            SingRouterHandler.Inst.serverURL = (string) loadServerUrl;
            Global.Inst.PushTimeout(2000L, (Action) (() => this.seRequest(args, cb, retry)));
          });
          return;
        }
      }
      // A RETRY reply re-sends to the same URL after 2 s. With the default of 3, a fourth RETRY
      // reply reaches cb unchanged.
      if ((string) r == "RETRY")
      {
        if(retry > 0)
        {
          succ = true;
          retry--;
          Global.Inst.PushTimeout(2000L, ()=>{seRequest(args, cb, retry);});
          return;            
        }
      }     
      // Any other reply, or a retryable one once retries run out, is passed to cb as it is.
      succ = true;
      if (cb != null)
        cb(r);
    });
    // If no reply arrives within 10 s, this call is cancelled and re-sent with the same retry
    // count. Timeouts therefore do not use up retries. Each re-send arms its own watchdog.
    Global.Inst.PushTimeout(10000L, ()=>{
      if(!succ)
      {
        cancel = true;
        seRequest(args, cb, retry);
      }
    });
    
    sectx.Request(args, (Action<object>)((object r) => {
      if(cancel)
        return;
      
      done(r);
    }));
  }
  public void Request(object[] args,  System.Action<object> cb )
  {
    // With no session channel, the request fails at once with the network-error text and nothing
    // is sent.
    if (chctx == null) {
      if (cb != null)
        cb(DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2));
      return;
    }
    // Rewards are cleared before each session request, so afterwards they hold only the rewards
    // pushed during this request.
    rewards.Clear();
    chctx.Request(args, (Action<object>)((object r) => {
      // Server codes are mapped to display text first. The codes below that still match are then
      // replaced with specific UI messages.
      r = DatatableManager.GetServerErrorText((string)r);

      if ((string)r == "NETWORK_ERROR" || (string)r == "USER_INVALID" || (string)r == "NETWORK_CLOSE")
      {
        r = DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2);
      }
      else if((string)r == "INVALID_GUILD")
      {
        r = DatatableManager.GetUIText(UIText.CLUB_MENU_INVALIDCLUB);
      }
      
      if (cb != null)
        cb(r);
    }));
  }

  public void doSeed(Action<object> cb)
  {
    seRequest(Util.mkargs("seed"), cb);
  }

  public void doGuildRaidFeed(Action<object> cb)
  {
    Request(Util.mkargs("guildRaidFeed"), cb);
  }

  public void doVersion(Action<object> cb)
  {
    // Setting CheckVersion makes seRequest treat AUTH_INVALID as retryable through the router
    // during this request.
    Global.Inst.loadState = Global.LoadState.CheckVersion;
    seRequest(Util.mkargs("version"), cb);
  }

  public void doStoreVersion(Action<object> cb)
  { 
    seRequest(Util.mkargs("storeVersion"), cb);
  }

  public void doSignup(string name, string passcode, string email,Action<object> cb)
  {
    Global.Inst.loadState = Global.LoadState.Signup;

    // The account id falls back to the device identifier when none is stored in the config.
    string uid = Global.cfg.GetString("sUID", SystemInfo.deviceUniqueIdentifier);
    // An empty name or passcode falls back to the stored config value. The default name is built
    // from the device identifier, name and model.
    string sName = name == string.Empty ? Global.cfg.GetString("sName", SystemInfo.deviceUniqueIdentifier + "/" + SystemInfo.deviceName + "/" + SystemInfo.deviceModel): name;
    string sPassword = passcode == string.Empty ? Global.cfg.GetString("sPassword", string.Empty): passcode;
    
    seRequest(Util.mkargs("signup", uid, sPassword, sName, email), cb);
  }

  public void doLogin(Action<object> cb)
  {
    long uid = (long)Global.cfg.GetNumber("uid", privateData.uid);
    string pw1 = Global.cfg.GetString("sPassword", privateData.pw1);
    string pw2 = privateData.pw2;

    // The stored password is tried first. If it fails and a second password exists, that one is
    // tried and its result is final. A null result means success.
    doLogin(uid, pw1, (err)=>{
      if(err == null){
        cb.Invoke(err);
      }
      else if(pw2 != string.Empty){
        doLogin(uid, pw2, (err2)=>{
          cb.Invoke(err2);
        });
      }
      else{
        cb.Invoke(err);
      }
    });
  }

  public void doLogin(long uid, string pw, Action<object> cb)
  {
    string uidd = SystemInfo.deviceUniqueIdentifier;
    Global.Inst.loadState = Global.LoadState.Login;
    // Any open session connection is closed and dropped before logging in, so Request reports a
    // network error until a new one exists.
    if (chctx != null)
    {
      chctx.Close();
      chctx = null;
    }
    seRequest(Util.mkargs("login", uid, pw, uidd, appVersion), (object err)=>{
      // Only a successful login (null reply) saves the uid and password that worked.
      if(err == null){
        privateData.SetData(uid, pw);
        SaveAccountConfig();
      }
      cb.Invoke(err);
    });
  }

  // FBLogin
  public void doFbLogin(string accessToken, Action<object> cb)
  {
    // Social logins go through seRequest and get its retry and timeout handling.
    seRequest(Util.mkargs("fbLogin", accessToken), cb);
  }
    // FBLogin
  public void doFbCode(string code, Action<object> cb)
  {
    // Facebook code and fan calls use the session channel through Request, so a login must already
    // have taken place.
    Request(Util.mkargs("fbCode", code), cb);
  }

  public void doFbFan(string accessToken, Action<object> cb)
  {
    Request(Util.mkargs("fbFan", accessToken), cb);
  }


  // GoogleLogin
  public void doGoogleLogin(string accessToken, Action<object> cb)
  {
    seRequest(Util.mkargs("googleLogin", accessToken), cb);
  }

  // Google G-Sign-In Login
  public void doGoogleLogin2(string uidGoogle, Action<object> cb)
  {
    seRequest(Util.mkargs("googleLogin2", uidGoogle), cb);
  }

  // GameCenterLogin
  public void doGameCenterLogin(string uidGameCenter, Action<object> cb)
  {
    seRequest(Util.mkargs("gameCenterLogin", uidGameCenter), cb);
  }

  public void doNhnGetId(long uidNhn, Action<object> cb)
  {
    // This id lookup also goes through seRequest, with the same retry and timeout handling.
    seRequest(Util.mkargs("nhnGetId", uidNhn), cb);
  }
}
