/*
 * Derives a PvP servant's combat stats, battle power, action points and display strings from
 * data-table rows found through its inherited ids. Each table getter caches its row and looks it
 * up again only when the cache is empty or the row's key no longer matches, so changes to
 * idServant, iLV or the class uid show up on the next read. The stat rows are keyed through
 * AlterServantTBL. Each stat adds the base row, the level row times iLV and the matching stat of
 * Class.
 */
using UnityEngine;

public class PVPActor : LSHandler.AlterSidian
{
	private _Datatable.PvPServantInfo m_AlterServantTBL = null;
	private _Datatable.PvPServantStat m_BaseStatTBL = null;
	private _Datatable.PvPServantStat m_LevelStatTBL = null;

	private _Datatable.PvPServantLV m_NextLevelRequreTBL = null;
	private __Datatable.Servant m_ServantTBL = null;
	private PVPClass m_Class = null;

	public __Datatable.Servant ServantTBL
	{
		get
		{
			if (m_ServantTBL == null || this.idServant != m_ServantTBL.ID)
			{
				Datatable.Inst.dtServant.TryGetValue(this.idServant, out this.m_ServantTBL);
			}
			return m_ServantTBL;
		}
	}

	public _Datatable.PvPServantLV NexLevelRequreTBL
	{
		get {
			// At max level a cached row is kept even if iLV changes, so the last row looked up
			// before the cap is returned. The row is keyed by the current level.
			if (this.m_NextLevelRequreTBL == null || (!isMaxLevel && this.iLV != this.m_NextLevelRequreTBL.LV))
			{
				Datatable.Inst.dtPvPServantLV.TryGetValue(this.iLV, out m_NextLevelRequreTBL);
			}
			return this.m_NextLevelRequreTBL;
		}
	}

	public _Datatable.PvPServantInfo AlterServantTBL
	{
		get {
			if (this.m_AlterServantTBL == null || this.idServant != m_AlterServantTBL.ServantID)
			{
				Datatable.Inst.dtPvPServantInfo.TryGetValue(this.idServant, out m_AlterServantTBL);
			}
			return this.m_AlterServantTBL;
		}
	}

	public _Datatable.PvPServantStat BaseStatTBL
	{
		get {
			// The condition reads AlterServantTBL, so the servant info row is resolved before its
			// CharStatBaseID picks the stat row.
			if ( this.m_BaseStatTBL == null || m_BaseStatTBL.ID != AlterServantTBL.CharStatBaseID)
			{
				Datatable.Inst.dtPvPServantStat.TryGetValue(AlterServantTBL.CharStatBaseID, out m_BaseStatTBL);
			}
			return this.m_BaseStatTBL;
		}
	}

	public _Datatable.PvPServantStat LevelStatTBL
	{
		get {
			if (this.m_LevelStatTBL == null || AlterServantTBL.CharStatUpID != this.m_LevelStatTBL.ID)
			{
				Datatable.Inst.dtPvPServantStat.TryGetValue(AlterServantTBL.CharStatUpID, out m_LevelStatTBL);
			}
			return this.m_LevelStatTBL;
		}
	}

	public PVPClass Class
	{
		get {
			if (this.m_Class == null || this.uidAlterSidianClass != this.m_Class.uidAlterSidianClass)
			{
				// A uid of 0 builds a new class object with the basic class id, which is not added
				// to m_PvpData. Any other uid is looked up among the stored classes.
				if (this.uidAlterSidianClass == 0)
				{
					this.m_Class = new PVPClass();
					this.m_Class.idClass = PvPSetting.Inst.PvPServantClass_Basic;
				}
				else
				{
					this.m_PvpData.m_AlterSidianClasses.TryGetValue(this.uidAlterSidianClass, out this.m_Class);
				}
			}
			return this.m_Class;
		}
	}

	public SkillRef NormalSkill
	{
		get
		{
			return Class.NormalSkill;   
		}
	}
	   
	public SkillRef SpecialSkill
	{
		get
		{
			return Class.SpecialSkill;   
		}
	}

	public int BP
	{
		get {
			// Each term is truncated to int before summing, so fractions are lost per stat; e.g. a
			// rate of 0.5 × Ph_Atk 25 adds 12. The skill term counts only when Class has a special
			// skill, which the basic class never has.
			int result = (int)(PvPSetting.Inst.BP_Rate_Atk_Spd * Atk_Spd) + 
						 (int)(PvPSetting.Inst.BP_Rate_Luk * Luk) + 
						 (int)(PvPSetting.Inst.BP_Rate_Hit_Rate * (float)Hit_Rate) + 
						 (int)(PvPSetting.Inst.BP_Rate_Dg_Rate * (float)Dg_Rate) + 
						 (int)(PvPSetting.Inst.BP_Rate_Ph_Atk * Ph_Atk) + 
						 (int)(PvPSetting.Inst.BP_Rate_Mg_Atk * Mg_Atk) + 
						 (int)(PvPSetting.Inst.BP_Rate_Ph_Def * Ph_Def) + 
						 (int)(PvPSetting.Inst.BP_Rate_Mg_Def * Mg_Def) + 
						 (int)(PvPSetting.Inst.BP_Rate_HP * HP) + 
						 (int)(SpecialSkill != null ? (PvPSetting.Inst.BP_Rate_SpecialSkill_Atk * SpecialSkill.Skill_Atk(this)) : 0f);
			return result;
		}
	}

