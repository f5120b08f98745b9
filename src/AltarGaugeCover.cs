/*
 * Shows the first gaugeCount cover images. When summonable they are tinted red at z -1.5,
 * otherwise white at z -0.5, and the view's alpha then pulses in an endless loop. gaugeCount must
 * not exceed the number of cover images. A count of 0 hides every cover and starts no animation.
 */
using System.Collections.Generic;

using UnityEngine;

public class AltarGaugeCover : MonoBehaviour 
{
	static float frontZOffset = -1.5f;
	static float backZOffset = -0.5f;
	
	static Color frontCoverColor = new Color(1f, 0f, 0f, 1f);
	static Color backCoverColor = new Color(1f, 1f, 1f, 1f);

	[SerializeField] UIView _thisView;
	
	int _gaugeCount;
	
	[SerializeField] List<UIImageView> _coverImageViews = new List<UIImageView>();
	
	public void Show(int gaugeCount, bool isSummonable)
	{
		_gaugeCount = gaugeCount;
		
		for (int i = 0; i < _coverImageViews.Count; ++i)
		{
			_coverImageViews[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < _gaugeCount; ++i)
		{
			_coverImageViews[i].gameObject.SetActive(true);
		}
		
		if (_gaugeCount > 0)
		{
			float coverZOffset;
			
			Color coverColor;

			if (isSummonable)
			{
				coverZOffset = frontZOffset;
				
				coverColor = frontCoverColor;
			}
			else
			{
				coverZOffset = backZOffset;
				
				coverColor = backCoverColor;
			}
			
			// Z Depth
			_thisView.transform.localPosition = new Vector3(_thisView.transform.localPosition.x,
			                                                _thisView.transform.localPosition.y,
			                                                coverZOffset);
			
			// Cover Color
			for (int i = 0; i < _gaugeCount; ++i)
			{
				_coverImageViews[i].backgroundColor = coverColor;
			}
			
			StartAnimation();
		}
	}
	
	void StartAnimation()
	{
		// The pulse starts from half opacity, and the loop begins through Invoke with no delay.
		_thisView.alpha = 0.5f;
		
		Invoke("LoopAnimation", 0f);
	}
	
	void LoopAnimation()
	{
		// One cycle goes 0.5→0 (0.32 s), →0.2 (0.33 s), →0 (0.33 s), →0.5 (0.25 s), about 1.23 s
		// in total. The last callback then starts the next cycle.
		_thisView.ChangeAlphaAnimation(0.32f, 0f, UIView.AnimationCurveOption.Linear, delegate()
		{
			_thisView.ChangeAlphaAnimation(0.33f, 0.2f, UIView.AnimationCurveOption.Linear, delegate()
			{
				_thisView.ChangeAlphaAnimation(0.33f, 0f, UIView.AnimationCurveOption.Linear, delegate()
				{
					_thisView.ChangeAlphaAnimation(0.25f, 0.5f, UIView.AnimationCurveOption.Linear, delegate()
					{
						Invoke("LoopAnimation", 0f);
					});
				});
			});
		});
	}
}
