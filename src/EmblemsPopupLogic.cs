/*
 * Shows a popup of club emblems as a table with three emblem IDs per row. ShowPopUp keeps only
 * Type 1 emblems, sorts them by Sort, splits them into rows, wires the table delegates and reloads
 * once the show animation ends. Each cell gets its row and a callback that runs the success action
 * and hides the popup. A background tap hides it without running that action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 클럽 엠블럼 선택 팝업

public class EmblemsPopupLogic : MonoBehaviour
{
    [SerializeField] UITableView emblemsPopupTableView;

    [SerializeField] GameObject emblemsCellPrefab;

    private System.Action successAction;
    /// <summary>
    /// Each inner list is one table row of up to three emblem IDs.
    /// </summary>
    private List<List<int>> dataList = new List<List<int>>();

    [SerializeField]
    private UIView PopUpView;

    public void ShowPopUp(System.Action tempAction = null)
    {
        List<_Datatable.ClubEmblem> tempList = new List<_Datatable.ClubEmblem>(Datatable.Inst.dtClubEmblem.Values);
       
        tempList.RemoveAll(obj => obj.Type != 1);
        tempList.Sort((x, y) => x.Sort.CompareTo(y.Sort));

        dataList.Clear();

        List<int> tempIDs = new List<int>();
        for (int i = 0; i < tempList.Count; i++)
        {
            // A row is saved once it holds three IDs; seven emblems give rows of 3, 3 and 1, and
            // the last partial row is added after the loop.
            if(tempIDs.Count >= 3)
            {
                dataList.Add(tempIDs);
                tempIDs = new List<int>();
            }
            tempIDs.Add(tempList[i].ID);
        }
        if(tempIDs.Count > 0)
        {
            dataList.Add(tempIDs);
        }

        emblemsPopupTableView.makeCellDelegate = MakeCell;
        emblemsPopupTableView.countOfCellDelegate = CountOfCell;

        AnimationEffect.PopupShowAnimation(PopUpView, () => {
            // The table reloads only after the popup has finished animating in.
            emblemsPopupTableView.Reload();
        });
        successAction = tempAction;
    }

    private void HidePopUp()
    {
        dataList.Clear();
        // Reloading after the clear empties the table before it is hidden.
        emblemsPopupTableView.Reload();
        AnimationEffect.PopupHideAnimation(PopUpView, null);
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject go = null;
        // Reuses a pooled "EmblemsCell" object and instantiates the prefab only when none is free.
        go = tableView.GetCellObjectInReusedPool("EmblemsCell");
        if (go == null)
        {
            go = (GameObject)Instantiate(emblemsCellPrefab);
        }
        go.GetComponent<UITableViewEmblemsCell>().setData(dataList[index], () => {
            if(successAction != null)
            {
                successAction();
            }
            HidePopUp();

        });

        return go;
    }

    int CountOfCell(UITableView tableView)
    {
        return dataList.Count;
    }

    public void TapBackgroundImage(UITapGestureRecognizer tapGestureRecognizer)
    {
        HidePopUp();
    }

}
