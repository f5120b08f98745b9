/*
 * Expandable menu whose three sub-buttons run the base menu behavior and then open, in turn, the
 * event mission board, the normal mission board and the tea time popup.
 */
using UnityEngine;

public class MissionMenuBar : SSExpandMenuBar
{
    [SerializeField]
    private MissionBoard _missionBoard = null;
    [SerializeField]
    private TeaTimePopupView _teatimePopupView = null;

    protected override void TouchSubMenu1Button(UIButton button)
    {
        base.TouchSubMenu1Button(button);
        _missionBoard.ShowEventBoard();
    }

    protected override void TouchSubMenu2Button(UIButton button)
    {
        base.TouchSubMenu2Button(button);
        _missionBoard.ShowNormalBoard();
    }

    protected override void TouchSubMenu3Button(UIButton button)
    {
        base.TouchSubMenu3Button(button);
        _teatimePopupView.ShowPopup();
    }
}
