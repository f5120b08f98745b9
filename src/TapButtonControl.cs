/*
 * Keeps exactly one button of a serialized list selected, treating each button's marker as its
 * index in the list. Init selects the starting tab without calling the delegate. A tap on a
 * different tab reports it and then moves the selection.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TapButtonControl : MonoBehaviour {

    [SerializeField]
    private List<UIButton> tapButtonList;
    public List<UIButton> tapButtons {
        set {
            tapButtonList = value;
        }
    }

    private Action<TapButtonControl, UIButton, int> _touchButtonDelegate;
    private int currentButtonIndex = 0;
    public int currentIndex {
        get {
            return currentButtonIndex;
        }
    }

    public void Init(int initIndex = 0) {
        // An out-of-range index logs an error and leaves the selection unchanged; an empty list
        // always fails this check.
        if (initIndex >= tapButtonList.Count || initIndex < 0) {
            Debug.LogError("tap index err");
            return;
        }

        ChangeTapButton(initIndex);
    }

    public void SetButtonDelegate(Action<TapButtonControl, UIButton, int> touchButtonDelegate) {
        _touchButtonDelegate = touchButtonDelegate;
    }

    private void ChangeTapButton(int buttonIndex) {
        for (int i = 0; i < tapButtonList.Count; i++) {
            if(i == buttonIndex) {
                tapButtonList[i].isSelected = true;
            }
            else {
                tapButtonList[i].isSelected = false;
            }
        }

        currentButtonIndex = buttonIndex;
    }

    void TouchTapButton(UIButton touchedButton) {
        // Tapping the current tab does nothing. The delegate runs before ChangeTapButton, so
        // during it currentIndex still holds the previous tab.
        if(touchedButton.marker == currentButtonIndex)
            return;
        if(_touchButtonDelegate != null) {
            _touchButtonDelegate(this, touchedButton, touchedButton.marker);
        }
        ChangeTapButton(touchedButton.marker);
    }
}
