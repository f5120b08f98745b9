/*
 * Expandable menu for Google Play Games. When signed in, the main button toggles the two
 * sub-buttons; otherwise it starts sign-in. Sub-button 1 opens achievements, and sub-button 2
 * signs out and collapses the menu.
 */
using UnityEngine;

public class GooglePlayGamesMenu : SSExpandMenuBar
{
	private void Awake()
	{
		base.gameObject.SetActive(value: true);
	}

	protected override void TouchMainMenuButton(UIButton button)
	{
		if (STGooglePlayGameServicesManager.inst.isAuthenticated)
		{
			if (!_isShowMenu)
			{
				ShowMenuBarTowButton();
			}
			else
			{
				HideMenuBar();
			}
		}
		else
		{
			STGooglePlayGameServicesManager.inst.Authenticate(delegate(bool success)
			{
				// A failed sign-in only shows an alert, and the menu stays closed.
				if (!success)
				{
					SSAlertView.ShowConfirmAlertView(UIText.GOOGLE_NOT_UNIQUE);
				}
			});
		}
	}

	protected override void TouchSubMenu1Button(UIButton button)
	{
		base.TouchSubMenu1Button(button);
		STGooglePlayGameServicesManager.inst.ShowAchievement();
	}

	protected override void TouchSubMenu2Button(UIButton button)
	{
		base.TouchSubMenu2Button(button);
		STGooglePlayGameServicesManager.inst.SignOut();
		HideMenuBar();
	}
}
