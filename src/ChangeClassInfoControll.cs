/*
 * Fills the class-change panel for a servant and an optional chosen class. With no chosen class,
 * the slider reads 0 of 0, the texts are blank and the thumbnail hides itself. The dark-crystal
 * change price is always written. SetPrice shows the free badge when the servant's current class
 * is the basic one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeClassInfoControll : MonoBehaviour
{
    [SerializeField] STText m_NameText;
    [SerializeField] SliderController m_CardCountSlider;
    [SerializeField] STText m_ClassText;
    [SerializeField] STText m_ClassLvText;
    [SerializeField] AlterSidianClassThumnail classThumnail;
    [SerializeField] Image freeImage;
    [SerializeField] STText priceText;
    PVPActor m_actor;
    PVPClass m_SelectClass;
    

    public void Init(PVPActor _actor, PVPClass _selectClass = null)
    {
        m_actor = _actor;
        m_NameText.text = DatatableManager.GetUIText(UIText.ALTERSIDIAN_CLASS_TITLE);

        if (_selectClass == null)
        {
            m_CardCountSlider.SetData(0, 0);
            m_ClassText.text = string.Empty;
            m_ClassLvText.text = string.Empty;
        }
        else
        {
            m_CardCountSlider.SetData(_selectClass.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_selectClass)].PriceDarkEther);
            m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_selectClass.ClassTBL.Name, _selectClass.iEnchantLV);
            m_ClassLvText.text = SUtil.Text(_selectClass.Level);
        }
        classThumnail.SetData(_selectClass);
        // The price text is set in both cases; SetPrice afterwards only toggles the free badge.
        priceText.text = PvPSetting.Inst.PvPServantClass_Change_DarkCrystal.ToString();
        SetPrice(_actor);
    }

    void SetPrice(PVPActor actor)
    {
        // Whether the change is free depends on the servant's current class, not on the chosen
        // class.
        if (actor.Class.idClass == PvPSetting.Inst.PvPServantClass_Basic)
        {
            freeImage.gameObject.SetActive(true);
        }
        else
        {
            freeImage.gameObject.SetActive(false);
        }
    }
}
