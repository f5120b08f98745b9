/*
 * Plays a bomb effect: it shows this object, plays a sound for the bomb type, runs the sprite
 * animation chosen by that type and grows it, then brings in a success or failure title. Two
 * separate endings follow. The object hides itself when the sprite animation finishes. The
 * caller's callback runs only after the title has faded back out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FondForestBombEffector : MonoBehaviour
{
    private static string BombSuccess = "bomb_success";
    private static string BombFailed = "bomb_failed";

    public enum BombType
    {
        Normal,
        Water,
    }
    [SerializeField]
    private UISpriteAnimationImageView _spriteAnimationImageView;

    [SerializeField]
    private UIImageView _titleImageView;

    [SerializeField]
    private List<UISpriteAnimation> _spriteAnimation;

    public void ShowEffect(BombType bombType, bool success, System.Action endOfAnimation)
    {
        this.gameObject.SetActive(true);

        switch (bombType)
        {
            case BombType.Normal:
                SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_BOMB_NORMAL);
                break;

            case BombType.Water:
                SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_BOMB_WATER);
                break;
        }

        // The list is indexed by the enum's integer value, so its order must match BombType:
        // Normal is 0 and Water is 1. A shorter list throws here.
        UISpriteAnimation sprAnimation = _spriteAnimation[(int)bombType];
        _spriteAnimationImageView.ChangeSpriteAnimiation(sprAnimation);
        _spriteAnimationImageView.Play(0, () => 
            {
                this.gameObject.SetActive(false);
            }
            );

        // Resetting the scale before the scale animation makes each call start from the same size,
        // not from where a previous run left it.
        _spriteAnimationImageView.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
        _spriteAnimationImageView.ChangeScaleAnimation(0.6f, 2.1f, 2.1f, UIView.AnimationCurveOption.EaseOut, null);

        _titleImageView.SetTk2dImage(success == true ? BombSuccess: BombFailed);
        // The title starts invisible and zero-sized. It fades and scales in, and only after the
        // scale-in completes does it fade out and fire endOfAnimation.
        _titleImageView.alpha = 0.0f;
        _titleImageView.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        _titleImageView.ChangeAlphaAnimation(0.2f, 1.0f, UIView.AnimationCurveOption.EaseOut);
        _titleImageView.ChangeScaleAnimation(0.2f, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut,
            () => 
            {
                _titleImageView.ChangeAlphaAnimation(0.2f, 0.0f, UIView.AnimationCurveOption.EaseOut,
                    () =>
                    {
                        if (endOfAnimation != null)
                        {
                            endOfAnimation();
                        }
                    }
                    );
            }
        );
    }
}
