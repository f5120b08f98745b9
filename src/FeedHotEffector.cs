/*
 * Loops a pulse: each cycle resets to full alpha and scale 1, fades to alpha 0 while growing to
 * 1.2 over one second, then restarts one second after the scale animation completes.
 */
using UnityEngine;

public class FeedHotEffector : MonoBehaviour
{
	[SerializeField]
	private UIView _thisView;
	
	public void Start ()
	{
		PlayEffectAnimation();
	}
	
	private void PlayEffectAnimation ()
	{
		_thisView.alpha = 1f;
		_thisView.transform.localScale = new Vector3(1f, 1f, 1f);
		
		_thisView.ChangeAlphaAnimation(1f, 0f, UIView.AnimationCurveOption.EaseOut);
		
		_thisView.ChangeScaleAnimation(1f, 1.2f, 1.2f, UIView.AnimationCurveOption.EaseOut, 
			new UIViewAnimationInfo.AnimationCompleteDelegateMethod(() => { Invoke("PlayEffectAnimation", 1f); } ));
	}
}
