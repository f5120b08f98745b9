/*
 * Runs the player's own profile scene. On init it sets the default back-button handling and fills
 * in the player's data. It then hands the show and hide animations to the UserInformation
 * component and calls the scene loader's completion callbacks when they finish.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInformationLogic : LSSceneLogic
{
    [SerializeField]
    private UserInformation userInformation;

    [SerializeField]
    private UIView BackgroundView;

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        userInformation.InitMyInformation();
    }

    public override void DestroyScene()
    {
        base.DestroyScene();
        // Cached data for this screen is removed only when the load direction is Back; for any
        // other direction it stays in dicSceneData.
        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back)
        {
            LSUIHandler.Inst.dicSceneData.Remove(nameof(UserInformation));
        }
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        userInformation.ShowMyInformation(() => { endOfShowAnimation(); });
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        // The delegate is set before Hide so that the component's end-of-hide report reaches the
        // loader's callback.
        userInformation.endOfHideAnimationDelegate = () => { endOfHideAnimation(); };
        userInformation.Hide(false);
    }

    protected override void HideAnimationAfterLodeNewScene(Action endOfHideAnimation)
    {
        // Nothing animates here: both views are simply deactivated and the callback runs at once.
        userInformation.gameObject.SetActive(false);
        BackgroundView.gameObject.SetActive(false);
        endOfHideAnimation();
    }
}
