/*
 * Keeps a static list of enabled popups in the order they were enabled. CloseLastPopup asks the
 * most recently enabled popup to close, unless it is already closing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupViewController
{
    static List<PopupViewBase> popups = new List<PopupViewBase>();
    
    static public void AddPopup(PopupViewBase popupView)
    {
        popups.Add(popupView);
    }
    
    static public void RemovePopup(PopupViewBase popupView)
    {
        // List.Remove drops only the first matching entry.
        popups.Remove(popupView);
    }

    static public void CloseLastPopup() 
    {
        if (popups.Count <= 0)
        {
            return;
        }
        
        var lastPopup = popups[popups.Count - 1];

        if (lastPopup.IsClosing())
        {
            return;
        }
        
        lastPopup.CallClose();
    } 
    
    static public bool IsEmpty()
    {
        return popups.Count <= 0;
    }
}
