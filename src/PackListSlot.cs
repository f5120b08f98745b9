/*
 * Holds the PackSlot components assigned to one row of pack slots. SetData has an empty body.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PackListSlot : MonoBehaviour {
    
    public List<PackSlot> slotList;
    public void SetData(int index, List<_Datatable.PvPPackShop> list, Action action)
    {

    }
}
