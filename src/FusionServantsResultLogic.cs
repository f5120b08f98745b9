/*
 * Plays the servant merge result scene. On entry the top bar slides up and the bottom bar slides
 * down by moveBarSpace, and then the merge LWF is loaded and played. When the LWF raises its
 * "info" event, a popup compares the old and new remaining merge count and level cap. Background
 * taps move through a set order: the first tap speeds up a running animation, and a later tap
 * either switches once to the arousal screen for a matching ServantArousal reward or returns two
 * scenes. On exit the bars slide back, after the popup hides if it is active. The two bool fields
 * share this progress between the handlers.
 */
using System;
using UnityEngine;

/**
 * 서번트 합성 애니메이션 처리
 */
public class FusionServantsResultLogic : LSSceneLogic
{
	[SerializeField]
	private FusionServantsRewardLWF fusionServantsRewardLWF;					// 서번트 LWF 객체

	/// <summary>
	/// Both bars are looked up by name each time the scene shows and may be null, so every use
	/// below checks for null first.
	/// </summary>
	private GameObject TopBar;
	private GameObject BottomBar;

	[SerializeField]
	private UIView RewardView;

	[SerializeField]
	private ServantArousal servantArousal;										// 서번트 각성 화면

	[SerializeField]
	private UIView ResultView;

	[SerializeField]
	private UIImageLabel PervFusionLabel;
	[SerializeField]
	private UIImageLabel PervLVLabel;
	[SerializeField]
	private UIImageView FusionArrow;
	[SerializeField]
	private UIImageView LVArrow;

	[SerializeField]
	private UIImageLabel NextFusionLabel;
	[SerializeField]
	private UIImageLabel NextLVLabel;

	/// <summary>
	/// Entry moves the top bar by +300 and the bottom bar by -300 in local y, and exit applies the
	/// opposite signs, so the bars end where they started only if this value is not changed between
	/// the two.
	/// </summary>
	private float moveBarSpace				= 300.0f;

	/// <summary>
	/// Becomes true when the result popup finishes showing, or on the first tap that skips the
	/// animation. Until it is true, taps cannot leave the scene or start the arousal screen.
	/// </summary>
	private bool bFusionServantsRewardLWF;
	/// <summary>
	/// Becomes true once the arousal screen starts. Later taps then neither restart it nor go back,
	/// because leaving is left to the arousal end delegate.
	/// </summary>
	private bool bServantArousal;

	/**
	 * 씬 최초 진입 - 최초 한번 실행
	 */
	protected override void SceneInit()
	{
		base.SceneInit();

		// 상단 backbutton delegate 설정
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	/**
	 * 씬 진입 애니메이션
	 */
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// The top bar gets no completion callback. Scene setup waits only on the bottom bar's 0.3s
		// slide, which runs at the same time.
		TopBar = GameObject.Find("TopBar");

		if (TopBar != null)
		{
			UIView topView = TopBar.GetComponent<UIView>();
			topView.ChangePositionAnimation(0.3f, TopBar.transform.localPosition.x, TopBar.transform.localPosition.y + moveBarSpace);
		}

		BottomBar = GameObject.Find("BottomBar");

		if (BottomBar != null)
		{
			UIView bottomView = BottomBar.GetComponent<UIView>();
			// CustomInit and endOfShowAnimation run in the bottom bar's completion callback. If
			// there is no bottom bar, they run immediately in the else branch.
			bottomView.ChangePositionAnimation(0.3f, BottomBar.transform.localPosition.x, BottomBar.transform.localPosition.y - moveBarSpace, delegate()
			{
				CustomInit();

				endOfShowAnimation();
			});
		}
		else
		{
			CustomInit();

			endOfShowAnimation();
		}
	}

