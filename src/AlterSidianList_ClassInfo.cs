/*
 * Shows a class's big emblem, level, special-skill level and EXP progress, or an empty state for
 * null. The emblem loader is attached in Awake and reused by every Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlterSidianList_ClassInfo : MonoBehaviour
{
    [SerializeField] private List<Sprite> m_PlaceSprites;
    [SerializeField] private Image m_PlaceNumberImage;
    [SerializeField] private Text m_LvText;
    [SerializeField] private Text m_SkillLvText;
    [SerializeField] private Image ClassThumnailImage;
    [SerializeField] private GameObject m_ShowGroup;
    [SerializeField] SliderController classExpSlider;
    private PVPClass m_Class;
    private UIImageEmblemLoader m_Loder;
    public PVPClass Class { get { return m_Class; } }
    private void Awake()
    {
        m_Loder = ClassThumnailImage.GetOrAddComponent<UIImageEmblemLoader>();
    }
    public void Init(PVPClass pvpClass)
    {
        m_Class = pvpClass;
        if (pvpClass != null)
        {
            ClassThumnailImage.gameObject.SetActive(true);
            m_Loder.LoadTexture(pvpClass.ClassTBL, UIImageEmblemLoader.SizeDef.Big);
            m_LvText.text = SUtil.Text(pvpClass.iLV);
            m_SkillLvText.text = SUtil.Text(Datatable.Inst.dtPvPServantSkill[pvpClass.idSpecialSkill].Level);
            // Progress is the class EXP against the dark-ether price from the class's level row.
            classExpSlider.SetData(pvpClass.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(pvpClass)].PriceDarkEther);
        }
        else
        {
            // The sprite is cleared as well as hidden, and the slider is given 1 of 1, so the
            // empty state always has the same values.
            ClassThumnailImage.sprite = null;
            ClassThumnailImage.gameObject.SetActive(false);
            m_LvText.text = string.Empty;
            m_SkillLvText.text = string.Empty;
            classExpSlider.SetData(1, 1);
        }
    }
    
}
