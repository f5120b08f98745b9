/*
 * Fills the servant management panel in one pass. It sets the name and level, class EXP progress,
 * class name and level, nine class stats, the portrait and the small emblem. It then fills the
 * special-skill block and the amount still needed for the next class level. All skill values come
 * from the skill table row for the class's special skill id. The level-up amount is shown only
 * when the class's group is a key in the class-level table.
 */
using UnityEngine;
using UnityEngine.UI;
public class ManageClassInfoControll : MonoBehaviour
{
    [SerializeField] STText m_NameText;
    [SerializeField] STText m_LvText;
    [SerializeField] SliderController m_CardCountSlider;
    [SerializeField] STText m_ClassText;
    [SerializeField] STText m_ClassLvText;

    [SerializeField] STText m_ValueText_HP;
    [SerializeField] STText m_ValueText_Ph_Atk;
    [SerializeField] STText m_ValueText_Mg_Atk;
    [SerializeField] STText m_ValueText_Ph_Def;
    [SerializeField] STText m_ValueText_Mg_Def;
    [SerializeField] STText m_ValueText_Hit_Rate;
    [SerializeField] STText m_ValueText_Dg_Rate;
    [SerializeField] STText m_ValueText_Atk_Spd;
    [SerializeField] STText m_ValueText_Luk;

    [SerializeField] STText m_SkillUp_Price_Gold;
    [SerializeField] STText m_ClassLevelUp_Price_Gold;

    [SerializeField] AlterServantThumnail altersidianThumnail;
    [SerializeField] PvpTumbnailFrameUI pvpTumnailFrameUI;
    [SerializeField] UIImageEmblemLoader m_EmblemLoader;
    [SerializeField] STText skill_title_text;
    [SerializeField] STText skill_desc_text;
    [SerializeField] HelpPopup helpPopup;
    private PVPActor m_actor;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(PVPActor _actor)
    {
        m_actor = _actor;
        m_NameText.text = _actor.ServantTBL.Name;
        m_LvText.text = SUtil.Text(_actor.iLV);
        // Class progress is the EXP against the dark-ether price of the class's level row.
        m_CardCountSlider.SetData(_actor.Class.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_actor.Class)].PriceDarkEther);
        m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_actor.Class.ClassTBL.Name, _actor.Class.iEnchantLV);
        m_ClassLvText.text = SUtil.Text(_actor.Class.Level);

        m_ValueText_HP.text = SUtil.Text(_actor.Class.HP);
        m_ValueText_Ph_Atk.text = SUtil.Text(_actor.Class.Ph_Atk);
        m_ValueText_Mg_Atk.text = SUtil.Text(_actor.Class.Mg_Atk);
        m_ValueText_Ph_Def.text = SUtil.Text(_actor.Class.Ph_Def);
        m_ValueText_Mg_Def.text = SUtil.Text(_actor.Class.Mg_Def);
        m_ValueText_Hit_Rate.text = SUtil.Text(_actor.Class.Hit_Rate);
        m_ValueText_Dg_Rate.text = SUtil.Text(_actor.Class.Dg_Rate);
        m_ValueText_Atk_Spd.text = SUtil.Text(_actor.Class.Atk_Spd);
        m_ValueText_Luk.text = SUtil.Text(_actor.Class.Luk);

        pvpTumnailFrameUI.TumbnailImage.gameObject.SetActive(true);
        pvpTumnailFrameUI.Init(_actor);
        pvpTumnailFrameUI.LoadTextures();

        m_EmblemLoader.gameObject.SetActive(true);
        m_EmblemLoader.LoadTexture(_actor.Class.ClassTBL, UIImageEmblemLoader.SizeDef.Small);

        // A zero SpecialSkillID in the class table means no skill: the title and description are
        // blanked and the upgrade cost reads 0.
        if (_actor.Class.ClassTBL.SpecialSkillID != 0)
        {
            m_SkillUp_Price_Gold.text = Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].NextLevelUpGoldCost.ToString();
            // When EffectType is 1, the physical attack coefficient goes into the description
            // format; any other value uses the magical one. The coefficient is scaled by 100, so
            // 1.5 shows as 150.
            if (Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].EffectType == 1)
            {
                skill_desc_text.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Desc, Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Ph_Atk_Coeff * 100d);
            }
            else
            {
                skill_desc_text.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Desc, Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Mg_Atk_Coeff * 100d);
            }
            // The title format takes the skill name and its level.
            skill_title_text.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.ALTERSIDIAN_SKILL_LEVEL_FOMAT, Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Name, Datatable.Inst.dtPvPServantSkill[_actor.Class.idSpecialSkill].Level);
        }
        else
        {
            skill_title_text.text = string.Empty;
            skill_desc_text.text = string.Empty;
            m_SkillUp_Price_Gold.text = "0";
        }

        // The level-up amount appears only if the class group is a key in the class-level table;
        // otherwise the label is hidden.
        if (Datatable.Inst.dtPvPServantClassLV.ContainsKey(Datatable.Inst.dtPvPServantClass[_actor.Class.idClass].Group))
        {
            // The amount is the level row's dark-ether price minus the class EXP; a price of 50
            // with 20 EXP shows 30.
            int quarterCount = Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_actor)].PriceDarkEther - _actor.Class.iEXP;
            if (quarterCount >= 0)
            {
                m_ClassLevelUp_Price_Gold.gameObject.SetActive(true);
                m_ClassLevelUp_Price_Gold.text = quarterCount.ToString();
            }
            else
            {
                // When the EXP is already past the price, the label shows 0 and its visibility is
                // left as it was.
                m_ClassLevelUp_Price_Gold.text = "0";
            }
        }
        else
        {
            m_ClassLevelUp_Price_Gold.gameObject.SetActive(false);
        }
    }
    public void ShowHelpPopup(STButton button)
    {
    }
}
