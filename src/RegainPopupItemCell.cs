/*
 * Shows one table cell with an item thumbnail and a button titled with the item's name and owned
 * count. Touching the button reports the item id to the delegate, if one is set.
 */
using UnityEngine;
using System;


public class RegainPopupItemCell : UITableViewCell
{
    [SerializeField]
    private UIButton    _itemButton = null; //아이템 클릭 버튼
    
    [SerializeField]
    private ItemThumbnail  _itemThumbnail = null;

    int _idItem;
    
    System.Action<int> _touchItemButtonDelegate = null;

    public void SetData( int idItem )
    {
        _idItem = idItem;
        _itemThumbnail.SetData( _idItem );
        
        // The marker holds the id so TouchItemButton can read it back from the button.
        _itemButton.marker = _idItem;
        _itemButton.SetTitle(UIButton.UIControlState.Normal , LSUIHandler.ItemNameFormat(_idItem , LSHandler.Inst.GetItemCount(_idItem), true));
    }
    
    public void SetTouchItemButtonDelegate( System.Action<int> touchItemButtonDelegate )
    {
        _touchItemButtonDelegate = touchItemButtonDelegate;
    }
        
    void TouchItemButton( UIButton button )
    {
        if ( _touchItemButtonDelegate != null )
        {
            // The touched button's marker is passed on, which SetData set to the same id as
            // _idItem.
            _touchItemButtonDelegate( button.marker );
        }
    }
}
