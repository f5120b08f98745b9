/*
 * Shows a popup listing a player's rewards. Every Show overload ends in the list-based Show, which
 * copies the rewards into _rewardList, merges and filters them in MakeReward, and optionally sorts
 * them with RewardComparer. Init then sizes the background, table and button to the number of rows
 * and reloads the table, which reads _rewardList through CountOfCell and MakeCell. SeparateShow
 * skips merging and sorting. Hide plays the closing animation and then calls
 * endOfHideItemPopupViewAnimationDelegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using STExtensions;

public class ItemPopupView : MonoBehaviour
{

    [SerializeField]
    UIView mainView;
    [SerializeField]
    ServantThumbnail servantThumbnail;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UIImageView itemCountMarkImageView;
    [SerializeField]
    UIImageLabel itemCountImageLabel;
        
    [SerializeField]
    UISlicedImageView backgroundImageView;
    [SerializeField]
    UISlicedImageView tableViewBackgroundImageView;
    [SerializeField]
    UISlicedImageView tableViewScrollBarBackgroundImageView;
    [SerializeField]
    UITableView itemTableView;
    [SerializeField]
    UIButton confirmButton;
    [SerializeField]
    UIMaskView bottomMaskView;
        
    [SerializeField]
    GameObject itemTableViewCellPrefab;

    /// <summary>
    /// Background height when maxCellCount rows are visible. Init shrinks it by one cell height for
    /// each unused row.
    /// </summary>
    [SerializeField]
    float originalBackgroundHeight = 720f;
    [SerializeField]
    int maxCellCount = 4;

    /// <summary>
    /// Reward types MakeReward keeps. Any other type is removed before merging.
    /// </summary>
    List<string> _ableShowItemType = new List<string>{"Servant", "ServantID", "Item", "Crystal", "Gold", "Ticket", "DarkEther", "DarkCrystal"};
        
    public Action endOfHideItemPopupViewAnimationDelegate;
        
	public bool isShow
	{
		get { return gameObject.activeInHierarchy; } 
	}

	/// <summary>
	/// Working copy of the rewards. It is filled by Show or SeparateShow and read by the table
	/// delegates and Init.
	/// </summary>
	List<LSHandler.Reward> _rewardList;
	
	/// <summary>
	/// Expects comma-separated type,value pairs, such as "Gold,100,Item,7". Each pair becomes a
	/// reward whose second value is "1".
	/// </summary>
	public void Show(string reward, bool itemSeparateFlag = false, bool sortFlag = true)
	{
		if ( true == reward.IsEmpty() ){
			return;
		}

		List<LSHandler.Reward> userReward = new List<LSHandler.Reward>();
        // If parsing throws, the error is logged and the rewards built before the failure are
        // still shown.
        try{
            string[] rewardSplit = reward.Split(',');
            for (int i = 0; i < rewardSplit.Length; i+=2)
            {
				userReward.Add ( LSHandler.MakeReward(string.Empty, rewardSplit [i], new string[] {
					rewardSplit[i+1],
					"1"
				}) );
            }
        }catch (Exception e)
        {
            Debug.LogError(e);
        }
			
		Show ( userReward, itemSeparateFlag, sortFlag );
	}

	public void Show(List<LSHandler.Reward> rewardList, UIText title, bool itemSeparateFlag = false, bool sortFlag = true)
	{
		Show ( rewardList, DatatableManager.GetUIText( title ), itemSeparateFlag, sortFlag );
	}

	public void Show(List<LSHandler.Reward> rewardList, string title, bool itemSeparateFlag = false, bool sortFlag = true)
	{
		if (titleLabel.text != null)
		{
			titleLabel.text = title;
		}

		Show ( rewardList, itemSeparateFlag, sortFlag );
	}

    public void Show(List<LSHandler.Reward> rewardList, bool itemSeparateFlag = false, bool sortFlag = true)
    {        
        if (0 == rewardList.Count)
            return;
            
        // The list is copied so that removing entries does not change the caller's list. The
        // Reward objects themselves are shared.
        _rewardList = new List<LSHandler.Reward>(rewardList);
            
        MakeReward (itemSeparateFlag);

        // Sorting relies on the categories that MakeReward has just set.
        if (sortFlag) 
        {
            _rewardList.Sort(RewardComparer);
        }
        
        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;
        
        Init();
        AnimationEffect.PopupShowAnimation(mainView, null);
    }

    public void SeparateShow(List<LSHandler.Reward> rewardList)
    {
        if (0 == rewardList.Count)
            return;
            
        _rewardList = new List<LSHandler.Reward>(rewardList);

        itemTableView.countOfCellDelegate = CountOfCell;
        itemTableView.makeCellDelegate = MakeCell;
        
        Init();
        AnimationEffect.PopupShowAnimation(mainView, null);
    }

    public void Hide()
    {
        // Ignores a second hide request while an animation is running, so the callback cannot fire
        // twice.
        if (mainView.isAnimationPlaying)
            return;
        AnimationEffect.PopupHideAnimation(mainView, () =>
        {
            if (endOfHideItemPopupViewAnimationDelegate != null)
                endOfHideItemPopupViewAnimationDelegate();
        });
    }

    void TouchConfirmButton(UIButton button)
    {
        Hide();
    }

    void Init()
    {
        gameObject.SetActive(true);

        // If there are more rewards than maxCellCount, the table scrolls and shows the total count
        // badge. Otherwise the badge and scroll bar are hidden.
        int visibleCellCount = Math.Min(maxCellCount, _rewardList.Count);
        if (maxCellCount >= _rewardList.Count)
        {
            if (itemCountMarkImageView != null)
                itemCountMarkImageView.gameObject.SetActive (false);

            if (itemCountImageLabel != null)
                itemCountImageLabel.gameObject.SetActive (false);
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(false);
        }
        else
        {
            if (itemCountMarkImageView != null)
                itemCountMarkImageView.gameObject.SetActive(true);
                
            if (itemCountImageLabel != null)
            {
                itemCountImageLabel.gameObject.SetActive(true);
                itemCountImageLabel.text = _rewardList.Count.ToString();
            }
            tableViewScrollBarBackgroundImageView.gameObject.SetActive(true);
        }
        // With maxCellCount 4, two rewards and a cell height of 100, the background becomes 720 -
        // 2*100 = 520 and the table becomes 2*100 + 2 = 202.
        backgroundImageView.height = originalBackgroundHeight - (maxCellCount - visibleCellCount) * itemTableView.heightOfCell;
        itemTableView.height = itemTableView.heightOfCell * visibleCellCount + 2f;
        tableViewBackgroundImageView.height = itemTableView.height;
        tableViewScrollBarBackgroundImageView.height = itemTableView.height - 28f;
        // Each element is placed below the previous one: the table under its background, the
        // button 20 units under the table, and the bottom mask just beyond the table.
        itemTableView.gameObject.transform.localPosition = new Vector3(itemTableView.gameObject.transform.localPosition.x, tableViewBackgroundImageView.gameObject.transform.localPosition.y - tableViewBackgroundImageView.height, itemTableView.gameObject.transform.localPosition.z);
        confirmButton.gameObject.transform.localPosition = new Vector3(confirmButton.gameObject.transform.localPosition.x, itemTableView.gameObject.transform.localPosition.y - confirmButton.height - 20f, confirmButton.gameObject.transform.localPosition.z);
        bottomMaskView.height = itemTableView.gameObject.transform.localPosition.y + 6f;
        servantThumbnail.setData(LSHandler.Inst.user.idLeaderServant, false, false);

        itemTableView.Reload(false, true);
    }

	/// <summary>
	/// Sums each currency type into a single entry and appends the results after the other rewards
	/// in a fixed order. Unless itemSeparateFlag is set, it also combines items that share an id.
	/// Finally it gives every entry a one-letter category that sets the sort order.
	/// </summary>
	void MakeReward(bool itemSeparateFlag)
	{
		LSHandler.Reward crystal = null, gold = null, darkCrystal = null, darkEther = null, ticket = null;
		List<LSHandler.Reward> item = null;
		for (int i=0; i<_rewardList.Count; ++i)
		{
			if ( false == _ableShowItemType.Contains( _rewardList [i].type ) ) {
				// Decrementing i after RemoveAt keeps the index on the element that moved into
				// this slot.
				_rewardList.RemoveAt (i--);
				continue;
			}
			if ("Crystal" == (_rewardList [i].type)) {
				if (null == crystal) {
					crystal = new LSHandler.Reward ();
					crystal.type = _rewardList [i].type;
					crystal.values.Add ("0");
				}
				// Amounts are kept as strings and summed through int.Parse. Gold 100 and Gold 50
				// become one Gold entry with "150".
				crystal.values [0] = (int.Parse (crystal.values [0]) + int.Parse (_rewardList [i].values [0])).ToString ();
				_rewardList.RemoveAt (i--);
				continue;
			}
			if ("Gold" == (_rewardList [i].type)) {
				if (null == gold) {
					gold = new LSHandler.Reward ();
					gold.type = _rewardList [i].type;
					gold.values.Add ("0");
				}
				gold.values [0] = (int.Parse (gold.values [0]) + int.Parse (_rewardList [i].values [0])).ToString ();
				_rewardList.RemoveAt (i--);
				continue;
			}
			if ("DarkCrystal" == (_rewardList [i].type)) {
				if (null == darkCrystal) {
					darkCrystal = new LSHandler.Reward ();
					darkCrystal.type = _rewardList [i].type;
					darkCrystal.values.Add ("0");
				}
				darkCrystal.values [0] = (int.Parse (darkCrystal.values [0]) + int.Parse (_rewardList [i].values [0])).ToString ();
				_rewardList.RemoveAt (i--);
				continue;
			}
			if ("DarkEther" == (_rewardList [i].type)) {
				if (null == darkEther) {
					darkEther = new LSHandler.Reward ();
					darkEther.type = _rewardList [i].type;
					darkEther.values.Add ("0");
				}
				darkEther.values [0] = (int.Parse (darkEther.values [0]) + int.Parse (_rewardList [i].values [0])).ToString ();
				_rewardList.RemoveAt (i--);
				continue;
			}
			if ("Ticket" == (_rewardList [i].type)) {
				if (null == ticket) {
					ticket = new LSHandler.Reward ();
					ticket.type = _rewardList [i].type;
					ticket.values.Add ("0");
				}
				ticket.values [0] = (int.Parse (ticket.values [0]) + int.Parse (_rewardList [i].values [0])).ToString ();
				_rewardList.RemoveAt (i--);
				continue;
			}
			
			// Item values are [id, count]. A copy of the first reward seen for an id is kept, and
			// later ones add their count to it, so item 7 with 2 and item 7 with 3 become one entry
			// with 5.
			if ( false == itemSeparateFlag && "Item" == ( _rewardList [i].type ) ) {
				if (null == item) {
					item = new List<LSHandler.Reward>();
				}

				LSHandler.Reward oneRewardItem = item.Find((LSHandler.Reward oneReward) => {
					return oneReward.values[0] == _rewardList [i].values[0];
				});
				if (null == oneRewardItem)
				{
					LSHandler.Reward copyReward = new LSHandler.Reward ();
					copyReward.type = _rewardList [i].type;
					copyReward.values.AddRange (_rewardList [i].values);
					item.Add(copyReward);
				}
				else
				{
					oneRewardItem.values[1] = (int.Parse (oneRewardItem.values[1]) + int.Parse (_rewardList [i].values[1])).ToString();
				}
				_rewardList.RemoveAt (i--);
				continue;
			}
		}
		if ( null != crystal ) _rewardList.Add (crystal);
		if ( null != gold ) _rewardList.Add (gold);
		if ( null != darkCrystal ) _rewardList.Add (darkCrystal);
		if ( null != darkEther ) _rewardList.Add (darkEther);
		if ( null != ticket ) _rewardList.Add (ticket);
		if( null != item ) _rewardList.AddRange(item);

		// Each type maps to its own letter, so the categories order the rows as Crystal, Gold,
		// Ticket, Servant, ServantID, Item, DarkCrystal, DarkEther.
		foreach( LSHandler.Reward oneReward in _rewardList )
		{
			switch (oneReward.type) 
			{
			case "Crystal":
				oneReward.category = "a";
				break;
			case "Gold":
				oneReward.category = "b";
				break;
			case "Ticket":
				oneReward.category = "c";
				break;
			case "Servant":
				oneReward.category = "d";
				break;
			case "ServantID":
				oneReward.category = "e";
				break;
			case "Item":
				oneReward.category = "f";
				break;
			case "DarkCrystal":
				oneReward.category = "g";
				break;
			case "DarkEther":
				oneReward.category = "h";
				break;
			}
		}
	}

    /// <summary>
    /// Compares by category first. Because each category belongs to exactly one type, equal
    /// categories mean both rewards have the same type, so switching on reward1's type is enough.
    /// </summary>
    int RewardComparer(LSHandler.Reward reward1, LSHandler.Reward reward2)
    {
        int result = reward1.category.CompareTo(reward2.category);
        if (result != 0)
        {
            return result;
        }
        
        switch (reward1.type)
        {
        // Items, servants by UID and servants by ID are ordered by their display names. The
        // currency types compare as equal, since each has only one merged entry.
        case "Item":
            return DatatableManager.GetItemName(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetItemName(int.Parse(reward2.values[0])));
            
        case "Servant":
            return DatatableManager.GetServantNameByUID(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetServantNameByUID(int.Parse(reward2.values[0])));
        case "ServantID":
            return DatatableManager.GetServantNameByID(int.Parse(reward1.values[0])).CompareTo(DatatableManager.GetServantNameByID(int.Parse(reward2.values[0])));
        default:
            return 0;
        }
    }

    int CountOfCell(UITableView tableView)
    {
        return _rewardList.Count;
    }

    GameObject MakeCell(UITableView tableView, int index)
    {
        // Reuses a pooled cell with this identifier when one is available, and otherwise creates a
        // new cell from the prefab.
        GameObject cell = tableView.GetCellObjectInReusedPool("UITableViewItemPopupCell");
        if (cell == null)
            cell = Instantiate(itemTableViewCellPrefab);
        cell.GetComponent<UITableViewItemPopupCell>().SetReward(_rewardList[index]);
        return cell;
    }
}
