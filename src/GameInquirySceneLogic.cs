/*
 * Inquiry screen that shows the user's stored email, lets the user change it through an input
 * view, and opens a mail link from GameSetting. A confirmed edit goes to DoEmailSet, which skips
 * the server call when the address is unchanged and otherwise sends it while a loading view shows.
 * On success the label is reread from user data and the input view closes. On failure the returned
 * value is shown as an alert and the input view stays open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameInquirySceneLogic : LSSceneLogic
{
    [SerializeField] private Text emailText;
    [SerializeField] private InputView inputView;

    #region override method

    protected override void SceneInit()
    {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
    }

    protected override void HideAnimationBeforeLoadNewScene(Action endOfHideAnimation)
    {
        base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
        // The input view is also closed whenever the scene runs its hide animation.
        inputView.Hide();
    }
    #endregion

    #region Lobby common
    private void CustomInit()
    {
        emailText.text = LSHandler.Inst.user.sEmail;
    }

    public void TouchBackButton()
    {
        SceneManager.Inst.BackSceneAsync(1, true);
    }
    #endregion

    #region button touch
    public void TouchEmailChangeButton()
    {
        string initialEmailText = LSHandler.Inst.user.sEmail;
        inputView.Show(initialEmailText, (isConfirm, text) =>
        {
            if (isConfirm)
            {
                DoEmailSet(text);
            }
            else
            {
                inputView.Hide();
            }
        });
    }

    public void TouchEmailSendButton()
    {
        Application.OpenURL(GameSetting.Inst.GameInquiryMailtoText);
    }
    #endregion

    #region others methods
    private void DoEmailSet(string newEmail)
    {
        // An entry equal to the stored address closes the input without any server call.
        if (LSHandler.Inst.user.sEmail == newEmail)
        {
            inputView.Hide();
            return;
        }

        // 이메일 등록
        SceneManager.Inst.ShowLoadingView(0.3f);

        LSHandler.Inst.doEmailSet(newEmail, (doEmailSetResult) =>
        {
            SceneManager.Inst.HideLoadingView();

            // A null result means success; CustomInit then rereads sEmail into the label.
            if (doEmailSetResult == null)
            {
                CustomInit();
                inputView.Hide();
            }
            else
            {
                // The error result is cast to string and shown as the alert text.
                SSAlertView.ShowConfirmAlertView((string)doEmailSetResult);
            }
        });
    }
    #endregion
}
