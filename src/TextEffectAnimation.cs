/*
 * Plays a one-shot banner effect: a text image that shrinks in and bounces, a fading copy that
 * grows away, three particle sprites, and an expanding circle and ring, all timed by delayed
 * events on mainView. Play resets every view through Init, picks the text sprites from the
 * type-to-name table built in Awake, and starts the particle, text and circle sequences together.
 * Only the three particle sequences are counted through the synchronizer; when their wait event
 * runs, the effect either hides itself and calls the completion delegate, or waits for
 * TappedTextEffect when autoHide is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextEffectAnimation : MonoBehaviour 
{
	public delegate void AnimationCompleteDelegate();

	/* module_level_variable */
	private Dictionary<TextEffectType, string> _textImageNameDic = new Dictionary<TextEffectType, string>();

	//animation data
	private string _textImageName = string.Empty;
	private string _textWhiteImageName = string.Empty;
	/// <summary>
	/// Used as a single-frame step, both as a tween duration and, tripled, as a pause of 0.06
	/// seconds.
	/// </summary>
	private float _oneFrameTime = 0.02f;
	private float _fadeOutDuration = 0.3f;
	/// <summary>
	/// The start times are delays measured from the moment Play schedules them, so the particles
	/// begin at 0.2, 0.3 and 0.4 seconds.
	/// </summary>
	private float _rightParticleStartTime = 0.2f;
	private float _leftParticleStartTime = 0.3f;
	private float _centerParticleStartTime = 0.4f;
	private float _mainTextSizeDownDuration = 0.26f;
	private float _mainTextHeightUpDuration1 = 0.1f;
	private float _mainTextHeightUpDuration2 = 0.12f;
	private float _mainTextHeightUpDuration3 = 0.08f;
	private float _disappearingTextSizeUpStartTime = 0.2f;
	private float _disappearingTextSizeUpDuration = 0.2f;
	private float _circleSizeUpStartTime = 0.18f;
	private float _circleSizeUpDuration = 0.18f;
	private float _ringSizeUpStartTime = 0.28f;
	private float _ringSizeUpDuration = 0.18f;


	/// <summary>
	/// Host view whose PerformEvent schedules every delayed step, and each nested delay counts from
	/// when its enclosing step runs.
	/// </summary>
	public UIView mainView;
	public UISpriteAnimationImageView rightParticleSpriteAnimation;
	public UISpriteAnimationImageView leftParticleSpriteAnimation;
	public UISpriteAnimationImageView centerParticleSpriteAnimation;
	public UIImageView mainTextImageView;
	public UIImageView mainWhiteTextImageView;
	public UIImageView disappearingTextImageView;
	public UIImageView circleImageView;
	public UIImageView ringImageView;

	public GameObject textObject;
	public TextEffectType textEffectType;
	private AnimationCompleteDelegate _animationCompleteDelegate;
	/// <summary>
	/// Set only once all three particle fades have reported back; TappedTextEffect checks it to
	/// ignore taps before that.
	/// </summary>
	private bool _isEndAnimation;
	private UIKitSynchronizer _animationSynchronizer;
	/// <summary>
	/// When true the effect closes itself after the particles finish; when false it stays on screen
	/// until TappedTextEffect runs.
	/// </summary>
	public bool autoHide = true;
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	void Awake () 
	{
		// Dictionary.Add throws on a duplicate key, so this table must be filled once per
		// instance.
		this._textImageNameDic.Add(TextEffectType.LevelUp, "levelup");
		this._textImageNameDic.Add(TextEffectType.ExplorationComplete, "explorationcomplete");
		this._textImageNameDic.Add(TextEffectType.SkillUp, "skillup");
		this._textImageNameDic.Add(TextEffectType.LessonComplete, "lessoncomplete");
		this._textImageNameDic.Add(TextEffectType.Success, "success");
		this._textImageNameDic.Add(TextEffectType.ClubOpen, "clubopen");
		this._textImageNameDic.Add(TextEffectType.MissionComplete, "missioncomplete");
		this._textImageNameDic.Add(TextEffectType.Good, "good");
		this._textImageNameDic.Add(TextEffectType.Great, "great");
		this._textImageNameDic.Add(TextEffectType.Perfect, "perfect");

		this._animationSynchronizer = new UIKitSynchronizer();
	}

	public void Play(AnimationCompleteDelegate animationCompleteDelegate = null)
	{
		// An active object means an effect is still showing, so a second Play is ignored until
		// EndOfTextEffectAnimation deactivates it.
		if(this.gameObject.activeSelf == true)
			return;

		// Init clears the completion delegate, so it must run before the delegate is stored below.
		this.Init();

		if(this.textEffectType == TextEffectType.None)
		{
			this.textObject.gameObject.SetActive(false);
		}
		else
		{
			this.textObject.gameObject.SetActive(true);

			// A type that is neither None nor added in Awake throws KeyNotFoundException here.
			this._textImageName = this._textImageNameDic[this.textEffectType];
			this._textWhiteImageName = this._textImageName + "_white";

			//Sprite Setting
			this.mainTextImageView.SetTk2dImage(this._textImageName);
			this.mainWhiteTextImageView.SetTk2dImage(this._textWhiteImageName);
		}

		this._animationCompleteDelegate = animationCompleteDelegate;

		// Only these seven types play the sound; Good, Great, Perfect and None play nothing.
		switch (this.textEffectType) 
		{
		case TextEffectType.LevelUp:
		case TextEffectType.ExplorationComplete:
		case TextEffectType.SkillUp:
		case TextEffectType.LessonComplete:
		case TextEffectType.Success:
		case TextEffectType.ClubOpen:
		case TextEffectType.MissionComplete:
			SoundManager.Inst.PlayEffect(SoundEffect.LEVEL_UP);
			break;
		}

		this.PlayAllParticleSpriteAnimation();
		this.PlayAllTextAnimation();
		this.PlayCircleAnimation();
	}

	
	/// <summary>
	/// Restores every view to its starting alpha, scale and anchor so a replay starts from the same
	/// state as the first run.
	/// </summary>
	private void Init()
	{
		this.gameObject.SetActive(true);

		this._animationCompleteDelegate = null;

		//Animation Setting
		//alpha
		this.rightParticleSpriteAnimation.alpha = 1.0f;
		this.leftParticleSpriteAnimation.alpha = 1.0f;
		this.centerParticleSpriteAnimation.alpha = 1.0f;

		//position
		this.mainTextImageView.anchorPoint = UIView.AnchorPoint.MiddleCenter;
		// Keeps z so the view's depth ordering is left unchanged.
		this.mainTextImageView.transform.localPosition = new Vector3(0, 0, this.mainTextImageView.transform.localPosition.z);

		//scale
		this.mainTextImageView.transform.localScale = new Vector3(3.5f, 3.5f, 1.0f);

		//setAlpha
		this.mainWhiteTextImageView.alpha = 0.5f;

		//scale
		this.mainWhiteTextImageView.transform.localScale = new Vector3(3.5f, 3.5f, 1.0f);

		//setAlpha
		this.disappearingTextImageView.alpha = 0.5f;
		//scale
		this.disappearingTextImageView.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		//setAlpha
		this.circleImageView.alpha = 1.0f;
		//scale
		this.circleImageView.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		//setAlpha
		this.ringImageView.alpha = 0.7f;
		//scale
		this.ringImageView.transform.localScale = new Vector3(4.0f, 4.0f, 1.0f);
	}


	#region Text Animation
	private void PlayAllTextAnimation()
	{
		this.PlayMainTextSizeDownAnimation();
		this.PlayDisappearingTextAnimation();
	}

	private void PlayMainTextSizeDownAnimation()
	{
		// Over 0.26 seconds the text shrinks from 3.5 to 1.0 while its white copy fades from 0.5
		// to 0, making it look like it lands with a flash.
		this.mainTextImageView.ChangeAlphaAnimation(this._mainTextSizeDownDuration, 1.0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		this.mainWhiteTextImageView.ChangeAlphaAnimation(this._mainTextSizeDownDuration, 0.0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);

		this.mainWhiteTextImageView.ChangeScaleAnimation(this._mainTextSizeDownDuration, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
		// The bounce may only start once the shrink ends, since it moves the anchor and would
		// fight an unfinished scale tween.
		this.mainTextImageView.ChangeScaleAnimation(this._mainTextSizeDownDuration, 1.0f, 1.0f, UIView.AnimationCurveOption.EaseOut, delegate() 
			{
				this.PlayMainTextHeightUpAnimation();
			}, null, 1);
	}

	/// <summary>
	/// Stretches and squashes the text vertically in chained tweens, each starting in the previous
	/// one's completion callback.
	/// </summary>
	private void PlayMainTextHeightUpAnimation()
	{
		//pivot modification
		this.mainTextImageView.anchorPoint = UIView.AnchorPoint.BottomLeft;
		// Moving the anchor to the bottom-left and shifting by half the size keeps the image where
		// it was, so vertical scaling grows up from the bottom edge; a 200 by 80 image sits at
		// (-100, -40).
		this.mainTextImageView.transform.localPosition = new Vector3(-this.mainTextImageView.width / 2.0f, -this.mainTextImageView.height / 2.0f, this.mainTextImageView.transform.localPosition.z);					

		// Y scale runs 1.0 to 1.8 in 0.1 s, back to 1.0 in one frame, snaps to 0.5 and returns to
		// 1.0 in 0.12 s, pauses three frames, then 1.0 to 1.5 in 0.08 s, snaps to 0.8 and returns
		// to 1.0 in one frame.
		this.mainTextImageView.ChangeScaleAnimation(this._mainTextHeightUpDuration1, 1.0f, 1.8f, UIView.AnimationCurveOption.Linear, delegate() 
		{
			this.mainTextImageView.ChangeScaleAnimation(this._oneFrameTime, 1.0f, 1.0f, UIView.AnimationCurveOption.Linear, delegate()
			{
				this.mainTextImageView.transform.localScale = new Vector3(1.0f, 0.5f, 1.0f);
				this.mainTextImageView.ChangeScaleAnimation(this._mainTextHeightUpDuration2, 1.0f, 1.0f, UIView.AnimationCurveOption.Linear, delegate()
				{
					this.mainView.PerformEvent(delegate() 
					{
						this.mainTextImageView.ChangeScaleAnimation(this._mainTextHeightUpDuration3, 1.0f, 1.5f, UIView.AnimationCurveOption.Linear,  delegate() 
						{
							this.mainTextImageView.transform.localScale = new Vector3(1.0f, 0.8f, 1.0f);
							this.mainTextImageView.ChangeScaleAnimation(this._oneFrameTime, 1.0f, 1.0f);
						}, null, 1);
					}, this._oneFrameTime * 3);
				}, null, 1);
			}, null, 1);
		}, null, 1);				
	}

	/// <summary>
	/// At 0.2 seconds the copy fades from 0.5 to 0 while stretching to 2 wide and 5 tall over 0.2
	/// seconds, then hides itself.
	/// </summary>
	private void PlayDisappearingTextAnimation()
	{
		this.mainView.PerformEvent(delegate() 
		{ 
			this.disappearingTextImageView.gameObject.SetActive(true);
			this.disappearingTextImageView.ChangeAlphaAnimation(this._disappearingTextSizeUpDuration, 0.0f);

			this.disappearingTextImageView.ChangeScaleAnimation(this._disappearingTextSizeUpDuration, 2.0f, 5.0f, UIView.AnimationCurveOption.Linear, delegate() 
			{ 
				this.disappearingTextImageView.gameObject.SetActive(false);
			}, null, 1);
		}, this._disappearingTextSizeUpStartTime);
	}
	#endregion



	#region Particle Animation
	private void PlayAllParticleSpriteAnimation()
	{
		// Each count goes up before its particle is scheduled and comes down only in that
		// particle's fade-out callback, so the wait event is tied to all three fades.
		this._animationSynchronizer.IncreaseCount();
		this.mainView.PerformEvent(delegate() 
		{
			this.PlayParticleSpriteAnimation(this.rightParticleSpriteAnimation, delegate() 
			{
				this._animationSynchronizer.DecreaseCount();
			});
		}, this._rightParticleStartTime);

		this._animationSynchronizer.IncreaseCount();
		this.mainView.PerformEvent(delegate() 
		{
			this.PlayParticleSpriteAnimation(this.leftParticleSpriteAnimation, delegate() 
			{
				this._animationSynchronizer.DecreaseCount();
			});
		}, this._leftParticleStartTime);

		this._animationSynchronizer.IncreaseCount();
		this.mainView.PerformEvent(delegate() 
		{
			this.PlayParticleSpriteAnimation(this.centerParticleSpriteAnimation, delegate() 
			{
				this._animationSynchronizer.DecreaseCount();
			});
		}, this._centerParticleStartTime);

		this._animationSynchronizer.AddWaitEvent(delegate() 
		{
			this._isEndAnimation = true;
           

			if (this.autoHide == true)
			{
				// The end is deferred through PerformEvent rather than called inside the
				// synchronizer callback.
				this.mainView.PerformEvent(delegate() 
				{
					this.EndOfTextEffectAnimation();
				});
			}
		});
	}

	/// <summary>
	/// Plays the sprite sequence from frame 0, then fades it to zero alpha over 0.3 seconds before
	/// reporting through endOfAnimation, which may be null.
	/// </summary>
	private void PlayParticleSpriteAnimation(UISpriteAnimationImageView particleSpriteAnimation, Action endOfAnimation)
	{
		particleSpriteAnimation.Play(0, delegate() 
		{
			particleSpriteAnimation.ChangeAlphaAnimation(this._fadeOutDuration, 0.0f, UIView.AnimationCurveOption.Linear, delegate() 
			{
				if(endOfAnimation != null)
				{
					endOfAnimation();
				}
			});
		});
	}
	#endregion




	#region Circle Animation
	private void PlayCircleAnimation()
	{
		this.mainView.PerformEvent(delegate() 
		{ 
			// This delay is nested inside the circle's own delay, so the ring starts 0.18 + 0.28 =
			// 0.46 seconds after Play.
			this.mainView.PerformEvent(this.PlayRingAnimation, this._ringSizeUpStartTime);

			this.circleImageView.gameObject.SetActive(true);
			this.circleImageView.ChangeAlphaAnimation(this._circleSizeUpDuration, 0.0f);
			// Circle grows from 1 to 5 and fades from 1 to 0 over 0.18 seconds; the ring likewise
			// grows from 4 to 8 while fading from 0.7.
			this.circleImageView.ChangeScaleAnimation(this._circleSizeUpDuration, 5.0f, 5.0f, UIView.AnimationCurveOption.Linear, delegate() 
			{ 
				this.circleImageView.gameObject.SetActive(false);
			}, null, 1);					
		}, this._circleSizeUpStartTime);
	}

	private void PlayRingAnimation()
	{
		this.ringImageView.gameObject.SetActive(true);
		this.ringImageView.ChangeAlphaAnimation(this._ringSizeUpDuration, 0.0f);
		this.ringImageView.ChangeScaleAnimation(this._ringSizeUpDuration, 8.0f, 8.0f, UIView.AnimationCurveOption.Linear, delegate() 
		{ 
			this.ringImageView.gameObject.SetActive(false);
		}, null, 1);
	}
	#endregion



	#region End Of Animation
	private void EndOfTextEffectAnimation()
	{
		// Deactivating first reopens Play's activeSelf guard, so the completion delegate can start
		// the effect again.
		this.gameObject.SetActive(false);

		if (this._animationCompleteDelegate != null) 
		{
			this._animationCompleteDelegate();
		}
	}

	private void TappedTextEffect()
	{
		// Clearing the flag before ending makes a second tap do nothing, so the completion
		// delegate runs once per play.
		if (this._isEndAnimation == true && this.autoHide == false) 
		{
			this._isEndAnimation = false;
			this.EndOfTextEffectAnimation();	
		}
	}
	#endregion
}
