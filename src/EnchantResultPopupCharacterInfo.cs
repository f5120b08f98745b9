/*
 * Shows a servant's card count, its class EXP against the dark-ether price of the class level row,
 * and the class level. Each Init overwrites all three values from the given servant.
 */
using UnityEngine;
using UnityEngine.UI;
public class EnchantResultPopupCharacterInfo : MonoBehaviour
{
    [SerializeField] private STText m_CardCountText;
    [SerializeField] private SliderController m_CardCountSlider;
    [SerializeField] private STText m_ClassLvText;
    [SerializeField] private STText m_Enchant_Mileage_Text;

    public void Init(PVPActor _actor)
    {
        m_CardCountText.text = SUtil.Text(_actor.iCount);
        m_CardCountSlider.SetData(_actor.Class.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(_actor.Class)].PriceDarkEther);
        m_ClassLvText.text = SUtil.Text(_actor.Class.Level);
    }
}
