/*
 * Shows the servant transform result. On entry the top and bottom bars hide, and after 0.3s the
 * transform rewards are collected and the reward LWF plays. When its end delegate fires, the scene
 * goes back one scene, while the back button goes back two. On exit the bars show again and
 * endOfHideAnimation runs after 0.3s.
 */
using System;
using UnityEngine;

public class ServantShopTransformResultLogic : LSSceneLogic
{
	[SerializeField]
	private ServantShopTransformRewardLWF rewardLwf;					// LWF 객체

	/**
	 * 씬 최초 진입
	 */
	protected override void SceneInit()
	{
		base.SceneInit();

		// 상단 백버튼 Delegate 설정
		SceneManager.Inst.SetBackButtonDelegate(delegate()
		{
			SceneManager.Inst.BackSceneAsync(2);
		});
	}

	private void CustomInit()
	{
		long idServantTo = 0;
		LSHandler.Reward itemReward = null;
		
		// If several Servant rewards match, the last one wins. If none match, idServantTo stays 0,
		// which makes rewardLwf hide its card.
		foreach(LSHandler.Reward reward in LSUIHandler.Inst.rewards)
		{
			if(LSHandler.isCorrectReward(reward, "servantChange", "Servant") == true)
			{
				idServantTo = long.Parse(reward.values[0]);
			}
			else if(LSHandler.isCorrectReward(reward, "servantChange", "Item", new int[] { 0, 1 }) == true)
			{
				itemReward = reward;
			}
		}

		// The scene data entry "ServantTransform" is cast to int and used as the id of the servant
		// being transformed.
		rewardLwf.Init((int)LSUIHandler.Inst.dicSceneData[ "ServantTransform" ], idServantTo, itemReward);
		rewardLwf.Play();
		// The delegate is assigned after Play starts. rewardLwf raises it only from Stop, which
		// runs on a background tap.
		rewardLwf.endOfAnimationDelegate = delegate ()
		{
			SceneManager.Inst.BackSceneAsync(1);
        };
	}

	/**
	 * 씬 진입 애니메이션
	 */
	protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
	{
		// 상단 바 숨겨주기
		base.ShowAnimation(delegate ()
		{
            TopBar.Inst.HideAnimation(true);
			BottomBar.Inst.HideAnimation(true);

			BottomBar.Inst.GetComponent<UIView>().PerformEvent(delegate ()
			{
				CustomInit();
			}, 0.3f);
			endOfShowAnimation();
		}, endedShowAnimationEvent);
	}

	/**
	 * 씬 퇴장 애니메이션
	 */
	protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
	{
		// 상단 바 보여주기
		TopBar.Inst.ShowAnimation(true);
		BottomBar.Inst.ShowAnimation(true);

		BottomBar.Inst.GetComponent<UIView>().PerformEvent(endOfHideAnimation, 0.3f);
	}
}
