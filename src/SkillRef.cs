/// <summary>
/// Holds one skill of a PVPClass by its ID, looks up its table row lazily and exposes the effect
/// type as flags. It also notifies listeners when its reserved state changes and computes skill
/// attack from an actor's stats. Init sets the class and ID and clears the reserved flag; SkillTBL
/// reloads the row whenever the cached one is missing or has a different ID.
/// </summary>
public class SkillRef
{
    private _Datatable.PvPServantSkill m_SkillTBL;
    public _Datatable.PvPServantSkill SkillTBL
    {
        get
        {
            // If the ID is not in the table, TryGetValue leaves the cache null, so the lookup is
            // repeated on every access.
            if(m_SkillTBL == null || m_SkillID != m_SkillTBL.ID)
            {
                Datatable.Inst.dtPvPServantSkill.TryGetValue(m_SkillID, out m_SkillTBL);
            }

            return m_SkillTBL;
        }
    }
    private PVPClass m_Class;
    
    private int m_SkillID;
    private bool m_isReserved;

    public Del.Bool_1 OnReserved;

    public void Init(PVPClass _class, int _skillID)
    {
        m_Class = _class;
        m_isReserved = false;
        m_SkillID = _skillID;
    }
    
    /// <summary>
    /// The three flags compare EffectType with 1, 2 and 3; a row with any other value matches none
    /// of them.
    /// </summary>
    public bool IsPhygicalSkill
    {
        get
        {
            return SkillTBL.EffectType == 1;
        }
    }
    
    public bool IsMagicalSkill
    {
        get
        {
            return SkillTBL.EffectType == 2;
        }
    }
    
    public bool IsHealSkill
    {
        get
        {
            return SkillTBL.EffectType == 3;
        }
    }
    
    public bool IsReserved
    {
        set
        {
            // Listeners run before the field changes, so reading IsReserved inside the callback
            // still returns the old value.
            if(OnReserved != null)
                OnReserved(value);

            m_isReserved = value;
        }

        get
        {
            return m_isReserved;
        }
    }

    public PVPClass Class
    {
        get
        {
            return m_Class;
        }
    }

    /// <summary>
    /// Each coefficient product is truncated toward zero on its own before the parts are added.
    /// With Ph_Skill_Atk 50, Ph_Atk 120 × 1.5, Mg_Skill_Atk 0 and Mg_Atk 80 × 0.25, the result is
    /// 50 + 180 + 0 + 20 = 250.
    /// </summary>
    public int Skill_Atk(PVPActor _actor)
    {
        // 공격력 계산: 스킬공격력 + (기본공격력(물리/마법) * 스킬상수(물리/마법))
        int skillAtk = SkillTBL.Ph_Skill_Atk + (int)(_actor.Ph_Atk * SkillTBL.Ph_Atk_Coeff) + (SkillTBL.Mg_Skill_Atk + (int)(_actor.Mg_Atk * SkillTBL.Mg_Atk_Coeff));

        return skillAtk;
    }
    
}
