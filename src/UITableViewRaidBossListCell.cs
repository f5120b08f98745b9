/*
 * Fills one raid boss list row from a battle feed: boss thumbnail, cost and level, the summoning
 * user, a countdown that ticks every second, a participant count, the boss health gauge and up to
 * three buff servant slots. SetData drives everything and stores the feed and its uidFeed, which
 * UpdateTimeLabel and SetHP read later, so it must run before either. Some values come from typed
 * FeedBattle fields and others from keys in the feed's JSON sData. GetSData reads those keys and
 * turns any failure into "0".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AL;

public class UITableViewRaidBossListCell : UITableViewCell
{
	[SerializeField] private ServantThumbnail leaderThumbnail;
	[SerializeField] private EnemyThumbnail raidBossThumbnail;
	[SerializeField] private UILabel mpCountLabel;
	[SerializeField] private UILabel lvCountLabel;
	[SerializeField] private ServantThumbnailSmall attributeBuffServantThumbnail1;
	[SerializeField] private ServantThumbnailSmall attributeBuffServantThumbnail2;
	[SerializeField] private ServantThumbnailSmall attributeBuffServantThumbnail3;
	[SerializeField] private GameObject hpObject;
	[SerializeField] private Gauge hpGauge;
	[SerializeField] private UIImageLabel currentHPLabel;
	[SerializeField] private UIImageLabel maxHPLabel;
	[SerializeField] private UILabel leftTimeImageLabel;
	[SerializeField] private UIImageLabel currentPartImageLabel;
	[SerializeField] private UIImageLabel maxPartImageLabel;
	[SerializeField] private UILabel summonUserName;
	[SerializeField] private UIImageView MultiplePointImageView; // 클럽 포인트 배율 이미지

	private static Color yellow = Color.yellow;
	private static Color red = Color.red;

	LSHandler.FeedBattle _feedBattle;
	public string maxCountText = string.Empty;
	protected long _expireTime;
	private long _uidFeed;

    public void SetData(LSHandler.Feed feed)
	{
		// The feed must be a FeedBattle; otherwise the as-cast gives null and the field reads
		// below throw.
		_feedBattle = feed as LSHandler.FeedBattle;

		// Shown after the participant count, e.g. "/30" when RaidBattleAvailable is 30.
		maxCountText = "/" + GameSetting.Inst.RaidBattleAvailable.ToString();
		// This string id is used only to match raid table rows in SetAttributeBuffServant; the
		// thumbnail uses the typed idEnemy.
		string enemyId = GetSData("idEnemy", feed);
		raidBossThumbnail.setData(_feedBattle.idEnemy);
		
		string countData = GetSData("iCount", feed);
		int count = 0;
		// A missing or non-numeric iCount leaves count at 0, while the raw text is still shown
		// below.
		int.TryParse(countData, out count);

		mpCountLabel.text = _feedBattle.costMP.ToString();
		lvCountLabel.text = _feedBattle.enemyLevel.ToString();

		// 참전 유저 정보
		int uidMember = 0;
		// A missing key also yields "0", so it lands in the current-user branch.
		string uidMemberData = GetSData("uidMember", feed);
		int.TryParse(uidMemberData, out uidMember);

		_uidFeed = feed.uidFeed;

		if (uidMember == 0)
		{
			summonUserName.text = LSHandler.Inst.user.sName;
			leaderThumbnail.setData(LSHandler.Inst.user.idLeaderServant, false, false);
		}
		else
		{
			int idx = 0;
			// Needs a guildInfoDetails entry for the user's guild. If several members match, the
			// last one wins; with no match idx stays 0 and the first member is shown.
			List<LSHandler.GuildFriend> members = LSHandler.Inst.guildInfoDetails[LSHandler.Inst.user.uidGuild].users;
			for (int i = 0; i < members.Count; ++i)
			{
				if (members[i].info.uidFriend == uidMember)
				{
					idx = i;
				}
			}
			summonUserName.text = members[idx].sName;
			leaderThumbnail.setData(members[idx].info.leader.idServant, false, false);
		}

		_expireTime = GetExpireTime();
		// Cancelling first keeps a reused cell from running two timers; the label then updates at
		// once and every second after.
		CancelInvoke("UpdateTimeLabel");
		InvokeRepeating("UpdateTimeLabel", 0f, 1f);

		bool bonusPointEnemy = DatatableManager.CheckClubBonusPoint(_feedBattle.enemyAttribute);

		if (bonusPointEnemy)
		{
			MultiplePointImageView.gameObject.SetActive(true);
		}
		else
		{
			MultiplePointImageView.gameObject.SetActive(false);
		}

		maxPartImageLabel.text = maxCountText;
		currentPartImageLabel.text = countData;

		// Only a count above the limit turns red; a count equal to it stays yellow.
		if (count > GameSetting.Inst.RaidBattleAvailable)
			currentPartImageLabel.backgroundColor = red;
		else
			currentPartImageLabel.backgroundColor = yellow;
		
		SetHP(false);
		SetAttributeBuffServant(enemyId);
	}

	/// <summary>
	/// The second setData argument is true when the player owns no servant of that slot's typeID,
	/// and an id of 0 sets an empty slot. Every raid row with this EnemyID rewrites all three
	/// slots, so the last one wins; with no match the slots keep their earlier data.
	/// </summary>
	void SetAttributeBuffServant(string idEnemy)
	{
		List<int> serventTypeIds = new List<int>();
		
		foreach( var servant in LSHandler.Inst.servants.Keys )
		{
			if(!serventTypeIds.Contains(Datatable.Inst.dtServant[LSHandler.Inst.servants[servant].idServant].typeID) )
				serventTypeIds.Add(Datatable.Inst.dtServant[LSHandler.Inst.servants[servant].idServant].typeID);
		}
		
		//table 에서 id 로 검색
		foreach (var RaidDic in Datatable.Inst.dtRaidList)
		{
			if( RaidDic.Value.EnemyID == idEnemy)
			{
				if(RaidDic.Value.BuffSidian_0_ID != 0)
				{
					attributeBuffServantThumbnail1.setData(RaidDic.Value.BuffSidian_0_ID,
				                                      !serventTypeIds.Contains(Datatable.Inst.dtServant[RaidDic.Value.BuffSidian_0_ID].typeID));
				}
				else
				{
					//버프 슬롯 없는거
					attributeBuffServantThumbnail1.setData(0, false);
				}
				
				
				if(RaidDic.Value.BuffSidian_1_ID != 0)
				{
					attributeBuffServantThumbnail2.setData(RaidDic.Value.BuffSidian_1_ID,
				                                      !serventTypeIds.Contains(Datatable.Inst.dtServant[RaidDic.Value.BuffSidian_1_ID].typeID));
				}
				else
				{
					//버프 슬롯 없는거
					attributeBuffServantThumbnail2.setData(0, false);
				}
				if(RaidDic.Value.BuffSidian_2_ID != 0)
				{
					attributeBuffServantThumbnail3.setData(RaidDic.Value.BuffSidian_2_ID,
					                                      !serventTypeIds.Contains(Datatable.Inst.dtServant[RaidDic.Value.BuffSidian_2_ID].typeID));
				}
				else
				{
					//버프 슬롯 없는거
					attributeBuffServantThumbnail3.setData(0, false);
				}
			}
		}
		
	}
	
	public void SetNolimited()
	{
		CancelInvoke("UpdateTimeLabel");
		leftTimeImageLabel.text = "00:00:00";
	}

	/// <summary>
	/// A feed that is gone falls back to the server time, which makes the remaining time zero.
	/// </summary>
	protected virtual long GetExpireTime() { 

		if(!LSHandler.Inst.feeds.ContainsKey(_uidFeed))
			return LSHandler.Inst.serverTime;
		else
			return LSHandler.Inst.feeds[_uidFeed].iExpire;
	}
	
	protected void UpdateTimeLabel()
	{
		_expireTime = GetExpireTime();
		// An expire time of 0 means no limit, so the timer stops.
		if (_expireTime == 0)
		{
			SetNolimited();
			return;
		}
		// Times are in milliseconds, and negative remainders clamp to 0. For example, 3,725,000 ms
		// gives 3725 s, shown as 01:02:05; hours are not wrapped, so 90000 s shows 25:00:00.
		long time = (long)Mathf.Max(0, _expireTime - LSHandler.Inst.serverTime);
		time /= 1000;
		long hour = (time) / 3600;
		long minute = time % (3600) / 60;
		long second = time % 60;
		leftTimeImageLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
	}
	
	void SetHP(bool isAnimation)
	{
		if(_feedBattle.iState == (byte)LSDefine.FeedState.Failed)
		{
			hpObject.gameObject.SetActive(false);
			return;
		}
		hpObject.gameObject.SetActive(true);
		
		hpGauge.maxValue = _feedBattle.enemyMaxHP;
		maxHPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("/ {0}", _feedBattle.enemyMaxHP);
		
		int hp = Mathf.Max(_feedBattle.enemyCurrentHP, 0);
		if (isAnimation)
		{
			hpGauge.ChangeCurrentValueAnimation(0.3f, hp);
			// The animation starts from the number currently on the label, so that text must parse
			// as an int.
			currentHPLabel.ChangeNumberAnimation(0.3f, int.Parse(currentHPLabel.text), hp, null);
		}
		else
		{
			// Running animations are stopped first so they cannot overwrite the values set next.
			hpGauge.StopAnimation();
			currentHPLabel.StopAllAnimation(true);
			hpGauge.currentValue = hp;
			currentHPLabel.text = hp.ToString();
		}
	}
	
	string GetSData(string key, LSHandler.Feed feed)
	{
		try
		{
			// sData is decoded again on every call; bad JSON, a missing key or a null value all
			// fall into the catch.
			return (AL.Util.JsonDecode(feed.sData) as IDictionary)[key].ToString();
		}
		catch
		{
			return "0";
		}
	}
}
