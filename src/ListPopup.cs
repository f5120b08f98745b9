/*
 * Shows a popup with a title, an optional servant thumbnail and a table whose contents come from
 * callbacks passed to Show. The table's count and cell delegates point at private wrappers that
 * forward to the stored callbacks. When a callback is missing they return 0 cells or a null cell.
 * Show and Hide do nothing if the popup is already in the requested state.
 */
using UnityEngine;

public class ListPopup : MonoBehaviour
{
    [SerializeField]
    private UIView  _thisView = null;
    
    [SerializeField]
    private UISlicedImageView   _bakcgroundImageView = null;
    [SerializeField]
    private ServantThumbnail    _servantThumbnail = null;
    [SerializeField]
    private UILabel _titleLabel = null;

    [SerializeField]
    private UISlicedImageView   _tableBackgroundImageView = null;
    [SerializeField]
    private UIMaskView  _topMaskView = null;
    [SerializeField]
    private UIMaskView  _BottomMaskView = null;
    
    [SerializeField]
    private UITableView _tableView = null;


    public UITableView tableView
    {
        get
        {
            return _tableView;
        }
        
    }

    
    private System.Func<UITableView, int> _countOfCell = null;
    private System.Func<UITableView, int, GameObject> _makeCell= null;
    private System.Action<UIButton> _touchButton = null;


    public void Show( int idServant, string title, System.Func<UITableView, int> countOfCell, System.Func<UITableView, int, GameObject> makeCell, System.Action<UIButton> touchButton)  
    {
        // A second Show while the popup is visible is dropped, and the first caller's callbacks
        // stay in place.
        if( _thisView.gameObject.activeSelf )
        {
            return;
        }
        
        // The thumbnail is updated only for a positive servant id; otherwise it keeps its previous
        // contents.
        if(_servantThumbnail != null && idServant > 0)
        {
            _servantThumbnail.setData(idServant , false, false);
        }

        _titleLabel.text = title; 
        _countOfCell = countOfCell;
        _makeCell = makeCell;
        _touchButton = touchButton;        

        _tableView.countOfCellDelegate = CountOfCell;

        _tableView.makeCellDelegate = MakeCell;

        // The table reloads in the completion callback, after the show animation ends.
        AnimationEffect.PopupShowAnimation(_thisView, ()=>
        {
            _tableView.Reload(false, true);
        });
    }

    public void Hide()
    {
        if( !_thisView.gameObject.activeSelf )
        {
            return;
        }
        
        // The table is cleared before the hide animation starts.
        _tableView.Clear();

        AnimationEffect.PopupHideAnimation(_thisView, null);
    }
    
    private int CountOfCell(UITableView tableView)
    {
        if(_countOfCell != null)
        {
            return _countOfCell(tableView);
        }

        return 0;
    }
    
    private GameObject MakeCell(UITableView tableView, int index)
    {
        if(_makeCell != null)
        {
            return _makeCell(tableView, index);
        }

        return null;
    }
    
    /// <summary>
    /// Forwards a touched button to the touch callback from Show, if one was given.
    /// </summary>
    private void TouchPopupButton(UIButton button)
    {
        if(_touchButton != null)
        {
            _touchButton(button);
        }
    }
    
}
