/*
 * Plays the reward animation scene shown after a servant purchase. SceneInit picks the background
 * from the shop data type and installs a back handler. Once the show animation ends, the top and
 * bottom bars hide, and after 0.3 seconds CustomInit collects servant IDs and the item reward from
 * the UI handler's rewards and starts the animation. When the animation finishes, the scene goes
 * back one step. Leaving resets the altar type to Normal and shows the bars again before the scene
 * change continues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServantShopResultLogic : LSSceneLogic
{
    [SerializeField]
    private UIImageView bgImage;
    [SerializeField]
    private ServantShopRewardLWF rewardLwf;
    [SerializeField]
    private GameObject altarBackView;
    
    protected override void SceneInit()
    {
        base.SceneInit();

        // The back handler restores the default one unless the tutorial is running.
        SceneManager.Inst.SetBackButtonDelegate(delegate ()
        {
            if (!TutorialManager.isProgress)
            {
                SceneManager.Inst.SetDefaultBackbuttonDelegate();
            }
        });

        switch(LSUIHandler.Inst.servantShopData.type)
        {
            case LSUIHandler.ServantShopData.Type.Altar:
                bgImage.SetTk2dImage("bg_altar");
                break;
            case LSUIHandler.ServantShopData.Type.Normal:
                bgImage.SetTk2dImage("bg_shop");
                // The altar back view is hidden only for the Normal type.
                altarBackView.SetActive(false);
                break;
        }
    }

    private void CustomInit()
    {
        List<long> serverIdList = new List<long>();
        LSHandler.Reward itemReward = null;
        foreach (LSHandler.Reward reward in LSUIHandler.Inst.rewards)
        {
            if (LSHandler.isCorrectReward(reward, null, "Servant"))
            {
                serverIdList.Add(long.Parse(reward.values[0]));
            }
            else if (LSHandler.isCorrectReward(reward, null, "Item", new int[] { (int)ItemType.ServantEXP, (int)ItemType.Product }))
            {
                itemReward = reward;
            }
        }

        rewardLwf.Init(serverIdList, itemReward);
        rewardLwf.Play(LSUIHandler.Inst.servantShopData.isCrystalOrTicket);

        rewardLwf.endOfAnimationDelegate = delegate ()
        {
            SceneManager.Inst.BackSceneAsync(1);
        };
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        base.ShowAnimation(delegate ()
        {
            TopBar.Inst.HideAnimation(true, 0.3f);
            BottomBar.Inst.HideAnimation(true, 0.3f);
            BottomBar.Inst.GetComponent<UIView>().PerformEvent(delegate () {
                CustomInit();
            }, 0.3f);

            // endOfShowAnimation runs right away, without waiting for the 0.3-second delay before
            // CustomInit.
            endOfShowAnimation();
        }, endedShowAnimationEvent);
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        LSUIHandler.Inst.altar.type = LSUIHandler.Altar.Type.Normal;

        TopBar.Inst.ShowAnimation(true, 0.3f);
        BottomBar.Inst.ShowAnimation(true, 0.3f);
        // The hide callback is passed on after 0.3 seconds, matching the length of the bars' show
        // animation.
        BottomBar.Inst.GetComponent<UIView>().PerformEvent(endOfHideAnimation, 0.3f);
    }
}
