/*
 * Lists the possible rewards for one ether summon type in a popup that is sized to the number of
 * rows. Show collects the ids of matching table entries, sorts them, assigns the table delegates
 * and calls Init. Init activates the object, shrinks the background, table and scroll bar to fit
 * the rows, places the table and Confirm button, then reloads. Hide plays the hide animation and
 * then calls endOfItemPopupViewAnimationDelegate if one is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PurifyRwdPopupView : MonoBehaviour {

    [SerializeField]
    private float originalBackgroundHeight = 720f;
    [SerializeField]
    private UIView mainView;
    [SerializeField]
    private UIImageView thumbnailImage;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UISlicedImageView backgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewBackgroundImageView;
    [SerializeField]
    private UISlicedImageView tableViewScrollBarBackgroundImageView;
    [SerializeField]
    private UITableView itemTableView;
    [SerializeField]
    private UIButton confirmButton;
    [SerializeField]
    private UIMaskView bottomMaskView;

    public EndOfItemPopupViewAnimationDelegateMethod endOfItemPopupViewAnimationDelegate;

    [SerializeField]
    private GameObject itemTableViewCellPrefab;

    [SerializeField]
    private int maxCellCount = 4;
    private List<int> idList;

    public bool isShow
    {
        // Reflects whether the popup object is active in the hierarchy.
        get { return gameObject.activeInHierarchy; }
    }
    public void Show(int summonType, UIText Title)
    {
        titleLabel.text = DatatableManager.GetUIText(Title);

        idList = new List<int>();
        foreach(var d in Datatable.Inst.dtEtherSummonRwdList)
        {
            if(d.Value.EtherSummonType == summonType)
            {
                idList.Add(d.Value.ID);

            }
        }
        // Ascending sort, so rows appear in id order.
        idList.Sort();
      
         

       
        // The delegates are assigned before Init reloads the table.
        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;

        Init();
        
        AnimationEffect.PopupShowAnimation(mainView);

    }

    private int CountOfCell(UITableView tableView)
    {
        // idList is null until Show has run.
        return idList.Count;
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject obj = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");

        if (obj == null)
        {
            obj = Instantiate(itemTableViewCellPrefab) as GameObject;
        }

        // idList[index] maps each row directly to a sorted reward id.
        obj.GetComponent<UITableViewItemPopupCell>().SetPurifySummonReward(idList[index]);

        return obj;
    }
    public void Hide()
    {
        // Taps during an animation are ignored, so a hide cannot start while one is still playing.
        if (mainView.isAnimationPlaying)
            return;

      
            AnimationEffect.PopupHideAnimation(mainView, delegate ()
            {
                if (endOfItemPopupViewAnimationDelegate != null)
                    endOfItemPopupViewAnimationDelegate();
            });
      
    }
    private void TouchConfirmButton(UIButton button)
    {
        Hide();
    }

    private void Init()
    {
        gameObject.SetActive(true);

        // Example: with maxCellCount 4, 2 ids and a cell height of 100, cellCount is 2, the
        // background is 720-200 = 520, the table is 202 and the scroll bar background is 174.
        int cellCount = Math.Min(maxCellCount, idList.Count);

        // The scroll bar shows only when the ids outnumber the visible rows.
        if (idList.Count <= maxCellCount)
        {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
        }
        else
        {
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
        }
        backgroundImageView.height = originalBackgroundHeight - ((maxCellCount - cellCount) * itemTableView.heightOfCell);
        itemTableView.height = (itemTableView.heightOfCell * cellCount + 2);
        tableViewBackgroundImageView.height = itemTableView.height;
        tableViewScrollBarBackgroundImageView.height = itemTableView.height - 28;

        // The table sits lower than its background's position by the background's height.
        itemTableView.transform.localPosition = new Vector3(itemTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - (tableViewBackgroundImageView.height), itemTableView.transform.localPosition.z);
        // Confirm is placed 20 units plus its own height below the table's position, and the mask
        // height follows the table's y plus 6.
        confirmButton.transform.localPosition = new Vector3(confirmButton.transform.localPosition.x, itemTableView.transform.localPosition.y - confirmButton.height - 20, confirmButton.transform.localPosition.z);
        bottomMaskView.height = itemTableView.transform.localPosition.y + 6;

        itemTableView.Reload();
    }

    /// <summary>
    /// Callback type for the end of the hide animation.
    /// </summary>
    public delegate void EndOfItemPopupViewAnimationDelegateMethod();
}
