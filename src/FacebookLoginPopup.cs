/*
 * Shows a login popup with Facebook, Google Play Games and Game Center options, and closes it when
 * a login succeeds or the close button is pressed. Show stores two optional callbacks and plays
 * the popup's show animation. TouchMenuButton picks the login path from the button's marker. Each
 * successful login and the close button hide the popup through the same animation, passing
 * endOfHideAnimation as its completion.
 */
using System;
using Facebook.Unity;
using UnityEngine;

public class FacebookLoginPopup : MonoBehaviour
{
	[SerializeField]
	private UIImageView backgroundImageView;
	[SerializeField]
	private GameObject titleLabelGameObject;
	[SerializeField]
	private GameObject textBoxGameObject;
    [SerializeField]
    private UIButton googleLoginButton;
    [SerializeField]
    private UIButton gameCenterLoginButton;

	/// <summary>
	/// Invoked only on the Facebook path. Google and Game Center success hide the popup without
	/// calling it.
	/// </summary>
	private Action loginSuccess;
	private Action endOfHideAnimation;
	private UIView view;
	private float originalBackgroundHeight;
	private float originalTitleLabelPositionY;
	private float originaltextBoxPositionY;

	private void Awake()
	{
		view = this.GetComponent<UIView>();
	}

	private void Start()
	{
		// The background height and the title and text box Y positions are read at Start, then
		// written back unchanged, so the layout is kept as placed in the scene.
		this.originalBackgroundHeight = this.backgroundImageView.height;
		this.originalTitleLabelPositionY = this.titleLabelGameObject.transform.localPosition.y;
		this.originaltextBoxPositionY = this.textBoxGameObject.transform.localPosition.y;

        // The Google button is shown and the Game Center button hidden, so marker 3 is reached
        // only if something else activates that button.
        gameCenterLoginButton.gameObject.SetActive(false);
        googleLoginButton.gameObject.SetActive(true);

        this.backgroundImageView.height = this.originalBackgroundHeight;
        this.titleLabelGameObject.transform.localPosition = new Vector3(this.titleLabelGameObject.transform.localPosition.x, this.originalTitleLabelPositionY, this.titleLabelGameObject.transform.localPosition.z);
        this.textBoxGameObject.transform.localPosition = new Vector3(this.textBoxGameObject.transform.localPosition.x, this.originaltextBoxPositionY, this.textBoxGameObject.transform.localPosition.z);

    }

	private void TouchMenuButton( UIButton button )
	{
		// Marker 0 is Facebook, 1 closes the popup without logging in, 2 is Google and 3 is Game
		// Center. Any other marker is ignored.
		switch(button.marker)
		{

        case 0:          
            this.FacebookLogin();
            break;
        case 1:
            AnimationEffect.PopupHideAnimation(this.view, this.endOfHideAnimation);
            break;
        case 2:
            GoogleLogin();
            break;
        case 3:
            GameCenterLogin();
            break;
        }
	}

    private void GoogleLogin()
    {
        // A failed authentication leaves the popup open so the player can try again.
        STGooglePlayGameServicesManager.inst.Authenticate(success => {
            if (success == true)
                AnimationEffect.PopupHideAnimation(this.view, this.endOfHideAnimation);
        });
    }

    private void GameCenterLogin()
    {
        STGameCenterManager.inst.Authenticate(success => {
            if (success == true)
                AnimationEffect.PopupHideAnimation(this.view, this.endOfHideAnimation);
        });
    }

    private void FacebookLogin()
	{
		ALFacebookManager.Inst.FBLogin(() => {
			// The popup closes only if FB.IsLoggedIn reports true when the login callback runs,
			// and loginSuccess fires before the hide animation starts.
			if(FB.IsLoggedIn == true)
			{
				if(this.loginSuccess != null)
				{
					this.loginSuccess();
				}

				AnimationEffect.PopupHideAnimation(this.view, this.endOfHideAnimation);
			}
		});
	}

	public void Show(Action loginSuccess = null, Action endOfHideAnimation = null)
	{
		// Each call replaces the callbacks from earlier calls, and both may be null.
		this.loginSuccess = loginSuccess;
		this.endOfHideAnimation = endOfHideAnimation;
		AnimationEffect.PopupShowAnimation(this.view);
	}
}
