/*
 * Holds client-side PVP records built from network data, plus a check on whether a referenced deck
 * can start a battle. Most record types derive from PVPNetElement, which keeps a back-reference to
 * the PVPRefereceData set by Init. The ranking types derive from NetElement directly and carry no
 * such reference. PVPRankData pairs one ranking snapshot with reference data per long key.
 */
using AL;
using System.Collections.Generic;

public partial class LSHandler
{
	public partial class PVPRefereceData
	{
		/// <summary>
		/// Collects the first deck's entries through GetNotZero into a pooled list, then decides by
		/// side. An enemy needs iBattle equal to 0 on its entry and at least one collected servant.
		/// The player's side defers to GameExtend.IsBattleEnableActors. m_DecInfos must have an
		/// element at index 0.
		/// </summary>
		public bool IsBattleEnable ()
		{
			var equipServants = ListPool<int>.Get();
			m_DecInfos [0].Deck.GetNotZero (ref equipServants);

			if (isEnemy)
			{
				var enemyResult = m_AlterSidianEnemys [uidAlterSidianEnemy].iBattle == 0 &&
				       equipServants.Count > 0;
				// Both branches return the list to the pool before returning, so nothing may keep
				// a reference to it past this point.
				ListPoolHelper.ReleasePoolList (equipServants);
				return enemyResult;
			} else
			{
				var result = GameExtend.IsBattleEnableActors (m_AlterSidians, equipServants);
				ListPoolHelper.ReleasePoolList (equipServants);
				return result;
			}
		}
	}


	#region LocalData

	public class PVPNetElement : NetElement
	{
		/// <summary>
		/// Null until Init is called; PVPData only returns it.
		/// </summary>
		protected PVPRefereceData m_PvpData;

		public PVPRefereceData PVPData
		{
			get
			{
				return m_PvpData;
			}
		}

		/// <summary>
		/// Stores the reference as given and replaces any earlier one.
		/// </summary>
		public void Init (PVPRefereceData refData)
		{
			m_PvpData = refData;
		}
	}

	/// <summary>
	/// 대리석 인스턴스
	/// </summary>
	public class AlterSidian : PVPNetElement
	{
		public int iAlter;
		public int iCount;
		public int iLV;

		public int iAP;
		public int idServant;
		public long uidAlterSidian;
		public long uidAlterSidianClass;
		public long uidUser;
		public long iAPSync;
	}
	/// <summary>
	/// 대리석 클래스
	/// </summary>
	public class AlterSidianClass : PVPNetElement
	{
		public int iEXP;
		public int iEnchantLV;
		public int iEnchantMileage;
		public int iLV;
		public int idBasicSkill;
		public int idClass;
		public int idServant;
		public int idSpecialSkill;
		public long uidAlterSidianClass;
		public long uidUser;
	}

	public class DeckInfo : PVPNetElement
	{
		public int iKey;
		public long uidAlterSidianDeck;
		public int iBP;
		public string sDeck;
	}

	/// <summary>
	/// 아레나용 유저 정보
	/// </summary>
	public class AlterSidianEnemy : PVPNetElement
	{
		public long uidUser;
		public string sData;
		public long iDate;
		public string sType;
		/// <summary>
		/// Read by IsBattleEnable, where any value other than 0 makes the enemy unavailable for
		/// battle.
		/// </summary>
		public int iBattle;

		public long uidAlterSidianEnemy;
	}
	/// <summary>
	/// 아레나 랭킹
	/// </summary>
	public class AlterSidianRP : NetElement
	{
		public int iBattleCount;
		public long iDate;
		public int iLose;
		public int iReward;
		public int iScore;
		public int iWin;
		public long uidAlterSidianRP;
		public long uidUser;
	}

	#endregion

	#region RemoteData

	#region constants

	/// <summary>
	/// Values are fixed explicitly, so adding or reordering members does not shift existing ones.
	/// </summary>
	public enum EnemyRefreshType
	{
		none = 0,
		free = 1,
		DarkCrystal = 2,
		Season = 3,
		First = 4,
	}

	#endregion

	/// <summary>
	/// 아레나용 Rank 정보
	/// </summary>
	public class AlterSidianRPRankInfo : NetElement
	{
		public int first;
		public long season;
		public bool more;
		/// <summary>
		/// Starts as an empty list rather than null, so callers can iterate it before any data is
		/// filled in.
		/// </summary>
		public List<_PVPRank> ranks = new List<_PVPRank> ();

		public class _PVPRank : NetElement
		{
			public int rank;
			public long score;
			public long user;
			public int win;
			public int lose;
			public int battleCount;
		}
	}
	#endregion

	public class PVPRankData
	{
		public AlterSidianRPRankInfo rankInfo = new AlterSidianRPRankInfo ();
		/// <summary>
		/// Both fields are created up front, so a new PVPRankData never holds null members.
		/// </summary>
		public Dictionary<long, PVPRefereceData> rankRefDatas = new Dictionary<long, PVPRefereceData> ();
	}
}
