/*
 * Fills one table row with up to two owned items. Each slot has a background button, thumbnail,
 * count, name and effect label. SetData passes each id with its slot's widgets to SetItemData.
 * SetItemData hides the slot when the id is not a key of LSHandler.Inst.items, and otherwise picks
 * a background sprite by item kind and fills the labels. The button's marker keeps the item id,
 * which touchedBackgroundButton passes to touchItemDelegate.
 */
using UnityEngine;

public class UITableViewMyItemCell : UITableViewCell
{
    public UIView item1;
    public UIButton itemBackgroundButton1;
    public ItemThumbnail itemThumbnail1;    // 이미지
    public UIImageLabel itemCount1;    // 개수
    public UILabel itemName1;
    public UILabel itemEffect1;

    public UIView item2;
    public UIButton itemBackgroundButton2;
    public ItemThumbnail itemThumbnail2;    // 이미지
    public UIImageLabel itemCount2;    //개수
    public UILabel itemName2;
    public UILabel itemEffect2;

    /// <summary>
    /// While this is null, touches on a slot do nothing.
    /// </summary>
    public TouchItemDelegateMethod touchItemDelegate = null;

    //내아이템 셀 데이터셋
    public void SetData(int idItem1, int idItem2)
    {
        SetItemData(idItem1, item1, itemBackgroundButton1, itemThumbnail1, itemCount1, itemName1, itemEffect1);
        SetItemData(idItem2, item2, itemBackgroundButton2, itemThumbnail2, itemCount2, itemName2, itemEffect2);
    }

    public void SetItemData(int idItem, UIView itemView, UIButton itemBackgroundButton, ItemThumbnail itemThumbnail, UIImageLabel itemCountLabel, UILabel itemNameLabel, UILabel itemEffectLabel)
    {
        if (LSHandler.Inst.items.ContainsKey(idItem))
        {
            itemView.gameObject.SetActive(true);
            // The usable or trophy test is checked first, so a usable product gets "myitem_list3".
            // Recipe outcomes, products and summon stones get "myitem_list", and every other item
            // gets "myitem_list2".
            string newSprite = DatatableManager.GetIsUsableItem(idItem) || LSHandler.Inst.user.idTrophyItem == idItem ? "myitem_list3" :
                    DatatableManager.GetIsRecipeOutcomeItemID(idItem) || DatatableManager.GetItemType(idItem) == (int)ItemType.Product || DatatableManager.GetItemType(idItem) == (int)ItemType.SummonStone ? "myitem_list" : "myitem_list2";
            itemBackgroundButton.SetSpriteName(UIControl.UIControlState.Normal, newSprite);
            itemBackgroundButton.marker = idItem;

            itemThumbnail.SetData(idItem);
            // Trophy items show an empty count.
            itemCountLabel.text = DatatableManager.GetItemType(idItem) == (int)ItemType.Trophy ? string.Empty : LSHandler.Inst.GetItemCount(idItem).ToString();
            itemNameLabel.text = DatatableManager.GetItemName(idItem);
            itemEffectLabel.text = DatatableManager.GetItemDescEffect(idItem);

            ItemCountMaxFontColor(idItem, itemCountLabel);
        }
        else
        {
            itemView.gameObject.SetActive(false);
        }
    }

    private void ItemCountMaxFontColor(int idItem, UIImageLabel itemCountLabel)
    {
        // The comparison is inclusive: with a maximum of 99, a count of 99 is red and 98 is white.
        if (LSHandler.Inst.GetItemCount(idItem) >= GameSetting.Inst.ItemMaxCount)
        {
            itemCountLabel.fontColor = Color.red;
        }
        else
        {
            itemCountLabel.fontColor = Color.white;
        }
    }

    /// <summary>
    /// SetItemData sets the marker to the slot's item id, so the delegate receives the touched
    /// item.
    /// </summary>
    private void touchedBackgroundButton(UIButton button)
    {
        if (touchItemDelegate != null)
        {
            touchItemDelegate(button.marker);
        }
    }

    public delegate void TouchItemDelegateMethod(int idItem);
}
