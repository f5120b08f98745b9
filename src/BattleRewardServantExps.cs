/*
 * Runs the post-battle reward screen for servant experience, mileage and club points, and the
 * mileage item. Callers first feed data through SetBattleRewardExp, SetMileage and SetClubPoint,
 * then start stages with ShowBattleRewardExps, ShowBattlePoints and ShowBattlePointItem. The
 * experience stage chains a bouncing scroll opening, a staggered spin of each servant slot and the
 * experience gauge fills, counting outstanding animations with UIKitSynchronizer. Each stage ends
 * by calling endOfAnimationDelegate once and clearing it, so the caller must set it again before
 * starting the next stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleRewardServantExps : MonoBehaviour
{
	[SerializeField]
	private UIView thisView;
	[SerializeField]
	private RewardPlayer rewardPlayer;
	[SerializeField]
	private PeriodItemTitleState periodItemTitleState;
	[SerializeField]
	private PeriodItemTitleState periodItemTitleState2;

	[SerializeField]
	private UIView servantExpView;

	[SerializeField]
	private UISlicedImageView leftScrollImageView;
	[SerializeField]
	private UISlicedImageView rightScrollImageView;
	[SerializeField]
	private UIImageView bottomScrollImageView;
	[SerializeField]
	private UIMaskView bottomMaskView;

	[SerializeField]
	private List<BattleRewardServantExp> rewardServantExpList = new List<BattleRewardServantExp>();
	private List<BattleRewardServantExp> currentRewardExpList = new List<BattleRewardServantExp>();

	[SerializeField]
	private BattleRewardPoints battleRewardPoints;

	[SerializeField]
	private BattleRewardItem battleRewardItem;

	private LSHandler.Servant[] _servants;
	private int[] _idServants;
	private int[] _gainExps;
	private LSHandler.Reward _mileageReward;

	private const string RewardExpLwfName = "reward_exp";

	/*---------------------------------------------------
		VIEW const variables
	---------------------------------------------------*/
	private float leftScrollImageViewStartHeight = 15f;
	private float bottomScrollBarStartPositionY = 584;
	private float bottomScrollImageViewPositionY = 0f;
	/// <summary>
	/// Full side-scroll height when the bottom bar rests at its target; set in
	/// PlayOpenScrollAnimation and read by ApplyDownScrollBarAnimation.
	/// </summary>
	private float targetScrollImageHeight = 0f;

	public delegate void EndOfAnimationDelegateMethod();
	public EndOfAnimationDelegateMethod endOfAnimationDelegate;


	/// <summary>
	/// Gaps are removed from each array separately, so the three arrays must have gaps at the same
	/// positions or servant, id and gain for one index stop matching. Example: servants [A, null,
	/// B] become [A, B, null], and currentRewardExpList takes slots 0 and 1.
	/// </summary>
	public void SetBattleRewardExp(LSHandler.Servant[] servants, int[] idServants, int[] gainExps)
	{
		// 데이타 정리
		this._servants = this.AlignmentList<LSHandler.Servant>(servants, null, (LSHandler.Servant servant) =>
		{
			return (servant == null);
		});

		this._idServants = this.AlignmentList<int>(idServants, 0, (int idServant) =>
		{
			return (idServant == 0);
		});

		// -1 marks an empty gain so that a gain of 0 stays a real entry.
		this._gainExps = this.AlignmentList<int>(gainExps, -1, (int gainExp) =>
		{
			return (gainExp == -1);
		});

		this.currentRewardExpList.Clear();

		for (int i = 0; i < this._servants.Length; ++i)
		{
			if (this._servants[i] != null)
			{
				this.currentRewardExpList.Add(this.rewardServantExpList[i]);
			}
		}
	}

	public void SetMileage(int idMileage, int mileageTotalCount, int mileageAddCount, LSHandler.Reward mileageReward)
	{
		this.battleRewardPoints.SetMileage(idMileage, mileageTotalCount, mileageAddCount);
		this._mileageReward = mileageReward;
	}

	public void SetClubPoint(int totalPoint, int addPoint)
	{
		this.battleRewardPoints.SetClubPoint(totalPoint, addPoint);
	}

	/*---------------------------------------------------
		VIEW Action
	---------------------------------------------------*/
	public void ShowBattleRewardExps()
	{
		this.rewardPlayer.Play();
		this.servantExpView.gameObject.SetActive(true);
		this.periodItemTitleState.gameObject.SetActive(true);
		this.periodItemTitleState2.gameObject.SetActive(true);
		this.periodItemTitleState.SetEffect(ItemEffect.ServantEXP);
		this.periodItemTitleState2.SetEffect(ItemEffect.BossCardDropUp);

		// Invoke finds the method by name, so renaming PlayOpenScrollAnimation breaks the call
		// without a compile error.
		this.Invoke("PlayOpenScrollAnimation", 1f);
	}

	public void ShowBattlePoints()
	{
		var synchronizer = new UIKitSynchronizer();
		synchronizer.IncreaseCount();

		this.battleRewardPoints.endOfAnimationDelegate = () =>
		{
			synchronizer.DecreaseCount();
		};

		this.battleRewardPoints.ShowBattleRewardPoints();

		synchronizer.AddWaitEvent(() =>
		{
			if (this.endOfAnimationDelegate != null)
			{
				this.endOfAnimationDelegate();
				this.endOfAnimationDelegate = null;
			}
		});
	}

	public void ShowBattlePointItem()
	{
		// With no mileage reward the stage ends at once by firing and clearing the end delegate
		// directly.
		if (this._mileageReward != null)
		{
			this.battleRewardItem.ShowReward(this._mileageReward, () =>
			{
				if (this.endOfAnimationDelegate != null)
				{
					this.endOfAnimationDelegate();
					this.endOfAnimationDelegate = null;
				}
			});
		}
		else
		{
			if (this.endOfAnimationDelegate != null)
			{
				this.endOfAnimationDelegate();
				this.endOfAnimationDelegate = null;
			}
		}
	}
	/********************************************************************************
	* Utle Methods
	* ******************************************************************************/
	private T[] AlignmentList<T>(T[] objects, T defaultValue, Func<T, bool> nullChecker)
	{
		// Returns an array of the same length with every entry that nullChecker rejects dropped,
		// the rest kept in order at the front and the tail filled with defaultValue. Example: [0,
		// 7, 0, 9] with default 0 gives [7, 9, 0, 0].
		T[] returnValue = new T[objects.Length];

		for (int i = 0; i < returnValue.Length; ++i)
		{
			returnValue[i] = defaultValue;
		}

		int idx = 0;
		foreach (T v in objects)
		{
			if (nullChecker(v)) continue;
			returnValue[idx++] = v;
		}

		return returnValue;
	}

	/********************************************************************************
	 * Open Scroll Action
	 * ******************************************************************************/
	private void PlayOpenScrollAnimation()
	{
		this.bottomScrollImageView.StopAllAnimation(false);

		// Three slots per row, rounded up: 4 servants give 3 / 3 + 1 = 2 rows, 7 give 3, and 0
		// still give 1 because C# truncates -1 / 3 to 0.
		int rowGridCount = (this.currentRewardExpList.Count - 1) / 3 + 1;
		this.bottomScrollImageViewPositionY = ((3 - rowGridCount) * 183);

		float duringOpenScrollHeight = this.bottomScrollBarStartPositionY - this.bottomScrollImageViewPositionY;

		const float downDuration = 0.5f;
		// Seconds per unit of distance, so travelling the full 584 takes 0.5 s; every leg below
		// scales its distance by this.
		float timePerStartPositionY = downDuration / this.bottomScrollBarStartPositionY;
		// 세로줄이 적으면 스크롤할때 신나게 해주기 위해서 바운싱 값 추가
		float bounceValue = 100f - (3f - rowGridCount) * 20f;

		this.leftScrollImageView.height = this.leftScrollImageViewStartHeight;
		this.targetScrollImageHeight = this.leftScrollImageView.height + this.bottomScrollBarStartPositionY - this.bottomScrollImageViewPositionY;

		// Whole rows are switched on, so with 4 servants all 6 slots of two rows show, two of them
		// without a SetData call.
		for (int i = 0; i < 3 * rowGridCount; ++i)
		{
			this.rewardServantExpList[i].gameObject.SetActive(true);
		}

		// Five chained legs overshoot and settle: down to target - bounce, up to target + bounce,
		// then ± bounce / 2, then onto the target, with durations growing by factor. Example for
		// two rows: target 183, bounce 80, first leg reaches 103 in (401 + 80) × 0.5 / 584 ≈ 0.41
		// s. Every leg passes ApplyDownScrollBarAnimation so the side scrolls follow the bar, and
		// the slot reveal starts when the second leg ends.
		this.bottomScrollImageView.ChangePositionAnimation((duringOpenScrollHeight + bounceValue) * timePerStartPositionY, this.bottomScrollImageView.transform.localPosition.x, (this.bottomScrollImageViewPositionY) - bounceValue, UIView.AnimationCurveOption.EaseIn, () =>
		{
			this.bottomScrollImageView.ChangePositionAnimation((2f * bounceValue) * timePerStartPositionY * 1f, this.bottomScrollImageView.transform.localPosition.x, (this.bottomScrollImageViewPositionY) + bounceValue, UIView.AnimationCurveOption.EaseOut, () =>
			{
				this.PlayShowExpViewAnimation();
				this.bottomScrollImageView.ChangePositionAnimation((1.5f * bounceValue) * timePerStartPositionY * 1.5f, this.bottomScrollImageView.transform.localPosition.x, (this.bottomScrollImageViewPositionY) - bounceValue / 2f, UIView.AnimationCurveOption.EaseIn, () =>
				{
					this.bottomScrollImageView.ChangePositionAnimation((1f * bounceValue) * timePerStartPositionY * 2f, this.bottomScrollImageView.transform.localPosition.x, (this.bottomScrollImageViewPositionY) + bounceValue / 2f, UIView.AnimationCurveOption.EaseOut, () =>
					{
						this.bottomScrollImageView.ChangePositionAnimation((0.5f * bounceValue) * timePerStartPositionY * 2.5f, this.bottomScrollImageView.transform.localPosition.x, this.bottomScrollImageViewPositionY, UIView.AnimationCurveOption.EaseIn, null, (animationInfo) =>
						{
							this.ApplyDownScrollBarAnimation(animationInfo);
						}, 1);
					}, (animationInfo) =>
					{
						this.ApplyDownScrollBarAnimation(animationInfo);
					}, 1);
				}, (animationInfo) =>
				{
					this.ApplyDownScrollBarAnimation(animationInfo);
				}, 1);
			}, (animationInfo) =>
			{
				this.ApplyDownScrollBarAnimation(animationInfo);
			}, 1);
		}, (animationInfo) =>
		{
			this.ApplyDownScrollBarAnimation(animationInfo);
		}, 1);
	}

	private void PlayShowExpViewAnimation()
	{
		// Each slot adds one count and releases it after its spin plus a 0.2 s pause;
		// PlayExpAnimation starts only when all are released.
		var synchronizer = new UIKitSynchronizer();

		for (int i = 0; i < this.currentRewardExpList.Count; ++i)
		{
			synchronizer.IncreaseCount();

			this.currentRewardExpList[i].SetData(this._servants[i], this._idServants[i], this._gainExps[i]);

			// Slot i starts after 0.1 × i seconds and turns four times in 0.7 s. Example with
			// three slots: the last starts at 0.2 s and releases at 0.2 + 0.7 + 0.2 = 1.1 s.
			this.currentRewardExpList[i].thisView.PerformEvent((view) =>
			{
				view.ChangeSpinAnimation(0.7f, 360f * 4f, UIView.AnimationCurveOption.EaseOut, () =>
				{
					view.PerformEvent(() =>
					{
						synchronizer.DecreaseCount();
					}, 0.2f, 1);
				});
			}, (0.1f * i), 1);
		}

		synchronizer.AddWaitEvent(() =>
		{
			this.PlayExpAnimation();
		});
	}

	private void PlayExpAnimation()
	{
		var synchronizer = new UIKitSynchronizer();

		for (int i = 0; i < this.currentRewardExpList.Count; ++i)
		{
			// Slots failing isCorrectData are skipped and do not hold up the end delegate.
			if (this.currentRewardExpList[i].isCorrectData)
			{
				synchronizer.IncreaseCount();
				this.currentRewardExpList[i].endOfAnimationDelegate = () =>
				{
					synchronizer.DecreaseCount();
				};
				this.currentRewardExpList[i].PlayExpGaugeBarAnimation();
			}
		}

		synchronizer.AddWaitEvent(() =>
		{
			if (this.endOfAnimationDelegate != null)
			{
				endOfAnimationDelegate();
				this.endOfAnimationDelegate = null;
			}
		});
	}

	/********************************************************************************
	 * Hide Scroll Action
	 * ******************************************************************************/
	public void HideRewardExp()
	{
		this.rewardPlayer.HideTitle();
		this.periodItemTitleState.gameObject.SetActive(false);
		this.periodItemTitleState2.gameObject.SetActive(false);
		this.servantExpView.gameObject.SetActive(false);
		this.battleRewardPoints.gameObject.SetActive(false);
		this.battleRewardItem.gameObject.SetActive(false);
	}

	/********************************************************************************
	* Tap Action
	* ******************************************************************************/
	public void SpeedUpExpAnimation()
	{
		this.thisView.animationSpeed = 5f;
	}

	public void SpeedDownExpAnimation()
	{
		this.thisView.animationSpeed = 1f;
	}

	/********************************************************************************
	 * Animation Apply
	 * ******************************************************************************/
	private void ApplyDownScrollBarAnimation(UIViewAnimationInfo animationInfo)
	{
		UIViewAnimationInfo_Vector2 animation = animationInfo as UIViewAnimationInfo_Vector2;

		float ypos = animation.currentValue.y;
		// End
		float endValue = Mathf.Abs(this.bottomScrollBarStartPositionY - this.bottomScrollImageViewPositionY);
		// Progress is distance travelled over full distance; overshoot pushes it above 1. Example
		// for two rows: endValue 401, at y 103 currentValue is 481, ratio ≈ 1.2, so scrolls of
		// target 416 stretch to about 499.
		float currentValue = Mathf.Abs(this.bottomScrollBarStartPositionY - ypos);

		this.leftScrollImageView.height = this.targetScrollImageHeight * (currentValue / endValue);
		this.leftScrollImageView.clippingRegionBottom = 700f - this.leftScrollImageView.height;
		this.rightScrollImageView.height = this.targetScrollImageHeight * (currentValue / endValue);
		this.rightScrollImageView.clippingRegionBottom = 700f - this.rightScrollImageView.height;

		// The mask height tracks the bar's y plus its own height, so it follows every bounce.
		this.bottomMaskView.height = (ypos + this.bottomScrollImageView.height);
	}
}
