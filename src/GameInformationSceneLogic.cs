/*
 * Scene logic for an information screen. It resets the back button to its default on init, goes
 * back one scene on request, and opens the information popup. It also opens the credit, provision
 * and privacy pages from URLs held in GameSetting.
 */
using System;
using UnityEngine;

public class GameInformationSceneLogic : LSSceneLogic
{
    [SerializeField] private GameInformationPopup gameInformationPopup = null;

    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        // Only forwards to the base hide animation.
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }

    public void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }

    public void TouchGameInformationButton()
    {
        gameInformationPopup.Show();
    }

    public void TouchCreditButton()
    {
        Application.OpenURL(GameSetting.Inst.CreditURLText);
    }

    public void TouchProvisionHomePageButton()
    {
        Application.OpenURL(GameSetting.Inst.ProvisionURLText);
    }

    public void TouchPrivacyButton()
    {
        Application.OpenURL(GameSetting.Inst.PrivacyURLText);
    }
}
