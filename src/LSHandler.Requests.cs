/*
 * Sends each client action to the game server as a named command whose arguments are packed by
 * Util.mkargs, and passes the caller's callback through Request or seRequest; the callbacks treat
 * a null argument as success and anything else as an error. Signup and login go through seRequest
 * with an extra argument of 3, and each first sets Global.Inst.loadState. doJoin then opens a
 * WSClient channel, sends the uid and syncTime notifications, and only after the connection
 * succeeds issues the join request. Club methods wrap the callback so that a successful reply
 * edits the cached guildInfoDetails and guildInfoShorts entries and the invite, apply and board
 * lists, with no refetch. doGuildInfo and doGuildInfoDetail read those caches and skip the request
 * while an entry is younger than the refresh interval.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;
using AL;

public partial class LSHandler
{
    #region login api
    public void doNhnSignup(long uidNhn, string name, Action<object> cb)
    {
        // The signup stage is recorded before the request leaves, so it is already set when the
        // callback runs.
        Global.Inst.loadState = Global.LoadState.Signup;
        // Signup prefers a device id stored under "sUID" in the config and falls back to the live
        // device identifier; login always uses the live identifier.
        var udid = Global.cfg.GetString("sUID", SystemInfo.deviceUniqueIdentifier);
        // Only an exact empty string falls back to the stored "sName", or to a name built from the
        // device id, device name and model joined by "/", e.g. "ID/Phone/Model". A null name is
        // not string.Empty, so it is sent as null.
        var loccalName = name == string.Empty ? Global.cfg.GetString("sName", SystemInfo.deviceUniqueIdentifier + "/" + SystemInfo.deviceName + "/" + SystemInfo.deviceModel) : name;
        seRequest(Util.mkargs("nhnSignup", udid, uidNhn, loccalName), cb, 3);
    }
    public void doNhnLogin(long uidNhn, Action<object> cb)
    {
        var udid = SystemInfo.deviceUniqueIdentifier;

        Global.Inst.loadState = Global.LoadState.Login;

        // Any channel still open from an earlier session is closed and dropped before login, so
        // the next doJoin starts from a fresh WSClient.
        if (this.chctx != null)
        {
            this.chctx.Close();
            this.chctx = null;
        }
        // Sends the uid cached in privateData together with uidNhn, the device id and appVersion.
        seRequest(Util.mkargs("nhnLogin", this.privateData.uid, uidNhn, udid, appVersion), cb, 3);
    }

    public void doMainNotice(Action<object> cb)
    {
        Request(Util.mkargs("mainNotice"), cb);
    }

    public void doJoin(Action<object> cb)
    {
        // join, sync time
        Action<object> cb2 = (object obj) =>
        {
            if (obj == null)
            {
                // udid check
                this.user.CheckUDID();
            }
            cb(obj);
        };

        Global.Inst.loadState = Global.LoadState.Join;

        // A new channel is created for every join and stored in chctx before Connect, so the
        // connect callback can call Notify through chctx.
        var ch = new WSClient(this.churl, this);
        this.chctx = ch;
        // When the channel closes, the stored reference is cleared and a global
        // network-disconnected event is raised.
        ch.OnClose += () =>
        {
            this.chctx = null;
            Global.Inst.InvokeNetworkDisconnected();
        };

        ch.Connect((err) =>
        {
            Debug.Log(AL.Logger.Write("connect", err));
            if (err != null)
            {
                // The raw "NETWORK_CLOSE" error is swapped for localized UI text before it reaches
                // the caller; any other error passes through as it is, and no join request is
                // sent.
                if ((string)err == "NETWORK_CLOSE")
                    err = DatatableManager.GetUIText(UIText.LOGIN_ALERT_NETWORKERROR2);
                cb2(err);
                return;
            }

            // The uid and syncTime notifications always go out before the join request; syncTime
            // carries the client clock from Util.Millis.
            this.chctx.Notify(Util.mkargs("uid", this.privateData.uid));
            this.chctx.Notify(Util.mkargs("syncTime", Util.Millis));
            // The store name comes from config with "apple" as the default and is kept in
            // this.store, then sent with the token, the device id and signUpValue.
            store = Global.cfg.GetString("store", "apple");
            var udid = SystemInfo.deviceUniqueIdentifier;
            Request(Util.mkargs("join", this.token, this.store, udid, this.signUpValue), cb2);
        });
    }

    public void doInitServant(int index, Action<object> cb)
    {
        Request(Util.mkargs("initServant", index), cb);
    }

    public void doDailyReward(Action<object> cb)
    {
        Request(Util.mkargs("dailyReward"), cb);
    }

    public void doFeedMonthlyPay(Action<object> cb)
    {
        Request(Util.mkargs("feedMonthlyPay"), cb);
    }
    #endregion

    #region me api
    public void doNameSet(string name, Action<object> cb)
    {
        Request(Util.mkargs("nameSet", name), cb);
    }

    public void doEmailSet(string email, Action<object> cb)
    {
        Request(Util.mkargs("emailSet", email), cb);

    }

    public void doPasswordSet(string password, Action<object> cb)
    {
        // Null or empty passwords are sent unhashed; any other password is replaced by its
        // Util.ToSHA1 hash before it is stored or sent.
        if (password != null && password != string.Empty)
            password = Util.ToSHA1(password);

        // The pending hash is saved as pw2 and persisted before the request, so it is on disk even
        // if no reply ever arrives. On success it moves to pw1 and pw2 is emptied and saved again;
        // on failure pw2 keeps the pending value.
        privateData.pw2 = password;
        SaveAccountConfig();

        Request(Util.mkargs("passwordSet", password), (err) =>
        {
            if (err == null)
            {
                privateData.pw1 = password;
                privateData.pw2 = string.Empty;
                SaveAccountConfig();
            }

            cb(err);
        });
    }

    public void doFbSet(string uidFb, Action<object> cb)
    {
        Request(Util.mkargs("fbSet", uidFb), cb);
    }

    public void doGoogleSet(string uidGoogle, Action<object> cb)
    {
        Request(Util.mkargs("googleSet", uidGoogle), cb);
    }

    public void doGameCenterSet(string uidGameCenter, Action<object> cb)
    {
        Request(Util.mkargs("gameCenterSet", uidGameCenter), cb);
    }

    public void doClientDataLockingServantSet(Action<object> cb)
    {
        // The locking servant list in Inst.clientData is arranged before the upload, so the
        // arranged list is what doClientDataSet sends.
        Inst.clientData.ArrangeLockingServantList();
        doClientDataSet(cb);
    }

    public void doClientDataSet(Action<object> cb = null)
    {
        // The whole clientData object is sent as JSON from Util.JsonEncode2 each time; nothing is
        // sent as a partial update.
        Request(Util.mkargs("clientDataSet", Util.JsonEncode2(this.clientData)), cb);
    }

    public void doGreetingSet(string greeting, Action<object> cb)
    {
        Request(Util.mkargs("greetingSet", greeting), cb);
    }

    public void doLeaderSet(long uidLeader, int iLeaderType, Action<object> cb)
    {
        Request(Util.mkargs("leaderSet", uidLeader, iLeaderType), cb);
    }

    public void doDeviceSet(string device, Action<object> cb)
    {
        Request(Util.mkargs("deviceSet", device), cb);
    }

    public void doAPNSSet(string apns, Action<object> cb)
    {
        Request(Util.mkargs("apnsSet", apns), cb);
    }

    public void doGCMSet(string gcm, Action<object> cb)
    {
        Request(Util.mkargs("gcmSet", gcm), cb);
    }

    public void doIDFASet(string idfa, Action<object> cb)
    {
        Request(Util.mkargs("IDFASet", idfa), cb);
    }

    public void doAAIDSet(string aaid, Action<object> cb)
    {
        Request(Util.mkargs("AAIDSet", aaid), cb);
    }

    #endregion


    #region game api
    public void doLesson(long idLesson, int iGrade, Action<object> cb)
    {
        Request(Util.mkargs("lesson", idLesson, iGrade), cb);
    }

    public void doSquad(int idxSquad, long[] uidServants, Action<object> cb)
    {
        Request(Util.mkargs("squad", idxSquad, uidServants), cb);
    }

    public void doSquadAll(long[][] squads, Action<object> cb)
    {
        Request(Util.mkargs("squadAll", squads), cb);
    }

    public void doExplore(long[] uidServants, int idSpot, Action<object> cb)
    {
        Request(Util.mkargs("explore", uidServants, idSpot), cb);
    }

    public void doExploreCancel(Action<object> cb)
    {
        Request(Util.mkargs("exploreCancel"), cb);
    }

    public void doExploreDone(bool pay, Action<object> cb)
    {
        Request(Util.mkargs("exploreDone", pay), cb);
    }

    public void doFusion(long uidTarget, long[] uidMaterials, Action<object> cb)
    {
        Request(Util.mkargs("fusion", uidTarget, uidMaterials), cb);
    }

    public void doSkillUp(long uidServant, bool bTutorial, Action<object> cb)
    {
        Request(Util.mkargs("skillUp", uidServant, bTutorial), cb);
    }

    public void doTutorialReward(int Rewardid, Action<object> cb)
    {
        Request(Util.mkargs("tutorialReward", Rewardid), cb);
    }

    public void doFeedOpen(long uidFeed, Action<object> cb)
    {
        Request(Util.mkargs("feedOpen", uidFeed), cb);
    }

    public void doFeedReward(long uidFeed, Action<object> cb)
    {
        Request(Util.mkargs("feedReward", uidFeed), cb);
    }

    /// <summary>
    /// This overload sends the same feedReward command with an array of feed ids instead of one id.
    /// </summary>
    public void doFeedReward(long[] uidFeeds, Action<object> cb)
    {
        Request(Util.mkargs("feedReward", uidFeeds), cb);
    }

    public void doFeedBattle(long uidFeed, long[] uidServants, Action<object> cb)
    {
        Request(Util.mkargs("feedBattle", uidFeed, uidServants), cb);
    }

    /// <summary>
    /// The crystalcharge value is passed as the third argument, after the nested servant id arrays.
    /// </summary>
    public void doFeedBattleRaid(long uidFeed, long[][] uidServants, int crystalcharge , Action<object> cb)
    {
        Request(Util.mkargs("feedBattleRaid", uidFeed, uidServants, crystalcharge), cb);
    }

    public void doFeedBattle9(long uidFeed, long[][] uidServants, Action<object> cb)
    {
        Request(Util.mkargs("feedBattle9", uidFeed, uidServants), cb);
    }

	public void doFeedCustomPopup(int idPopup, long iExpire, Action<object> cb){
		// An id missing from the HomePopup table ends the call at once with the error "NOT FOUND
		// POPUP"; no request is sent, and a null callback is skipped.
		if (!Datatable.Inst.dtHomePopup.ContainsKey (idPopup)) {
			if (cb != null)
				cb ("NOT FOUND POPUP");
			return;
		}
		
		var data = new Dictionary<object,object>();
		_Datatable.HomePopup popupData = Datatable.Inst.dtHomePopup [idPopup];
		// customType 1 marks a popup feed. Sender, message and both image paths are copied from
		// the HomePopup row and sent as one JSON string, with iExpire passed through unchanged.
		data ["customType"] = 1;
		data ["idPopup"] = idPopup;
		data ["idSender"] = popupData.FeedSender;
		data ["idMessage"] = popupData.FeedMessage;
		data ["sLeftImagePath"] = popupData.FeedLeftImagePath;
		data ["sRightImagePath"] = popupData.FeedRightImagePath;
		Request(Util.mkargs("feedCustom", Util.JsonEncode(data), iExpire), cb);
	}
	public void doFeedCustomVideoAD(Action<object> cb){
		var data = new Dictionary<object,object>();
		// customType 2 marks a video-ad feed whose start time is the server time plus the
		// configured interval, e.g. serverTime 1,000,000 and VideoADIntervalMilli 300,000 give
		// iStart 1,300,000. The expiry argument is always 0.
		data ["customType"] = 2;
		var iStart = Inst.serverTime + GameSetting.Inst.VideoADIntervalMilli;
		data ["iStart"] = iStart;
		Request(Util.mkargs("feedCustom", Util.JsonEncode(data), 0), cb);
	}



    // boss feed
    public void doBossLvDown(long uidFeed, Action<object> cb)
    {
        Request(Util.mkargs("bossLvDown", uidFeed), cb);
    }

    public void doBossFixedLvDown(long uidFeed, Action<object> cb)
    {
        Request(Util.mkargs("bossFixedLvDown", uidFeed), cb);
    }

    public void doFeedRemove(long uidFeed, Action<object> cb)
    {
        Request(Util.mkargs("feedRemove", uidFeed), cb);
    }

    public void doFeedRemove(long[] uidFeeds, Action<object> cb)
    {
        // This overload sends the same feedRemove command with an array of feed ids.
        Request(Util.mkargs("feedRemove", uidFeeds), cb);
    }

    public void doPresentGiftOpen(Action<object> cb)
    {
        Request(Util.mkargs("presentGiftOpen"), cb);
    }

    public void doBattleLog(long uidBattle, Action<object> cb)
    {
        Request(Util.mkargs("battleLog", uidBattle), cb);
    }

    public void doProduce(int idRecipe, bool bTutorial, Action<object> cb)
    {
        Request(Util.mkargs("produce", idRecipe, bTutorial), cb);
    }
    #endregion

    #region web api for jp

    public void doShopGoldByCrystal(int shopGoldID, Action<object> cb)
    {
        Request(Util.mkargs("shopGold", shopGoldID), cb);
    }

    #endregion

    #region friend api
    public void doFriendInfo(long uidFriend, Action<object> cb)
    {
        // The cached friend infos are emptied before the request, so they stay empty until the
        // reply is handled.
        friendInfos.Clear();
        Request(Util.mkargs("friendInfo", uidFriend), cb);
    }

    public void doFriendRequest(long uidFriend, Action<object> cb)
    {
        Request(Util.mkargs("friendRequest", uidFriend), cb);
    }

    public void doFriendAccept(long uidFriend, Action<object> cb)
    {
        Request(Util.mkargs("friendAccept", uidFriend), cb);
    }

    public void doFriendDismiss(long uidFriend, Action<object> cb)
    {
        Request(Util.mkargs("friendDismiss", uidFriend), cb);
    }
    #endregion

    #region web api for jp_google
    public void doCrystalCharge(int id, Action<object> cb)
    {
        Request(Util.mkargs("crystalCharge_cheat", id), cb);
    }

	public void doCrystalCharge_amazon(string reciptId, string userId, Action<object> cb){
		Request(Util.mkargs("crystalCharge_amazon", reciptId, userId), cb);
	}

    public void doCrystalCharge_Google(string receipt, string signature, Action<object> cb)
    {
        Request(Util.mkargs("crystalCharge_google", receipt, signature), cb);
    }

    public void doCrystalCharge_Google_Freeze(string receipt, string signature, Action<object> cb)
    {
        // Sends the same receipt and signature as the plain charge, but under the separate freeze
        // command.
        Request(Util.mkargs("crystalCharge_freezeGoogle", receipt, signature), cb);
    }

    public void doCrystalCharge_Apple(string productId, string transactionId, string receipt, Action<object> cb)
    {
        Request(Util.mkargs("crystalCharge_apple", productId, transactionId, receipt), cb);
    }

    public void doCrystalCharge_Apple_Freeze(string productId, string transactionId, string receipt, Action<object> cb)
    {
        // Takes the same product, transaction and receipt arguments as the plain charge, under the
        // separate freeze command.
        Request(Util.mkargs("crystalCharge_freezeApple", productId, transactionId, receipt), cb);
    }

    public void doCrystalCharge_Nhn(string result, string extraValue, Action<object> cb)
    {
        Request(Util.mkargs("crystalCharge_nhn", result, extraValue), cb);
    }
#endregion

    #region web api for jp_google
    public void doShopItem(int id, Action<object> cb)
    {
        Request(Util.mkargs("shopItem", id), cb);
    }

    /// <summary>
    /// Defaults send uidServant 0 and freeFlag 0, and a null callback is passed on as is.
    /// </summary>
    public void doShopServant(int id, long uidServant = 0, int freeFlag = 0, Action<object> cb = null)
    {
        Request(Util.mkargs("shopServant", id, uidServant, freeFlag), cb);
    }

    public void doShopServantTransform(int id, long uidServant, Action<object> cb)
    {
        // Sends the shopServant command with only the shop id and the servant uid, with no
        // freeFlag argument.
        Request(Util.mkargs("shopServant", id, uidServant), cb);
    }

    public void doServantChange(int idServantChange, long uidServant, Action<object> cb)
    {
        Request(Util.mkargs("servantChange", idServantChange, uidServant), cb);
    }

    public void doItemDisposal(int idItem, int count, Action<object> cb)
    {
        Request(Util.mkargs("itemDisposal", idItem, count), cb);
    }

    public void doServantDisposal(long[] uidServants, Action<object> cb)
    {
        Request(Util.mkargs("servantDisposal", uidServants), cb);
    }

    public void doItemUse(int idItem, Action<object> cb)
    {
        Request(Util.mkargs("itemUse", idItem), cb);
    }

    public void doAltarSummon(int idItem, Action<object> cb)
    {
        // Summoning sends the same itemUse command as doItemUse, carrying only the item id.
        Request(Util.mkargs("itemUse", idItem), cb);
    }

    public void doAltarDevote(long[] uidServants, Action<object> cb)
    {
        Request(Util.mkargs("altarDevote", uidServants), cb);
    }

    
    public void doMileageRank(int slot = -1, int count = 5, Action<object> cb = null)
    {
        // By default this asks for 5 entries starting at slot -1.
        Request(Util.mkargs("mileageRank", slot, count), cb);
    }

	public void doSendMsg(long uidFriend, string msg, Action<object> cb = null)
	{
		Request(Util.mkargs("sendMsg", uidFriend, msg), cb);
	}

	public void doDelMsg(long[] uidMsgs, Action<object> cb = null)
	{
        Request(Util.mkargs("delMsg", uidMsgs), cb);
    }

    public void doAlarmSet(int iAlarmPush, int iAlarmGame, int iAlarmMsg, int iAlarmBattle, int iAlarmRaid, int iAlarmExcep, Action<object> cb = null)
    {
        Request(Util.mkargs("alarmSet", iAlarmPush, iAlarmGame, iAlarmMsg, iAlarmBattle, iAlarmRaid, iAlarmExcep), cb);
    }

	public void doLanguageSet(string sLanguageType, Action<object> cb = null)
	{
		Request(Util.mkargs("languageSet", sLanguageType), cb);
	}

	public void doLocaleSet(string sLocale, Action<object> cb = null)
	{
		Request(Util.mkargs("localeSet", sLocale), cb);
	}

    public void doGmtSet(int _gmt, Action<object> cb = null)
    {
        Request(Util.mkargs("GMTSet", _gmt), cb);
    }

    public void doCoupon(string idCoupon, Action<object> cb = null)
    {
        Request(Util.mkargs("coupon", idCoupon), cb);
    }

    public void doNHNFirstReview(Action<object> cb = null)
    {
        // Sends the eventCheck command with the key held in nhnFirstReviewKey.
        Request(Util.mkargs("eventCheck", nhnFirstReviewKey), cb);
    }

    public void doFlagSet(string key, int value, Action<object> cb = null)
    {
        Request(Util.mkargs("flagSet", key, value), cb);
    }

	public void doMetaps(Action<object> cb = null)
	{
		Request(Util.mkargs("metaps"), cb);
	}

	public void doGuildCreate(string guildName, Action<object> cb = null)
	{
		Request(Util.mkargs("guildCreate", guildName), cb);
	}

	public void doGuildNameSet(string guildName, Action<object> cb = null)
	{
		Request(Util.mkargs("guildNameSet", guildName), (err) => {
			// On success the new name is written into both the detail and the short cache entry of
			// the user's current guild, where each entry exists. The callback runs on success and
			// failure, and it may be null.
			if (err == null) {
				var uidGuild = user.uidGuild;
				if(guildInfoDetails.ContainsKey(uidGuild)){
					guildInfoDetails[uidGuild].guild.sName = guildName;
				}
				if(guildInfoShorts.ContainsKey(uidGuild)){
					guildInfoShorts[uidGuild].sName = guildName;
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildRewardHurdleMinSet(int minPoint, Action<object> cb = null)
	{
		Request(Util.mkargs("guildRewardHurdleMin", minPoint), cb);
	}

	public void doGuildMark(int idMark, Action<object> cb = null)
	{
		Request(Util.mkargs("guildMark", idMark), (err) => {
			// On success the new mark id is written into both cached entries of the user's current
			// guild, where each exists.
			if (err == null) {
				var uidGuild = user.uidGuild;
				if(guildInfoDetails.ContainsKey(uidGuild)){
					guildInfoDetails[uidGuild].guild.idMark = idMark;
				}
				if(guildInfoShorts.ContainsKey(uidGuild)){
					guildInfoShorts[uidGuild].idMark = idMark;
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildInviteList(Action<object> cb = null)
	{
		Request(Util.mkargs("guildInviteList"), cb);
	}

	public void doGuildInviteRecommand(Action<object> cb = null)
	{
		Request(Util.mkargs("guildInviteRecommand"), cb);
	}

	public void doGuildInviteReq(long uidUser, Action<object> cb = null)
	{
		Request(Util.mkargs("guildInviteReq", uidUser), cb);
	}

	public void doGuildInviteAccept(long uidGuild, Action<object> cb = null)
	{
		Request(Util.mkargs("guildInviteAccept", uidGuild), (err) => {
			var index = guildInviteList.FindIndex( (GuildInvite guildInvite) => {return guildInvite.guild.uidGuild == uidGuild;});
			if(err == null && index >= 0){
				guildInviteList.RemoveAt(index);
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildInviteRefuse(long[] uidGuilds, Action<object> cb = null)
	{
		Request(Util.mkargs("guildInviteRefuse", uidGuilds), (err) => {
			// On success each refused guild id removes its first matching entry from guildInviteList; ids
			// that are not in the list are ignored.
			if(err == null){
				for(int i=0; i<uidGuilds.Length; ++i){
					int removeIndex = guildInviteList.FindIndex( (GuildInvite guildInvite) => {return guildInvite.guild.uidGuild == uidGuilds[i];});
					if(removeIndex>=0){
						guildInviteList.RemoveAt(removeIndex);
					}
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildApplyList(Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplyList"), cb);
	}

	public void doGuildApplyRecommand(Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplyRecommand"), cb);
	}

	public void doGuildApplySearch(string name, Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplySearch", name), cb);
	}

	public void doGuildApplyReq(long uidGuild, Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplyReq", uidGuild), cb);
	}

	public void doGuildApplyAccept(long uidUser, Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplyAccept", uidUser), (err) => {
			if(err == null){
				// The applicant is found by uidFriend in the apply list. If the current guild's
				// detail is cached, the applicant's info gets the guild id and Student class, is
				// wrapped in a new GuildFriend, and is appended with iMember raised by one. The
				// applicant leaves the apply list whether or not the detail was cached.
				var index = guildApplyList.FindIndex( (GuildApply friend) => {return friend.user.uidFriend==uidUser;});
				if(index >= 0){
					var uidGuild = user.uidGuild;
					if(guildInfoDetails.ContainsKey(uidGuild)){
						var friend = guildApplyList[index].user;
						friend.uidGuild = Inst.user.uidGuild;
						friend.iGuildClass = (int)GuildClass.Student;
						var newgf = new GuildFriend();
						newgf.info = friend; 
						guildInfoDetails[uidGuild].users.Add( newgf );
						guildInfoDetails[uidGuild].guild.iMember ++;
					}
					guildApplyList.RemoveAt(index);
				}
			}
			
			if(cb != null) cb(err);
		} );
	}

	public void doGuildApplyRefuse(long[] uidUsers, Action<object> cb = null)
	{
		Request(Util.mkargs("guildApplyRefuse", uidUsers), (err) => {
			if(err == null){
				// On success each refused user's first entry in the apply list is removed; unknown
				// ids are ignored.
				for(int i=0; i<uidUsers.Length; ++i){
					var index = guildApplyList.FindIndex( (GuildApply friend) => {return friend.user.uidFriend==uidUsers[i];});
					if(index >= 0){
						guildApplyList.RemoveAt(index);
					}
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildDropOut(Action<object> cb = null)
	{
		// The guild id is read before the request and that value is used in the callback to drop
		// the local user from the cached member list.
		var uidGuild = this.user.uidGuild;
		Request(Util.mkargs("guildDropOut"), (err) => {
			if(err == null){
				RemoveGuildUser(uidGuild, this.user.uidUser);
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildKickOut(long uidUser, string msg, Action<object> cb = null)
	{
		Request(Util.mkargs("guildKickOut", uidUser, msg), (err) => {
			if(err == null){
				// The kicked member is removed from the cache of the guild id read when the reply
				// arrives.
				RemoveGuildUser(user.uidGuild, uidUser);
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildDelete(Action<object> cb = null)
	{
		var uidGuild = this.user.uidGuild;
		Request(Util.mkargs("guildDelete"), (err) => {
			if(err == null){
				// On success the cached entry is kept but emptied: the member list is cleared and
				// iMember is set to 0.
				if(guildInfoDetails.ContainsKey(uidGuild)){
					guildInfoDetails[uidGuild].users.Clear();
					guildInfoDetails[uidGuild].guild.iMember = 0;
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildInfo(long uidGuild, Action<object> cb = null)
	{
		// A cached entry counts as fresh while serverTime minus its timeStamp is below
		// ClubInfoRefreshSec times 1000. With 60 s and a stamp of 1,000,000, a serverTime of
		// 1,050,000 gives 50,000 < 60,000, so the callback gets null at once and no request is
		// sent. At 1,070,000 the request goes out.
		if (guildInfoShorts.ContainsKey (uidGuild) && serverTime - guildInfoShorts[uidGuild].timeStamp < ClubSetting.Inst.ClubInfoRefreshSec * 1000) {
			if (cb != null)
				cb (null);
		}
		else {
			Request (Util.mkargs ("guildInfo", uidGuild), cb);
		}
	}

	public void doGuildInfoDetail(long uidGuild, Action<object> cb = null)
	{
		// Uses the same freshness check as doGuildInfo, but against the detail cache, so the two
		// caches expire separately.
		if (guildInfoDetails.ContainsKey (uidGuild) && serverTime - guildInfoDetails[uidGuild].timeStamp < ClubSetting.Inst.ClubInfoRefreshSec * 1000) {
			if (cb != null)
				cb (null);
		}
		else {
			Request (Util.mkargs ("guildInfoDetail", uidGuild), cb);
		}
	}

	public void doGuildRank(int slot, int count, int idLeague, Action<object> cb = null)
	{
		Request(Util.mkargs("guildRank", slot, count, idLeague), cb);
	}

	public void doGuildEnter(Action<object> cb = null)
	{
		// The local guild point counter is reset to 0 before the request is sent.
		user.iGuildPoint = 0;
		Request(Util.mkargs("guildEnter"), cb);
	}

	public void doGuildBoardList(long uidGuildBoard, string direction, int count, Action<object> cb = null)
	{
		// A uidGuildBoard of 0 clears the cached board list before the request; a nonzero id keeps
		// the existing entries.
		if (uidGuildBoard == 0)
			guildBoardList.Clear ();

		Request(Util.mkargs("guildBoardList", uidGuildBoard, direction, count), cb);
	}
	public void doGuildLogList(long uidGuildBoard, string direction, int count, Action<object> cb = null)
	{
		// A uidGuildBoard of 0 clears the cached log list; any other id leaves it as it is.
		if (uidGuildBoard == 0)
			guildLogList.Clear ();
		
		Request(Util.mkargs("guildLogList", uidGuildBoard, direction, count), cb);
	}

	public void doGuildBoardWrite(string content, Action<object> cb = null)
	{
		// Resets the local guild point counter, then sends a single space as the first argument,
		// followed by the post content.
		user.iGuildPoint = 0;
		Request(Util.mkargs("guildBoardWrite", " ", content), cb);
	}

	public void doGuildBoardDelete(long uidGuildBoard, Action<object> cb = null)
	{
		Request(Util.mkargs("guildBoardDelete", uidGuildBoard), (err) => {
			if(err == null){
				// On success only the first cached post with that id is removed; if none matches,
				// the list is unchanged.
				var index = guildBoardList.FindIndex( (GuildBoard guildBoard) => {return guildBoard.uidGuildBoard == uidGuildBoard;});
				if(index >= 0){
					guildBoardList.RemoveAt(index);
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildPointReward(Action<object> cb = null)
	{
		Request(Util.mkargs("guildPointReward"), cb);
	}

	public void doGuildBonusCircleReward(Action<object> cb = null)
	{
		Request(Util.mkargs("guildBonusCircleReward"), cb);
	}
	public void doStudentCouncilFirstReward(Action<object> cb = null)
	{
		// Sends the same guildBonusCircleReward command as doGuildBonusCircleReward, with an extra
		// argument of 1.
		Request(Util.mkargs("guildBonusCircleReward", 1), cb);
	}

	public void doGuildNotice(string notice, Action<object> cb = null)
	{
		Request(Util.mkargs("guildNotice", notice), (err) => {
			if(err == null){
				// The new notice is written only to the detail cache; guildInfoShorts is left
				// unchanged.
				var uidGuild = user.uidGuild;
				if(guildInfoDetails.ContainsKey(uidGuild)){
					guildInfoDetails[uidGuild].guild.sNotice = notice;
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildLeader(long uidUser, Action<object> cb = null)
	{
		Request(Util.mkargs("guildLeader", uidUser), (err) => {
			if(err == null){
				var uidGuild = user.uidGuild;
				// On success the new leader is looked up among the cached members by uidFriend,
				// and their info becomes the guild's master. If they are not cached, master is
				// unchanged; the warning logs whether the lookup failed.
				if(guildInfoDetails.ContainsKey(uidGuild) && guildInfoDetails[uidGuild].users != null){
					var userInfo = guildInfoDetails[uidGuild].users.Find( (oneGuildFriend) => {return oneGuildFriend.info.uidFriend == uidUser;} );
					Debug.LogWarning(userInfo==null);
					if(userInfo != null){
						guildInfoDetails[uidGuild].guild.master = userInfo.info;
					}
				}
			}
			if(cb != null) cb(err);
		} );
	}

	public void doGuildSetGreeting(string guildGreetingText, Action<object> cb = null)
	{
		Request(Util.mkargs("guildGreeting", guildGreetingText), cb);
	}

	public void doGuildManager(long uid, Action<object> cb = null)
	{
		Request(Util.mkargs("guildManager", uid), cb);
	}

	public void doGuildManagerKickOut(long uid, Action<object> cb = null)
	{
		Request(Util.mkargs("guildManagerKickOut", uid), cb);
	}

	public void doGuildSendMessage(string msg, Action<object> cb = null)
	{
		Request(Util.mkargs("sendGuildMsg", msg), cb);
	}

	void AddGuildUser()
	{
		// Adds the local user to the cached member list of their guild, but only when that guild's
		// detail is cached and no member already has the user's uid. The entry is filled from the
		// user's own fields with iPoint 0, and iMember is raised by one.
		var uidGuild = user.uidGuild;
		if(guildInfoDetails.ContainsKey(uidGuild)){
			var uidUser = user.uidUser;
			var friendIndex = guildInfoDetails[uidGuild].users.FindIndex( (GuildFriend friend) => {return friend.info.uidFriend==uidUser;} );
			if(friendIndex < 0){
				var newgf = new GuildFriend();
				var newf = newgf.info;
				newf.uidFriend = uidUser;
				newf.sName = user.sName;
				newf.iLastLogin = user.iLastLogin;
				newf.sGreeting = user.sGreeting;
				newf.iLV = user.iLV;
				newf.leader.idServant = user.idLeaderServant;
				newf.uidGuild = user.uidGuild;
				newf.iGuildClass = user.iGuildClass;
				newgf.iPoint = 0;
				guildInfoDetails[uidGuild].users.Add( newgf );
				guildInfoDetails[uidGuild].guild.iMember ++;
			}
		}
	}

    void RemoveGuildUser(long uidGuild, long uidUser)
    {
        // Removes the first cached member with this uid and lowers iMember by one. If the guild is
        // not cached or the user is not listed, neither the list nor the count changes.
        if (guildInfoDetails.ContainsKey(uidGuild))
        {
            var index = guildInfoDetails[uidGuild].users.FindIndex((GuildFriend friend) => { return friend.info.uidFriend == uidUser; });
            if (index >= 0)
            {
                guildInfoDetails[uidGuild].users.RemoveAt(index);
                guildInfoDetails[uidGuild].guild.iMember--;
            }
        }
    }

    public string GetSData(string key, Feed feed)
    {
        // Decodes the feed's sData JSON on every call and returns the value stored under key as a
        // string.
        var table = AL.Util.JsonDecode(feed.sData) as System.Collections.IDictionary;
        return table[key].ToString();
    }

    void RefreshGuildNotice(long uidGuild, string notice)
    {
        // Writes the notice only into the detail cache, and only when the guild's entry is
        // present.
        if (guildInfoDetails.ContainsKey(uidGuild))
        {
            guildInfoDetails[uidGuild].guild.sNotice = notice;
        }
    }

    #endregion

    #region new api
    public void doTrophySet(int idTrophyItem, Action<object> cb = null)
    {
        Request(Util.mkargs("trophySet", idTrophyItem), cb);;
    }

    public void doCollectClear(int idCollect, Action<object> cb = null)
    {
        Request(Util.mkargs("collectClear", idCollect), cb);;
    }

	public void doFondForestRefresh(int iType, Action<object> cb = null)
	{
		Request(Util.mkargs("fondForestRefresh", iType), cb);;
	}

	public void doFondForestBomb(int iType, Action<object> cb = null){
		Request(Util.mkargs("fondForestBomb", iType), cb);;
	}

    #endregion

}
