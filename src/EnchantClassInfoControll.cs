/*
 * Fills the enchant panel with a class's name, EXP progress, level, enchant mileage, emblem and
 * nine stats. The data comes either from a servant's current class or from a bare class. The two
 * Init overloads write the same fields in the same way, with two differences. Only the servant
 * form sets the name text. The mileage row key is built from the servant in one overload and from
 * the class in the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnchantClassInfoControll : MonoBehaviour
{
    [SerializeField] STText m_NameText;
    [SerializeField] SliderController m_CardCountSlider;
    [SerializeField] STText m_ClassText;
    [SerializeField] STText m_ClassLvText;
    [SerializeField] STText m_Enchant_Mileage_Text;
    [SerializeField] AlterSidianClassThumnail classThumnail;

    [SerializeField] STText m_ValueText_HP;
    [SerializeField] STText m_ValueText_Ph_Atk;
    [SerializeField] STText m_ValueText_Mg_Atk;
    [SerializeField] STText m_ValueText_Ph_Def;
    [SerializeField] STText m_ValueText_Mg_Def;
    [SerializeField] STText m_ValueText_Hit_Rate;
    [SerializeField] STText m_ValueText_Dg_Rate;
    [SerializeField] STText m_ValueText_Atk_Spd;
    [SerializeField] STText m_ValueText_Luk;

    /// <summary>
    /// Mileage is shown as current over maximum, for example 30/100.
    /// </summary>
    string mileage_text_fomat = "{0}/{1}";
  
    public void Init(PVPActor _actor)
    {
        m_NameText.text = _actor.ServantTBL.Name;
        m_CardCountSlider.SetData(_actor.Class.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_actor.Class)].PriceDarkEther);
        m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_actor.Class.ClassTBL.Name, _actor.Class.iEnchantLV);
        m_ClassLvText.text = SUtil.Text(_actor.Class.Level);
        // The maximum comes from the enchant-level table row whose key is built from the servant,
        // not from the class.
        m_Enchant_Mileage_Text.text = LSUIHandler.Inst.StringBuilderAppendFormat(mileage_text_fomat, _actor.Class.iEnchantMileage,Datatable.Inst.dtPvPServantClassEnchantLV[DarkBravatiaHelper.GetEnchantClassKeyId(_actor)].MileageMax);

        // The thumbnail hides itself when the servant's class is the basic class.
        classThumnail.SetData(_actor);

        // Each stat is formatted with SUtil.Text, the same formatter used for the levels.
        m_ValueText_HP.text = SUtil.Text(_actor.Class.HP);
        m_ValueText_Ph_Atk.text = SUtil.Text(_actor.Class.Ph_Atk);
        m_ValueText_Mg_Atk.text = SUtil.Text(_actor.Class.Mg_Atk);
        m_ValueText_Ph_Def.text = SUtil.Text(_actor.Class.Ph_Def);
        m_ValueText_Mg_Def.text = SUtil.Text(_actor.Class.Mg_Def);
        m_ValueText_Hit_Rate.text = SUtil.Text(_actor.Class.Hit_Rate);
        m_ValueText_Dg_Rate.text = SUtil.Text(_actor.Class.Dg_Rate);
        m_ValueText_Atk_Spd.text = SUtil.Text(_actor.Class.Atk_Spd);
        m_ValueText_Luk.text = SUtil.Text(_actor.Class.Luk);
    }

    /// <summary>
    /// The name text is left as it was, so a panel reused after the servant form still shows that
    /// servant's name.
    /// </summary>
    public void Init(PVPClass _class )
    {
        // Progress is the class EXP against the dark-ether price in the class's level row.
        m_CardCountSlider.SetData(_class.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_class)].PriceDarkEther);
        m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_class.ClassTBL.Name, _class.iEnchantLV);
        m_ClassLvText.text = SUtil.Text(_class.Level);
        m_Enchant_Mileage_Text.text = LSUIHandler.Inst.StringBuilderAppendFormat(mileage_text_fomat, _class.iEnchantMileage, Datatable.Inst.dtPvPServantClassEnchantLV[DarkBravatiaHelper.GetEnchantClassKeyId(_class)].MileageMax);

        classThumnail.SetData(_class);

        m_ValueText_HP.text = SUtil.Text(_class.HP);
        m_ValueText_Ph_Atk.text = SUtil.Text(_class.Ph_Atk);
        m_ValueText_Mg_Atk.text = SUtil.Text(_class.Mg_Atk);
        m_ValueText_Ph_Def.text = SUtil.Text(_class.Ph_Def);
        m_ValueText_Mg_Def.text = SUtil.Text(_class.Mg_Def);
        m_ValueText_Hit_Rate.text = SUtil.Text(_class.Hit_Rate);
        m_ValueText_Dg_Rate.text = SUtil.Text(_class.Dg_Rate);
        m_ValueText_Atk_Spd.text = SUtil.Text(_class.Atk_Spd);
        m_ValueText_Luk.text = SUtil.Text(_class.Luk);
    }
}
