/*
 * Pulses the star images by animating their x scale back and forth between 1 and 0.1, each leg
 * taking 0.5 s. Update advances every running animation with the frame time, and each finished
 * animation starts the opposite leg, so the loop never stops.
 */
using UnityEngine;

public class LoadingTitle : MonoBehaviour {

	[SerializeField] private System.Collections.Generic.List<UIImageView> _starImageView = new System.Collections.Generic.List<UIImageView>();

	private System.Collections.Generic.List<UIViewAnimationInfo_Float> _animationInfos = new System.Collections.Generic.List<UIViewAnimationInfo_Float> ();
	

	// Update is called once per frame
	void Update () {

		// One deltaTime value is shared by all animations in this frame.
		float deltaTime = Time.deltaTime;

		for (int i=0; i < _animationInfos.Count; i++) 
		{
			if(_animationInfos[i].CalculateAnimation(deltaTime))
			{
				UIViewAnimationInfo info = _animationInfos[i];
				// Decrementing i after removal keeps the next element from being skipped; a leg
				// added by CompleteAnimation is appended and so is still visited in this same
				// pass.
				_animationInfos.RemoveAt(i--);
				CompleteAnimation(info);
			}
		}
	}

	void Start()
	{
		StartAnimation(1.0f, 0.1f);
	}

	void StartAnimation(float start, float goal)
	{
		var animationInfo = new UIViewAnimationInfo_Float (0.5f, start, goal, ApplyShotAnimation);
		_animationInfos.Add (animationInfo);
	}

	void ApplyShotAnimation(UIViewAnimationInfo animationInfo)
	{
		var info = animationInfo as UIViewAnimationInfo_Float;

		for (int i=0;i < _starImageView.Count; i++) {
			// Only x changes, so the stars squash horizontally while y and z keep their values.
			_starImageView[i].transform.localScale = new Vector3 (info.currentValue, _starImageView[i].transform.localScale.y, _starImageView[i].transform.localScale.z);
		}
	}

	void CompleteAnimation(UIViewAnimationInfo animationInfo)
	{
		var info = animationInfo as UIViewAnimationInfo_Float;

		// Below 1 means the leg ended at 0.1, so the next leg grows back toward 1.
		if (info.currentValue < 1)
		{
			StartAnimation(0.1f, 1f);
		}
		else
		{
			StartAnimation(1, 0.1f);
		}
	}
}
