/*
 * Scene logic that lists every owned servant in a scroll view. SceneInit runs CustomInit, which
 * copies the owned-servant dictionary into a list, points the scroll view's cell builder at
 * MakeAlterSidianSlot and adds one index per servant. Each slot routes touches to
 * ShowAlterSidianManagePopup, which opens the manage popup.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
public class AlterSidianListLogic : LSSceneLogic
{
    public VScrollView alterSidianScrollView;
    public GameObject alterSidianListItemPrefab;
    public STText no_sidian_Text;
    List<PVPActor> alterSidianList = new List<PVPActor>();


    protected override void SceneInit()
    {
        base.SceneInit();
        CustomInit();
       SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }
   
   public void CustomInit()
    {
        // The empty-list text is only hidden here; with no servants it keeps whatever state the
        // scene gave it.
        if (LSHandler.m_MyPVPData.m_AlterSidians.Count > 0)
        {
            no_sidian_Text.gameObject.SetActive(false);
        }
        MakeData();
        alterSidianScrollView.Init(null);
        // The builder is assigned before SetData adds indices; each index refers to a position in
        // alterSidianList.
        alterSidianScrollView.makeCellDelegate = MakeAlterSidianSlot;
        SetData();
        
    }

    void SetData()
    {
        for (int i = 0; i < alterSidianList.Count; i++)
        {
            // A failing item is logged with its servant id and skipped, so one bad entry does not
            // stop the rest of the list.
            try
            {
                alterSidianScrollView.AddItem(i);
            }
            catch (System.Exception)
            {
                Debug.LogError("error" + alterSidianList[i].idServant);
            }
        }

    }
    public GameObject MakeAlterSidianSlot(int index)
    {
        GameObject slotObject = GameObject.Instantiate(alterSidianListItemPrefab);
        AlterSidianInfoSlot alterSidianInfoSlot = slotObject.GetComponent<AlterSidianInfoSlot>();
        alterSidianInfoSlot.SetData(alterSidianList[index], ShowAlterSidianManagePopup);
        return slotObject;
    }
    public void MakeData()
    {
        alterSidianList.Clear();
        foreach (var item in LSHandler.m_MyPVPData.m_AlterSidians)
        {
            alterSidianList.Add(item.Value);

        }
    }
    protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
    {
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }
    public void ShowAlterSidianManagePopup(PVPActor pvpActor)
    {
        Debug.LogWarning(DatatableManager.GetServantNameByID(pvpActor.idServant));
        if (pvpActor != null)
        {
            // Touch input is blocked before the popup opens on its Manage tab.
            MonoSingle<TouchBlockForPopUp>.mThis.Block = true;
            AlterManageUI.m_this_manage.ShowManagePopup(pvpActor, AlterManageUI.TapState.Manage);
        }
    }
    public void UpdateSlot()
    {
    }
    public void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }
}
