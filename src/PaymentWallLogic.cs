/*
 * Opens the Paymentwall web widget in its own scene after the show animation ends, building the
 * widget from the user's uid, email and registration date. The back button hides the web view,
 * deactivates its object, shows a message and returns to town once the user confirms.
 */
using UnityEngine;
using System.Collections.Generic;
using Paymentwall;

public	class	PaymentWallLogic	:	LSSceneLogic {
	[SerializeField]
	private Canvas _thisCanvas;
	[SerializeField]
	private GameObject _widgetObject;

	protected override void SceneInit()
	{
		base.SceneInit();
		CustomInit();


	}
	
	protected override void ShowAnimation (System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// The widget is opened only after the base show animation completes.
		base.ShowAnimation (endOfShowAnimation, delegate() {
			ShowWidget();	
		});
	}

	private void CustomInit()
	{
		// The web view is hidden and its object deactivated before the alert, so the alert is not
		// covered by the web view.
		SceneManager.Inst.SetBackButtonDelegate( delegate() {
			PWWebViewImpl widget = _widgetObject.GetComponent<PWWebViewImpl>();
			if(widget != null)
			{
				widget.SetVisibility(false);
			}			
			_widgetObject.SetActive(false);
			SSAlertView.ShowConfirmAlertView(UIText.SHOP_PAYMENTWALL_BUY_MESSAGE, (UIAlertView alertView) => {
				SceneManager.Inst.BackSceneAsync(GameSceneType.TOWN);
			});
		});
	}

	private void ShowWidget()
	{
		// Credentials and API type are set on the static base each time before the widget is
		// built.
		Paymentwall.PWBase.SetApiType(2);
		Paymentwall.PWBase.SetAppKey("YOUR_PAYMENTWALL_APP_KEY");
		Paymentwall.PWBase.SetSecretKey("YOUR_PAYMENTWALL_SECRET_KEY");
		
		// The registration date is sent in seconds, taking iCreated as milliseconds.
		Dictionary<string, string> extraParams = new Dictionary<string, string>() {
			{ "email", LSHandler.Inst.user.sEmail },
			{ "history[registration_date]", (LSHandler.Inst.user.iCreated / 1000).ToString() }
		};
		
		// The widget is keyed by the user's uid and given an empty product list.
		Paymentwall.PWWidget widget = new Paymentwall.PWWidget(
			LSHandler.Inst.user.sUidUser,
			"m2_1",
			new List<Paymentwall.PWProduct>(),
			extraParams
			);
		
		Paymentwall.PWUnityWidget activeWidget = new Paymentwall.PWUnityWidget(widget);
		
		// The coroutine runs on this scene object, so it stops if the object is destroyed.
		StartCoroutine(activeWidget.callWidgetWebView(_widgetObject, _thisCanvas));
	}

	public void TouchBackbutton()
	{
		// Unlike the back-button delegate, this returns to town at once, with no alert and without
		// hiding the widget first.
		SceneManager.Inst.BackSceneAsync(GameSceneType.TOWN);
		
	}
}
