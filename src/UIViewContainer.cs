/*
 * Lays out a chosen subset of its serialized child views in one row or column, with a fixed gap,
 * aligned inside the container's rect. SetViews, AddViews, RemoveViews and Realignment build a
 * list of views from indices into _viewList and pass it to SetViewPosition. That method
 * deactivates every child, stores the list, then places and reactivates the views along the chosen
 * axis. Awake starts with nothing shown. UIViewCompare offers an ordering by world z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIViewCompare : IComparer<UIView>
{
    /// <summary>
    /// Returns -1 for every pair without inspecting the views; ordering by depth is done by
    /// CompareZ.
    /// </summary>
    public int Compare(UIView view1, UIView view2)
    {
        return -1;
    }

    /// <summary>
    /// Orders by world-space z ascending: a larger z sorts after, and equal z gives 0.
    /// </summary>
    public int CompareZ(UIView view1, UIView view2)
    {
        return view1.transform.position.z > view2.transform.position.z ? 1 :
            (view1.transform.position.z < view2.transform.position.z ? -1 : 0);
    }
}

public class UIViewContainer : UIView
{
    #region - Enum -
    public enum Alignment
    {
        Forward = 0,
        Center = 1,
        Backward = 2,
    }

    public enum Type
    {
        Vertical = 0,
        Horizontal = 1,
    }
    #endregion

    [SerializeField]
    private Alignment _containerAlignment;
    [SerializeField]
    private Type _type;

    [SerializeField]
    private float _term;

    [SerializeField]
    private List<UIView>    _viewList       = new List<UIView>();
    private List<UIView>    _showViewList   = new List<UIView>();
    private Rect            _containerRect;

    #region - Propertys -
    public Rect containerRect { get { return _containerRect; } }
    /// <summary>
    /// Spans from the last shown view's position to the first shown view's far corner, because the
    /// layout places the first view at the highest coordinate. Example: a column with the first
    /// view at y = 200 and height 100 and the last at y = 140 gives y = 140 and height 160.
    /// </summary>
    public Rect fitSizeRect {
        get {
            if ( _showViewList.Count <= 0 )
                return new Rect(0,0,0,0);

            UIView firstViewRef = _showViewList[0];
            UIView lastViewRef  = _showViewList[_showViewList.Count - 1];

            return new Rect(lastViewRef.transform.localPosition.x,
                            lastViewRef.transform.localPosition.y,
                            (firstViewRef.transform.localPosition.x + firstViewRef.width) - lastViewRef.transform.localPosition.x,
                            (firstViewRef.transform.localPosition.y + firstViewRef.height) - lastViewRef.transform.localPosition.y);
        }
    }
    /// <summary>
    /// Counts the shown list, which can include views left inactive when the layout ran out of
    /// room.
    /// </summary>
    public int Count { get { return _showViewList.Count; } }
    #endregion

    #region - Common Function -
    private void CustomInit()
    {
        _containerRect = new Rect(  _transformRef.localPosition.x, _transformRef.localPosition.y,
                                    _width, _height);
    }
    #endregion

    #region - Override Function -
    protected void Awake()
    {
        // SetViewPosition(null) deactivates all listed children and empties the shown list, so
        // nothing appears until SetViews, AddViews or Realignment is called.
        CustomInit();
        base.Awake();
        SetViewPosition(null);
    }

    public override void RedrawObjectForKitMaker()
    {
        isUserInteractive = false;
        base.RedrawObjectForKitMaker();
    }
    #endregion

    #region - API Function -
    /// <summary>
    /// Appears in the component's context menu, and %e binds it to Ctrl+E or Cmd+E. It refreshes
    /// the rect and shows again, in list order, every listed view whose own GameObject is active.
    /// </summary>
    [ContextMenu("Realignment %e")]
    public void Realignment()
    {
        base.Redraw();
        CustomInit();

        List<int> list = new List<int>();
        for(int i = 0, max = _viewList.Count; i < max; ++i) {
            if(_viewList[i].gameObject.activeSelf == true) {
                list.Add(i);
            }
        }
        SetViews(list.ToArray());
    }

    public UIView GetShowView(int index)
    {
        if ( index < 0 || _showViewList.Count <= index ) {
            return null;
        }
        return _showViewList[index];
    }

    /// <summary>
    /// Replaces the shown views with those at the given indices, in the given order; out-of-range
    /// indices and repeats are skipped. With no indices, all children are hidden.
    /// </summary>
    public void SetViews(params int[] indexes)
    {
        List<UIView> tempViewList = new List<UIView>();

        for ( int i = 0 ; i < indexes.Length ; i++ ) {
            if ( indexes[i] < 0 || _viewList.Count <= indexes[i] )
                continue;
            if ( tempViewList.Contains(_viewList[indexes[i]]) )
                continue;
            tempViewList.Add(_viewList[indexes[i]]);
        }
        SetViewPosition(tempViewList);
    }

    /// <summary>
    /// Appends to the views already shown, keeping their order and skipping any that are already
    /// shown.
    /// </summary>
    public void AddViews(params int[] indexes)
    {
        List<UIView> tempViewList = new List<UIView>();

        tempViewList.AddRange(_showViewList);

        for ( int i = 0 ; i < indexes.Length ; i++ ) {
            if ( indexes[i] < 0 || _viewList.Count <= indexes[i] )
                continue;
            if ( tempViewList.Contains(_viewList[indexes[i]]) )
                continue;
            tempViewList.Add(_viewList[indexes[i]]);
        }
        SetViewPosition(tempViewList);
    }

    /// <summary>
    /// Drops the given views from those shown; indices that are not shown are ignored.
    /// </summary>
    public void RemoveViews(params int[] indexes)
    {
        List<UIView> tempViewList = new List<UIView>();

        tempViewList.AddRange(_showViewList);

        for ( int i = 0 ; i < indexes.Length ; i++ ) {
            if ( indexes[i] < 0 || _viewList.Count <= indexes[i] )
                continue;
            if ( !tempViewList.Contains(_viewList[indexes[i]]) )
                continue;
            tempViewList.Remove(_viewList[indexes[i]]);
        }
        SetViewPosition(tempViewList);
    }

    #endregion

    #region - SetViewPosition -
    private void SetViewPosition(List<UIView> views)
    {
        for ( int i = 0 ; i < _viewList.Count ; i++ ) {
            _viewList[i].gameObject.SetActive(false);
        }

        if(views == null) {
            _showViewList.Clear();
        } else {
            // The passed list becomes the shown list itself rather than a copy.
            _showViewList = views;
        }

        if( _showViewList.Count <= 0 ) {
            return;
        }

        switch ( _type ) {
        case Type.Vertical:
            SetVerticalViewPosition();

            break;
        case Type.Horizontal:
            SetHorizontalViewPosition();

            break;
        }
    }

    private void SetVerticalViewPosition()
    {
        // Views stack downward from the rect's height, first view highest, with _term between
        // them. Example: height 300, views of 100 and 50 and term 10 give a total of 160. Forward
        // places them at 200 and 140, Center starts at 300 - 70 = 230 and places them at 130 and
        // 70, and Backward starts at 160 and places them at 60 and 0.
        float startPos  = containerRect.height;
        float height    = 0f;
        // One gap fewer than views: n * term - term.
        float totalTerm = (_showViewList.Count * _term) - _term;

        for ( int i = 0 ; i < _showViewList.Count ; i++ ) {
            height += _showViewList[i].height;
        }

        switch ( _containerAlignment ) {
        case Alignment.Forward:

            break;
        case Alignment.Center:
            startPos    -= (_containerRect.height - (height + totalTerm)) * 0.5f;

            break;
        case Alignment.Backward:
            startPos    -= _containerRect.height - (height + totalTerm);

            break;
        }

        for ( int i = 0 ; i < _showViewList.Count ; i++ ) {
            startPos -= _showViewList[i].height;
            // Once a view's position would fall below minus the container height, that view and
            // all later ones stay inactive.
            if ( _containerRect.height < -startPos ) {
                break;
            }
            _showViewList[i].transform.localPosition = new Vector3(_showViewList[i].transform.localPosition.x,
                                                                    startPos,
                                                                    _showViewList[i].transform.localPosition.z);
            _showViewList[i].gameObject.SetActive(true);
            startPos -= _term;
        }
    }

    private void SetHorizontalViewPosition()
    {
        // The same layout along x: the first view sits at the right end and later ones further
        // left.
        float startPos  = containerRect.width;
        float width     = 0f;
        float totalTerm = (_showViewList.Count * _term) - _term;

        for ( int i = 0 ; i < _showViewList.Count ; i++ ) {
            width += _showViewList[i].width;
        }

        switch ( _containerAlignment ) {
        case Alignment.Forward:

            break;
        case Alignment.Center:
            startPos    -= (_containerRect.width - (width + totalTerm)) * 0.5f;

            break;
        case Alignment.Backward:
            startPos    -= _containerRect.width - (width + totalTerm);

            break;
        }

        for ( int i = 0 ; i < _showViewList.Count ; i++ ) {
            startPos -= _showViewList[i].width;
            if ( _containerRect.width < -startPos ) {
                break;
            }
            _showViewList[i].transform.localPosition = new Vector3(startPos,
                                                                    _showViewList[i].transform.localPosition.y,
                                                                    _showViewList[i].transform.localPosition.z);
            _showViewList[i].gameObject.SetActive(true);
            startPos -= _term;
        }
    }
    #endregion
}
