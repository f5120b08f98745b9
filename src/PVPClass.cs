/*
 * Resolves a servant class's table rows and skills from its inherited idClass and iLV. Each is
 * cached and refreshed when the key it was built from changes. Class stats are the base row plus
 * the level row times the class level, and PVPActor adds them onto the servant's own stats. The
 * special skill is withheld for the basic class.
 */
using static _Datatable;

public class PVPClass : LSHandler.AlterSidianClass
{
	private PvPServantClass     m_ClassTBL = null;

	private PvPServantStat      m_LevelStatTBL = null;
	private PvPServantStat      m_BaseStatTBL = null;

	private SkillRef       m_NormalSkill = null;
	private SkillRef       m_SpecialSkill = null;

	public PvPServantStat BaseStatTBL
	{
		get
		{
			// Reads ClassTBL, so the class row is resolved first; its ClassStatBaseID then picks
			// the stat row.
			if (m_BaseStatTBL == null || m_BaseStatTBL.ID != ClassTBL.ClassStatBaseID)
			{
				Datatable.Inst.dtPvPServantStat.TryGetValue(ClassTBL.ClassStatBaseID, out m_BaseStatTBL);
			}
			return m_BaseStatTBL;
		}
	}

	public PvPServantStat LevelStatTBL
	{
		get
		{
			if (m_LevelStatTBL == null || m_LevelStatTBL.ID != ClassTBL.ClassStatUpID)
			{
				Datatable.Inst.dtPvPServantStat.TryGetValue(ClassTBL.ClassStatUpID, out m_LevelStatTBL);
			}
			return m_LevelStatTBL;
		}
	}

	public PvPServantClass ClassTBL
	{
		get
		{
			if (m_ClassTBL == null || idClass != m_ClassTBL.ID)
			{
				Datatable.Inst.dtPvPServantClass.TryGetValue(idClass, out m_ClassTBL);
			}
			return m_ClassTBL;
		}
	}

	public int Level
	{
		get
		{
			return iLV;
		}
	}
	
	public SkillRef NormalSkill
	{
		get {
			// A new SkillRef is built and initialized whenever the class row's basic skill id
			// differs from the cached skill's row id, so a changed idClass swaps the skill on the
			// next read.
			if (this.m_NormalSkill == null || ClassTBL.BasicSkillID != this.m_NormalSkill.SkillTBL.ID)
			{
				this.m_NormalSkill = new SkillRef();
				this.m_NormalSkill.Init(this, this.ClassTBL.BasicSkillID);
			}
			return this.m_NormalSkill;
		}
	}

	public SkillRef SpecialSkill
	{
		get 
		{
			// The basic class returns null here; PVPActor.BP relies on that null to drop its skill
			// term.
			if (idClass == PvPSetting.Inst.PvPServantClass_Basic)
			{
				return null;
			}

			if (this.m_SpecialSkill == null || idSpecialSkill != m_SpecialSkill.SkillTBL.ID)
			{
				this.m_SpecialSkill = new SkillRef();
				this.m_SpecialSkill.Init(this, this.idSpecialSkill);
			}
			return this.m_SpecialSkill;
		}
	}

	public string GradeText
	{
		get 
		{
			// IV 5 down to 1 maps to S down to D; any other value shows "NoN".
			switch (ClassTBL.IV)
			{
				case 5:
					return "S";
				case 4:
					return "A";
				case 3:
					return "B";
				case 2:
					return "C";
				case 1:
					return "D";
				default:
					return "NoN";
			}
		}
	}
	
	public int Atk_Spd
	{
		get {
			return BaseStatTBL.Atk_Spd + LevelStatTBL.Atk_Spd * Level;
		}
	}
	
	public int Luk
	{
		get {
			return BaseStatTBL.Luk + LevelStatTBL.Luk * Level;
		}
	}
	public double Hit_Rate
	{
		get {
			return BaseStatTBL.Hit_Rate + LevelStatTBL.Hit_Rate * Level;
		}
	}
	public double Dg_Rate
	{
		get {
			return BaseStatTBL.Dg_Rate + LevelStatTBL.Dg_Rate * Level;
		}
	}
	public int Ph_Atk
	{
		get {
			return BaseStatTBL.Ph_Atk + LevelStatTBL.Ph_Atk * Level;
		}
	}
	public int Mg_Atk
	{
		get {
			return BaseStatTBL.Mg_Atk + LevelStatTBL.Mg_Atk * Level;
		}
	}
	public int Ph_Def
	{
		get {
			return BaseStatTBL.Ph_Def + LevelStatTBL.Ph_Def * Level;
		}
	}
	public int Mg_Def
	{
		get {
			return BaseStatTBL.Mg_Def + LevelStatTBL.Mg_Def * Level;
		}
	}
	public int HP
	{
		get {
			return BaseStatTBL.HP + LevelStatTBL.HP * Level;
		}
	}
}
