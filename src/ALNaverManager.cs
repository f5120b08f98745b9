/*
 * Wraps the native Naver game login extension for token check, login, logout and account removal,
 * each reporting through caller-supplied callbacks. After a successful token check or login, the
 * returned profile JSON is parsed into the shared static uidNhn and nickname before the success
 * callback runs. Errors show a confirm alert: check and login retry themselves from that alert,
 * while logout and unregister hand off to the fail callback.
 */
#region Using Directives

using System;

using UnityEngine;

using SimpleJSON;

#endregion

public class ALNaverManager
{
    static private bool isInit = false;

    static public string nickname = string.Empty;
    static public long uidNhn = 0;

    /// <summary>
    /// Only the first call flips isInit; later calls return at once.
    /// </summary>
    static public void Init()
    {
        if (isInit == true)
            return;
        isInit = true;
    }

    /// <summary>
    /// A valid token leads to a profile fetch before actionWhenLogin, so uidNhn and nickname are
    /// filled when it runs, and an invalid token calls actionWhenNotLogin. Any error retries the
    /// whole check once the alert is confirmed, with no limit on attempts.
    /// </summary>
    static public void CheckLogin(Action actionWhenLogin, Action actionWhenNotLogin)
    {
        NMobileGameNativeExtension.Instance.isValidToken(() =>
            {
                NMobileGameNativeExtension.Instance.getMyProfile((string result) =>
                {
                    CheckMyProfile(result);
                    actionWhenLogin();
                }, (NMobileGameError error) =>
                {
                    SSAlertView.ShowConfirmAlertView(error.getMessage(), (UIAlertView alertView) =>
                    {
                        CheckLogin(actionWhenLogin, actionWhenNotLogin);
                    });
                });
            }, () =>
            {
                actionWhenNotLogin();
            }, (NMobileGameError error) =>
            {
                SSAlertView.ShowConfirmAlertView(error.getMessage(), (UIAlertView alertView) =>
                {
                    CheckLogin(actionWhenLogin, actionWhenNotLogin);
                });

            });
    }

    static public void Login(Action actionWhenLogin, Action actionWhenNotLogin)
    {
        // The loading view is hidden in all three outcomes, before any callback or alert.
        SceneManager.Inst.ShowLoadingView();
        NMobileGameNativeExtension.Instance.login((string success) =>
            {

                SceneManager.Inst.HideLoadingView();
                CheckMyProfile(success);
                actionWhenLogin();
            }, () =>
            {
                SceneManager.Inst.HideLoadingView();
                actionWhenNotLogin();
            }, (NMobileGameError error) =>
            {
                SceneManager.Inst.HideLoadingView();
                SSAlertView.ShowConfirmAlertView(error.getMessage(), (UIAlertView alertView) =>
                {
                    Login(actionWhenLogin, actionWhenNotLogin);
                });
            });
    }

    static public void Logout(Action successAction, Action failAction)
    {
        // successAction is passed straight through, while failAction waits until the error alert
        // is confirmed.
        NMobileGameNativeExtension.Instance.logout(successAction, (NMobileGameError error) =>
        {
            SSAlertView.ShowConfirmAlertView(error.getMessage(), (UIAlertView alertView) =>
                {
                    failAction();
                });
        });
    }

    static public void UnregisterAccount(Action successAction, Action failAction)
    {
        NMobileGameNativeExtension.Instance.unregisterAccount(successAction, (NMobileGameError error) =>
        {
            SSAlertView.ShowConfirmAlertView(error.getMessage(), (UIAlertView alertView) =>
            {
                failAction();
            });
        });

    }

    static private void CheckMyProfile(string result)
    {
        // The value under NMobileGameConstant.result is itself a JSON string, so it is parsed a
        // second time to reach memberNo and nickname.
        JSONNode root = JSON.Parse(result);
        JSONNode jon = JSON.Parse(root[NMobileGameConstant.result]);
        uidNhn = long.Parse(jon["memberNo"]);
        nickname = jon["nickname"];
    }

    public ALNaverManager() { }
}
