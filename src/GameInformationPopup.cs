/*
 * Popup that shows the app version text and sends the back button to close it while open. Show
 * animates it in and installs the back handler. ClickGameInformationPopup restores the default
 * back handler and animates the popup out only if it is still active.
 */
using UnityEngine;

public class GameInformationPopup : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text versionText;

    void Start()
    {
        versionText.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.GAMESETTING_VERSION, LSUIHandler.GetAppVersionString());
    }

    public void Show()
    {
        AnimationEffect.PopupShowAnimation(gameObject, null);

        SceneManager.Inst.SetBackButtonDelegate(() => {
            ClickGameInformationPopup();
        });
    }

    public void ClickGameInformationPopup()
    {
        SceneManager.Inst.SetDefaultBackbuttonDelegate();

        if (gameObject.activeSelf)
        {
            AnimationEffect.PopupHideAnimation(gameObject, null);
        }
       
    }
}
