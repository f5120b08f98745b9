using System;

/// <summary>
/// The game's alerts over UIAlertView: a message with a confirm button, with confirm and cancel
/// buttons, or with those two and one more. Button 0 is confirm, 1 cancel, 2 the extra button;
/// each runs its action (if any) once the alert has hidden. UIText messages and button titles
/// come from the data table.
/// </summary>
public class SSAlertView
{
	public static UIAlertView ShowConfirmAlertView(string message, Action<UIAlertView> confirmAction = null)
	{
		string[] buttonTitles = new string[] { DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM) };
		return UIAlertView.ShowAlert(message, buttonTitles, (UIAlertView alertView, int index) =>
		{
			if (confirmAction != null)
				confirmAction(alertView);
		});
	}

	public static UIAlertView ShowConfirmAlertView(UIText message, Action<UIAlertView> confirmAction = null)
	{
		return ShowConfirmAlertView(DatatableManager.GetUIText(message), confirmAction);
	}

	public static UIAlertView ShowConfirmCancelAlertView(string message, Action<UIAlertView> confirmAction, Action<UIAlertView> cancelAction = null)
	{
		string[] buttonTitles = DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM, UIText.ALERT_BUTTON_CANCEL);
		return UIAlertView.ShowAlert(message, buttonTitles, (UIAlertView alertView, int index) =>
		{
			Action<UIAlertView> action = (index == 0) ? confirmAction : cancelAction;
			if (action != null)
				action(alertView);
		});
	}

	public static UIAlertView ShowConfirmCancelAlertView(UIText message, Action<UIAlertView> confirmAction, Action<UIAlertView> cancelAction = null)
	{
		return ShowConfirmCancelAlertView(DatatableManager.GetUIText(message), confirmAction, cancelAction);
	}

	public static UIAlertView ShowConfirmCancelExtraButtonAlertView(UIText message, UIText extraButtonTitle, Action<UIAlertView> confirmAction, Action<UIAlertView> cancelAction, Action<UIAlertView> extraAction)
	{
		string[] buttonTitles = DatatableManager.GetUIText(UIText.ALERT_BUTTON_CONFIRM, UIText.ALERT_BUTTON_CANCEL, extraButtonTitle);
		return UIAlertView.ShowAlert(DatatableManager.GetUIText(message), buttonTitles, (UIAlertView alertView, int index) =>
		{
			Action<UIAlertView> action = null;
			switch (index)
			{
				case 0: action = confirmAction; break;
				case 1: action = cancelAction; break;
				case 2: action = extraAction; break;
			}
			if (action != null)
				action(alertView);
		});
	}
}
