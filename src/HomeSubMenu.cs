/*
 * Scales the sub menu view up to 1.3 over 0.2 s while pressed and back to 1 on release. TouchUp
 * stops only the stored press animation and keeps the current scale, so shrinking starts from
 * wherever growth stopped.
 */
using UnityEngine;

public class HomeSubMenu : MonoBehaviour
{
    [SerializeField]
    private UIView homeSubMenuView = null;

    private UIViewAnimationInfo[] touchDownAnimation = null;

    public void TouchDown(UIButton button)
    {
        homeSubMenuView.StopAllAnimation(true);
        touchDownAnimation = homeSubMenuView.ChangeScaleAnimation(0.2f, 1.3f, 1.3f, UIView.AnimationCurveOption.EaseOut);
    }

    public void TouchUp(UIButton button)
    {
        float currentScaleX = homeSubMenuView.transform.localScale.x;
        float currentScaleY = homeSubMenuView.transform.localScale.y;

        homeSubMenuView.StopAnimations(true, touchDownAnimation);
        homeSubMenuView.transform.localScale = new Vector3(currentScaleX, currentScaleY, 1f);
        homeSubMenuView.ChangeScaleAnimation(0.2f, 1f, 1f, UIView.AnimationCurveOption.EaseIn);
    }
}
