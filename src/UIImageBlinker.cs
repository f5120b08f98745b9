/*
 * Fades the attached UIImageView, or failing that an Image, in and out endlessly while enabled,
 * with LeanTween tweens on this GameObject that OnDisable cancels.
 */
using UnityEngine;

public class UIImageBlinker : MonoBehaviour {
    
	UIImageView view = null;
    UnityEngine.UI.Image m_Image;
    
    private void OnEnable () {
		// 초기화 
		view = GetComponent<UIImageView>();
        m_Image = GetComponent<UnityEngine.UI.Image>();
        
		Blink();
	}

	private void OnDisable () {
		// Cancelling these tweens also ends the Blink loop, which only restarts from a completion
		// callback.
		LeanTween.cancel(gameObject);
	}

	void Blink () {
        // A cycle is a one-second rise from alpha 0 to 1, then a one-second fall; the fall's
        // completion calls Blink again. With neither component, nothing animates.
        if(view != null)
        {
            LeanTween.value(gameObject, 0, 1, 1).setOnUpdate((float x) => {
                view.alpha = x;
            })
            .setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(() => {
                LeanTween.value(gameObject, 1, 0, 1).setOnUpdate((float x) => {
                    view.alpha = x;
                })
                .setEase(LeanTweenType.easeInExpo)
                .setOnComplete(Blink);
            });
        }
        else if(m_Image != null)
        {
            LeanTween.value(gameObject, 0, 1, 1).setOnUpdate((float x) => {
                m_Image.SetAlpha(x);
            })
            .setEase(LeanTweenType.easeOutExpo)
            .setOnComplete(() => {
                LeanTween.value(gameObject, 1, 0, 1).setOnUpdate((float x) => {
                    m_Image.SetAlpha(x);
                })
                .setEase(LeanTweenType.easeInExpo)
                .setOnComplete(Blink);
            });
        }
	}
}