	/**
	 * @brief AP는 동기화 필요시 체크
	 */
	public int AP
	{
		get 
		{
			// When the last sync is older than the server's current day offset, full AP is
			// reported without changing iAP.
			if (this.iAPSync < LSHandler.Inst.serverOffsetTimeDay)
			{
				return AP_MAX;
			}
			return this.iAP;
		}
	}

	public int AP_MAX
	{
		get {
			// AP max rises by the step once per full interval of levels, using integer division.
			// E.g. base 5, step 1, interval 10 and level 25 give 5 + 1 × 2 = 7. The interval must
			// not be 0, since integer division by zero throws.
			return PvPSetting.Inst.PvPServant_Ap_Max_Base + PvPSetting.Inst.PvPServant_Ap_Max_Up * (this.iLV / PvPSetting.Inst.PvPServant_Ap_Max_Up_Level);
		}
	}

	public string APText
	{
		get {
			// Zero AP is shown in red; every other amount uses the orange color.
			if ( this.AP == 0 )
			{
				return SUtil.Format("<color=#FF0000>{0}</color> / {1}", AP, AP_MAX);
			}
			else if ( this.AP >= this.AP_MAX )
			{
				return SUtil.Format("<color=#ff6c00>{0}</color> / {1}", AP, AP_MAX );
			}
			else
			{
				return SUtil.Format("<color=#ff6c00>{0}</color> / {1}", AP, AP_MAX );
			}
		}
	}

    public int CARD_MAX
    {
        get { return NexLevelRequreTBL.ReqCardCount; }
    }

	public bool isMaxLevel
	{
		get {
			return this.iLV >= PvPSetting.Inst.PvPServant_Level_Max;
		}
	}

    public string CardCountText
    {
        get 
        {
			// The max-level check comes first, so CARD_MAX is not read at the cap. Otherwise zero
			// cards show red, and a count at or above CARD_MAX shows green.
			if( this.isMaxLevel )
			{
				return SUtil.Format("Max");
			}
			else if ( this.iCount == 0 )
            {
                return SUtil.Format("<color=#FF0000>{0}</color>/{1}", this.iCount, CARD_MAX);
            }
            else if (this.iCount >= CARD_MAX)
            {
                return SUtil.Format("<color=#56DD40FF>{0}</color>/{1}", this.iCount, CARD_MAX);
            }
            else
            {
                return SUtil.Format("{0}/{1}", this.iCount, CARD_MAX);
            }
        }
    }

	public int Atk_Spd
	{
		get {
			return this.BaseStatTBL.Atk_Spd + this.LevelStatTBL.Atk_Spd * iLV + this.Class.Atk_Spd;
		}
	}

	public int Luk
	{
		get {
			return this.BaseStatTBL.Luk + this.LevelStatTBL.Luk * iLV + this.Class.Luk;
		}
	}
	public double Hit_Rate
	{
		get {
			return this.BaseStatTBL.Hit_Rate + this.LevelStatTBL.Hit_Rate * iLV + this.Class.Hit_Rate;
		}
	}
	public double Dg_Rate
	{
		get {
			return this.BaseStatTBL.Dg_Rate + this.LevelStatTBL.Dg_Rate * iLV + this.Class.Dg_Rate;
		}
	}
	public int Ph_Atk
	{
		get {
			return this.BaseStatTBL.Ph_Atk + this.LevelStatTBL.Ph_Atk * iLV + this.Class.Ph_Atk;
		}
	}
	public int Mg_Atk
	{
		get {
			return this.BaseStatTBL.Mg_Atk + this.LevelStatTBL.Mg_Atk * iLV + this.Class.Mg_Atk;
		}
	}
	public int Ph_Def
	{
		get {
			return this.BaseStatTBL.Ph_Def + this.LevelStatTBL.Ph_Def * iLV + this.Class.Ph_Def;
		}
	}
	public int Mg_Def
	{
		get {
			return this.BaseStatTBL.Mg_Def + this.LevelStatTBL.Mg_Def * iLV + this.Class.Mg_Def;
		}
	}
	public int HP
	{
		get {
			return this.BaseStatTBL.HP + this.LevelStatTBL.HP * iLV + this.Class.HP;
		}
	}
}
