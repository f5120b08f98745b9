/*
 * Lays out cells for a vertical scroll list inside a GridLayoutGroup. Init resets the index list
 * and sets the content height to the grid's top padding. Each AddItem call builds a cell through
 * makeCellDelegate, parents it under the panel, and sometimes adds one row's height to the
 * content. Init must run before AddItem, because it fetches the grid that AddItem reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VScrollView : MonoBehaviour
{

    public RectTransform contentRect;
    public GameObject panelObj;

    public GameObject ItemPrefab;

    private UnityEngine.UI.GridLayoutGroup grid;
    

    Action _selecItemAction;

    Vector3 scaleValue = new Vector3(1f, 1f, 0f);

    List<int> itemList = new List<int>();
    List<GameObject> objList = new List<GameObject>();

    public delegate GameObject MakeCellDelegateMethod(int index);
    /// <summary>
    /// AddItem calls this delegate at once, so callers can swap it between batches to mix cell
    /// kinds in one list.
    /// </summary>
    public MakeCellDelegateMethod makeCellDelegate;
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Only the index list is cleared here. Cells that were already created stay in place until
    /// RemovePanelChild destroys them.
    /// </summary>
    public void Init(Action selectItemAction = null)
    {
        itemList.Clear();
        grid = panelObj.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        _selecItemAction = selectItemAction;
        InitContentRect();
       
    }



    public void RemovePanelChild()
    {
        for(int i = 0; i < objList.Count; i++)
        {
            Destroy(objList[i]);
        }
        objList.Clear();
    }

    public void InitContentRect()
    {
        // Content starts with zero width and a height equal to the grid's top padding, and rows
        // are added to it by AddItem.
        Vector2 size = Vector2Pool.Get(0, 0);
        size.y += grid.padding.top;
        contentRect.sizeDelta = size;
        Vector2Pool.Release(size);
    }

    public void AddItem(int index)
    {
        itemList.Add(index);

        GameObject item = makeCellDelegate(index);
        objList.Add(item);
        // Cells are named by their 1-based position across every AddItem call since Init.
        item.name = itemList.Count.ToString();
        // The world position is set to the panel's before SetParent, which keeps world position by
        // default, and the grid layout then places the cell.
        item.transform.position = panelObj.transform.position;
        item.transform.SetParent(panelObj.transform);
        item.transform.localScale = scaleValue;
        
        // A new row starts when the count modulo constraintCount is 1, or on every item in a
        // single-column grid. With 3 columns, items 1, 4 and 7 start rows.
        if (((itemList.Count % grid.constraintCount) == 1) || grid.constraintCount == 1)
        {
            // Height is added only once the item count reaches the viewport height divided by the
            // cell height. For example, a 600 viewport with 200-high cells gives 3, so item 1 adds
            // nothing and item 4 adds cellSize.y + spacing.y.
            if(itemList.Count >= (((RectTransform)GetComponent<UnityEngine.UI.ScrollRect>().viewport).sizeDelta.y / item.GetComponent<RectTransform>().sizeDelta.y))
            {
               
                Vector2 sizeDelta = Vector2Pool.Get(contentRect.sizeDelta.x, contentRect.sizeDelta.y);
                sizeDelta.y += grid.cellSize.y + grid.spacing.y;
                contentRect.sizeDelta = sizeDelta;
                Vector2Pool.Release(sizeDelta);
            }
        }

    }

    public void TouchItem(int index)
    {
        Debug.Log("num: " + itemList[index]);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