	/**
	 * 씬 퇴장 애니메이션
	 */
	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		// An inactive result popup means the merge animation never reached the result, so the bars
		// return at once. Otherwise the popup hides first and the bars move in its callback.
		if (!ResultView.gameObject.activeInHierarchy)
		{
			// 탑바 위치 원복 롤백

			if (TopBar != null)
			{
				UIView topView = TopBar.GetComponent<UIView>();
				topView.ChangePositionAnimation(0.3f, TopBar.transform.localPosition.x, TopBar.transform.localPosition.y - moveBarSpace);
			}

			// 하단 바 위치 원복 후 백그라운드 블러 해제 진행
			if (BottomBar != null)
			{
				UIView bottomView = BottomBar.GetComponent<UIView>();
				bottomView.ChangePositionAnimation(0.3f, BottomBar.transform.localPosition.x, BottomBar.transform.localPosition.y + moveBarSpace, delegate()
				{
					// endOfHideAnimation 은 반드시 마지막에 호출
					// endOfHideAnimation 는 다음 씬으로 넘어가는 것을 의미
					endOfHideAnimation();
				});
			}
			else
			{
				endOfHideAnimation();
			}
		}
		else
		{
			AnimationEffect.PopupHideAnimation(ResultView, delegate()
			{
				// 탑바 위치 원복 롤백
				
				if (TopBar != null)
				{
					UIView topView = TopBar.GetComponent<UIView>();
					topView.ChangePositionAnimation(0.3f, TopBar.transform.localPosition.x, TopBar.transform.localPosition.y - moveBarSpace);
				}
				
				// 하단 바 위치 원복 후 백그라운드 블러 해제 진행
				if (BottomBar != null)
				{
					UIView bottomView = BottomBar.GetComponent<UIView>();
					bottomView.ChangePositionAnimation(0.3f, BottomBar.transform.localPosition.x, BottomBar.transform.localPosition.y + moveBarSpace, delegate()
					{
						// endOfHideAnimation 은 반드시 마지막에 호출
						// endOfHideAnimation 는 다음 씬으로 넘어가는 것을 의미
						endOfHideAnimation();
					});
				}
				else
				{
					endOfHideAnimation();
				}
			});
		}
	}

	private void CustomInit()
	{
		// Init loads the LWF, so it has to come before the handler is added and before
		// ShowRewardLWF plays it.
		fusionServantsRewardLWF.Init();

		// The "info" event opens the result popup and sets the speed back to 1, so a speed raised
		// by a skipping tap does not carry on after this point.
		fusionServantsRewardLWF.lwfRewardFusion.AddEventHandler("info", delegate(LWF.Movie movie, LWF.Button button)
		{
			ShowResultView();            
			fusionServantsRewardLWF.lwfRewardFusion.speed = 1;
		});

		fusionServantsRewardLWF.ShowRewardLWF(LSUIHandler.Inst.fusionServant.ServantID);
	}

	/**
	 * 결과 
	 */
	void ShowResultView()
	{
		// 보유한 서번트의 결과 값

		PervFusionLabel.text = (LSUIHandler.Inst.fusionServant.maxFusion - LSUIHandler.Inst.fusionServant.currentFusion).ToString(); 
		// Previous values come from fusionServant. The remaining merges are maxFusion minus
		// currentFusion, so max 5 and current 2 shows "3".
		PervLVLabel.text = LSUIHandler.Inst.fusionServant.maxLV.ToString();

		// Both next values show "0" unless the card is found in servants and a matching table row
		// exists.
		NextLVLabel.text = "0";
		NextFusionLabel.text = "0";
		if( LSHandler.Inst.servants.ContainsKey( LSUIHandler.Inst.fusionServant.cardID ) )
		{
			// FindLast returns the last dtServantLV row whose rarity matches the card and whose
			// ReqCard equals the card's current iFusion. That row's LevelMax becomes the next
			// level cap.
			_Datatable.ServantLV nextLevelData = Datatable.Inst.dtServantLV.FindLast( (obj) => LSUIHandler.Inst.fusionServant.Card_Rarity == obj.Rarity && LSHandler.Inst.servants[ LSUIHandler.Inst.fusionServant.cardID ].iFusion == obj.ReqCard );
			
			if( nextLevelData != null )
			{
				NextLVLabel.text = nextLevelData.LevelMax.ToString();
			}

			// The next merge count is filled in only when the servant's type entry has a Type
			// other than 3. Otherwise it stays "0".
			if( Datatable.Inst.dtServantType[ Datatable.Inst.dtServant[ LSHandler.Inst.servants[ LSUIHandler.Inst.fusionServant.cardID ].idServant ].typeID ].Type != 3 )
			{
				// Matching on rarity alone, FindLast takes the last row for that rarity. The label
				// is ReqCard minus iFusion, so ReqCard 10 with iFusion 4 shows "6".
				_Datatable.ServantLV nextFusionData = Datatable.Inst.dtServantLV.FindLast( (obj) => LSUIHandler.Inst.fusionServant.Card_Rarity == obj.Rarity );

				if( nextFusionData != null )
				{
					NextFusionLabel.text = ( nextFusionData.ReqCard - LSHandler.Inst.servants[ LSUIHandler.Inst.fusionServant.cardID ].iFusion).ToString();
				}
			}
		}

		// The arrows and next labels start fully transparent. After the popup opens, each arrow
		// fades in over 0.15s, and then its label does the same.
		FusionArrow.alpha = 0;
		LVArrow.alpha = 0;

		NextFusionLabel.alpha = 0;
		NextLVLabel.alpha = 0;
		AnimationEffect.PopupShowAnimation(ResultView, delegate()
		{
			FusionArrow.ChangeAlphaAnimation( 0.15f, 1.0f, delegate() {
				NextFusionLabel.ChangeAlphaAnimation( 0.15f, 1.0f );
			});

			LVArrow.ChangeAlphaAnimation( 0.15f, 1.0f, delegate() {
				NextLVLabel.ChangeAlphaAnimation( 0.15f, 1.0f );
			});

			bFusionServantsRewardLWF = true;
		});
	}

	private void TapBackgroundView(UITapGestureRecognizer tapGestureRecognizer)
	{
		// After the merge animation, any ServantArousal reward switches once to the arousal screen,
		// whose end returns two scenes back.
		foreach(LSHandler.Reward reward in LSUIHandler.Inst.rewards)
		{
			// This matches only after the merge result is reached or skipped and only if arousal
			// has not started yet. The break stops at the first matching reward.
			if(bFusionServantsRewardLWF && !bServantArousal && LSHandler.isCorrectReward(reward, null, "ServantArousal", new int[] { 0, 1 }) == true)
			{
				// The merge LWF and the result popup are hidden so that the arousal screen takes
				// over the view.
				fusionServantsRewardLWF.gameObject.SetActive(false);
				ResultView.gameObject.SetActive(false);
				// The first reward value is parsed as a long and the second as an int, both as
				// arousal parameters.
				servantArousal.Init(long.Parse(reward.values[0]), int.Parse(reward.values[1]));
				servantArousal.endOfAnimationDelegate = delegate()
				{
					EndEvent();
				};
				servantArousal.Play();

				bServantArousal = true;
				break;
			}
		}

		// A tap while the merge animation is still running only skips it: effects stop and the
		// speed goes to 5. The flag is set so the next tap can leave.
		if (!bFusionServantsRewardLWF)
		{
			fusionServantsRewardLWF.SkipRewardLWF();

			bFusionServantsRewardLWF = true;
		}
		else
		{
			// This branch goes back two scenes unless arousal is playing, in which case EndEvent
			// does the same when its animation ends.
			if(bServantArousal == false)
				SceneManager.Inst.BackSceneAsync(2);
		}
	}

	private void EndEvent()
	{
		SceneManager.Inst.BackSceneAsync(2);
	}
}
