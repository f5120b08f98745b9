/*
 * Plays a stamp effect using two images: the effect image starts at scale 2.3 and animates toward
 * 1. When that scale animation completes, the real stamp is shown and the effect animates toward
 * scale 2 while fading to zero alpha. After the fade completes, the effect image is hidden and the
 * caller's callback runs. ShowStamp and HideStamp only toggle the stamp image.
 */
using UnityEngine;

public class StampEffectAnimation : MonoBehaviour
{
    [SerializeField] private UIImageView _stampImageView;

    [SerializeField] private UIImageView _stampEffectImageView;

    public void ShowStamp()
    {
        _stampImageView.gameObject.SetActive(true);
    }

    public void HideStamp()
    {
        _stampImageView.gameObject.SetActive(false);
    }

    public void PlayStampEffectAnimation(System.Action endOfAnimation)
    {
        // 사용중일수도 있으니 마무리해준다.
        _stampEffectImageView.StopAllAnimation(false);

        // Setting for Effect
        _stampImageView.gameObject.SetActive(false);
        // The effect must be active with the stamp hidden so that only the effect is seen during
        // the scale-down phase.
        _stampEffectImageView.gameObject.SetActive(true);
        _stampEffectImageView.transform.localScale = new Vector3(2.3f, 2.3f, 1.0f);

        _stampEffectImageView.ChangeScaleAnimation(0.2f, 1.0f, 1.0f, UIView.AnimationCurveOption.Linear, () => 
        {
            this.ShowStamp();

            _stampEffectImageView.ChangeScaleAnimation(0.375f, 2.0f, 2.0f, UIView.AnimationCurveOption.Linear);
            _stampEffectImageView.ChangeAlphaAnimation(0.375f, 0.0f, UIView.AnimationCurveOption.Linear, () => 
            {
                _stampEffectImageView.gameObject.SetActive(false);
                // Runs only after the fade callback fires, and only if the caller passed a
                // non-null callback.
                endOfAnimation?.Invoke();
            });
        });
    }
}
