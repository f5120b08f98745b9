/*
 * Shows the empty-feed screen. The title text depends on whether the current user is exploring,
 * and the map button runs a repeating nudge animation.
 */
using UnityEngine;

public class EmptyFeed : MonoBehaviour {
    [SerializeField] UILabel titleLabel;
    [SerializeField] UIButton goMapButton;

    float _originalPositionX;

    void Start()
    {
        _originalPositionX = goMapButton.transform.localPosition.x;

        ButtonMoveLeftAnimation();
    }

    void OnEnable()
    {
        if(LSHandler.Inst.user.isExploring)
        {
            titleLabel.text = DatatableManager.GetUIText(UIText.FEED_EMPTYFEED_AND_EXPLORING_TITLE);
        }
        else
        {
            titleLabel.text = DatatableManager.GetUIText(UIText.FEED_EMPTYFEED_TITLE);
        }
    }

    void ButtonMoveLeftAnimation()
    {
        // Slides the button 30 units right over one second, snaps it back to the x captured in
        // Start, then calls itself again after 0.3 seconds, so the nudge repeats with no end.
        goMapButton.ChangePositionAnimation(1f, _originalPositionX + 30f, goMapButton.transform.localPosition.y, UIView.AnimationCurveOption.EaseOut, () => {
            goMapButton.transform.localPosition = new Vector3(_originalPositionX, goMapButton.transform.localPosition.y, goMapButton.transform.localPosition.z);
            Invoke("ButtonMoveLeftAnimation", 0.3f);
        });
    }
}
