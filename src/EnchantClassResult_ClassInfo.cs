/*
 * Shows one class in the enchant result: its big emblem, class level, special-skill level and the
 * gold cost of the next skill level. Init has no empty state, so it needs a non-null class, and
 * Awake must already have attached the emblem loader.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnchantClassResult_ClassInfo : MonoBehaviour
{
    [SerializeField] private Text m_LvText;
    [SerializeField] private Text m_SkillLvText;
    [SerializeField] private Image ClassThumnailImage;
    [SerializeField] Text goldText;
    private PVPClass m_Class;
    private UIImageEmblemLoader m_Loder;
    private void Awake()
    {
        m_Loder = ClassThumnailImage.GetOrAddComponent<UIImageEmblemLoader>();
    }
    public void Init(PVPClass pvpClass)
    {
        m_Class = pvpClass;
        m_Loder.LoadTexture(pvpClass.ClassTBL, UIImageEmblemLoader.SizeDef.Big);
        m_LvText.text = SUtil.Text(pvpClass.iLV);
        m_SkillLvText.text = SUtil.Text(Datatable.Inst.dtPvPServantSkill[pvpClass.idSpecialSkill].Level);
        goldText.text = SUtil.Text(Datatable.Inst.dtPvPServantSkill[pvpClass.idSpecialSkill].NextLevelUpGoldCost);
    }
}
