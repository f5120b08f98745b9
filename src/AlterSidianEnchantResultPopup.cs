/*
 * Fills a popup that reports an enchant attempt for one class: the header texts come from the
 * class, and a scroll list gets one slot per material class entry. Show resets state, records
 * whether the attempt succeeded, decides each slot's state and then builds the list. MakeSlotList
 * is the cell builder, and the scroll view calls it with an index into the copied entry list.
 * While the popup is open, the back button calls ClickPopup, and closing hands the back button
 * back to the default.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlterSidianEnchantResultPopup : MonoBehaviour
{
    public GameObject enchantResultClassSlotPrefab;
    public VScrollView enchantClassSlotScrollView;
    public EnchantResultPopupCharacterInfo characterInfo;
    [SerializeField] SliderController m_CardCountSlider;
    [SerializeField] STText m_ClassText;
    [SerializeField] STText m_ClassLvText;
    [SerializeField] STText m_Enchant_Mileage_Text;
    [SerializeField] AlterSidianClassThumnail classThumnail;  
    string mileage_text_fomat = "{0}/{1}";
    PVPClass _pvpClass;
    /// <summary>
    /// Index of the entry shown as Success; -1 means none, and it is reset at the start of every
    /// Show.
    /// </summary>
    int successIndex = -1;
    bool _successFlag;
    List<EnchantClassData> _classDataList = new List<EnchantClassData>();
    List<int> NoneList = new List<int>();
    List<int> FailList = new List<int>();
    public void Show(PVPClass pvpClass,bool successFlag,List<EnchantClassData> classDataList)
    {
        successIndex = -1;
        NoneList.Clear();
        FailList.Clear();
        enchantClassSlotScrollView.RemovePanelChild();
        AnimationEffect.PopupShowAnimation(gameObject, null);
        _successFlag = successFlag;
        _pvpClass = pvpClass;
        // The slider shows the class EXP against the dark-ether price of the class's level row.
        // The mileage line below reads, for example, 30/100 for mileage 30 out of a maximum of
        // 100.
        m_CardCountSlider.SetData(pvpClass.iEXP, Datatable.Inst.dtPvPServantClassLV[DarkBravatiaHelper.GetClassLvKey(pvpClass)].PriceDarkEther);
        m_ClassText.text = DarkBravatiaHelper.GetClassNameIncludeEnchant(_pvpClass.ClassTBL.Name, _pvpClass.iEnchantLV);
        m_ClassLvText.text = SUtil.Text(pvpClass.Level);
        m_Enchant_Mileage_Text.text = LSUIHandler.Inst.StringBuilderAppendFormat(mileage_text_fomat, _pvpClass.iEnchantMileage, Datatable.Inst.dtPvPServantClassEnchantLV[DarkBravatiaHelper.GetEnchantClassKeyId(_pvpClass)].MileageMax);
        classThumnail.SetData(_pvpClass);

        SceneManager.Inst.SetBackButtonDelegate(() => {
            ClickPopup();
        });
        _classDataList.Clear();
        _classDataList.AddRange(classDataList);

        // On success, entries whose uid is still among the owned classes go to NoneList and the
        // rest go to FailList. The last missing entry becomes the success slot and is taken out of
        // FailList. Example: uids A, B, C with only A still owned give FailList 1, 2, so index 2
        // is Success, index 1 is Fail and index 0 is None.
        if (successFlag)
        {
            for (int i = 0; i < _classDataList.Count; i++)
            {
                if (LSHandler.m_MyPVPData.m_AlterSidianClasses.ContainsKey(_classDataList[i].uid))
                {
                    NoneList.Add(i);
                }
                else
                {
                    FailList.Add(i);
                }
            }
            successIndex = FailList[FailList.Count-1];
            FailList.Remove(successIndex);
        }
        _classDataList.Clear();
        for (int i = 0; i < classDataList.Count; i++)
        {
            _classDataList.Add(classDataList[i]);
        }
        CustomInit();
        NoneList.Clear();
        FailList.Clear();
    }
    void CustomInit()
    {
        EnchantClassSlotScrollViewSetData();
        MakeEnchantClassResultSlot();
    }
    void MakeEnchantClassResultSlot()
    {
        for (int i = 0; i < _classDataList.Count; i++)
        {
            enchantClassSlotScrollView.AddItem(i);
        }
    }
    void EnchantClassSlotScrollViewSetData()
    {
        // The cell builder is assigned here, before MakeEnchantClassResultSlot adds any index.
        enchantClassSlotScrollView.Init(null);
        enchantClassSlotScrollView.makeCellDelegate = MakeSlotList;
    }


    public void ClickPopup()
    {
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        // Only an active popup plays the hide animation, so repeated calls leave a closed popup
        // alone.
        if (gameObject.activeSelf)
        {
            AnimationEffect.PopupHideAnimation(gameObject, null);
        }
    }
    GameObject MakeSlotList(int index)
    {
        GameObject slotObject = GameObject.Instantiate(enchantResultClassSlotPrefab);
        AlterSidianEnchantResultSlot alterSidianEnchantResultSlot = slotObject.GetComponent<AlterSidianEnchantResultSlot>();
        if (_successFlag)
        {
            if (successIndex == index)
            {
                alterSidianEnchantResultSlot.SetData(_classDataList[index], AlterSidianEnchantResultSlot.State.Success);
            }
            else if (FailList.Contains(index))
            {
                alterSidianEnchantResultSlot.SetData(_classDataList[index], AlterSidianEnchantResultSlot.State.Fail);
            }
            else
            {
                alterSidianEnchantResultSlot.SetData(_classDataList[index], AlterSidianEnchantResultSlot.State.None);
            }
        }
        else
        {
            // A failed attempt marks every slot Fail, whatever the ownership of its class.
            alterSidianEnchantResultSlot.SetData(_classDataList[index], AlterSidianEnchantResultSlot.State.Fail);
        }
        return slotObject;
       
    }
}
