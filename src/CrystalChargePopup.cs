/*
 * Shows a confirmation popup with a title, the crystal price on one button and a localized cancel
 * label, and stores the pay callback. Confirming runs that callback and then hides the popup,
 * while cancelling only hides it. When the hide animation ends,
 * endOfHideItemPopupViewAnimationDelegate is called if one is set.
 */
using System;
using UnityEngine;

public class CrystalChargePopup : MonoBehaviour
{
    [SerializeField]
    private UIView mainView;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UIButton crystalButton;
    [SerializeField]
    private UIButton cancleButton;

    public Action _payActionDelegate;
    public Action endOfHideItemPopupViewAnimationDelegate;

    public void Show(string title, int crystalAmount, Action payAction)
    {
        titleLabel.text = title;
        crystalButton.SetTitle(UIControl.UIControlState.Normal, crystalAmount.ToString());
        cancleButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.ALERT_BUTTON_CANCEL));
        // This replaces any earlier pay action, so each Show carries only its own purchase.
        _payActionDelegate = payAction;

        AnimationEffect.PopupShowAnimation(mainView);

    }

    public void Hide()
    {
        // Returns at once while mainView is animating, so repeated touches start no second hide
        // animation.
        if (mainView.isAnimationPlaying) return;

        AnimationEffect.PopupHideAnimation(mainView, () =>
        {
            if (endOfHideItemPopupViewAnimationDelegate != null)
            {
                endOfHideItemPopupViewAnimationDelegate();
            }
        });
    }

    private void TouchCrystalChargeButton()
    {
        if (_payActionDelegate != null)
        {
            // The pay action runs first; the popup still hides when no pay action was given.
            _payActionDelegate();
        }
        Hide();
    }

    private void TouchCancleButton()
    {
        Hide();
    }
}
