/*
 * Popup that shows the user's leader servant, the club points just earned and the total; touching
 * any of its buttons passes that button's marker to the delegate given to ShowPopUp and then hides
 * the popup.
 */
using UnityEngine;

public class ClubPointPopupLogic : MonoBehaviour
{
	[SerializeField] private ServantThumbnail servantThumbnail;
	[SerializeField] private UILabel GetPointLabel;
	[SerializeField] private UILabel TotalPointLabel;

	[SerializeField] private UIView PopUpView;

	public delegate void TouchButtonDelegateMethod(int buttonIndex);

	private TouchButtonDelegateMethod touchButtonDelegate = null;

	public void ShowPopUp(TouchButtonDelegateMethod touchDelegate = null)
	{
		servantThumbnail.setData(LSHandler.Inst.user.idLeaderServant);
		GetPointLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.CLUB_POINT_POPUP_GET_POINT_MESSAGE), LSHandler.Inst.user.iGuildPoint);
		TotalPointLabel.text = LSHandler.Inst.user.iGuildPointSum.ToString();

		// Each ShowPopUp replaces the delegate, so only the latest caller is notified; with null
		// the buttons just close the popup.
		touchButtonDelegate = touchDelegate;

		AnimationEffect.PopupShowAnimation(PopUpView);
	}

	private void TouchPopUpButton(UIButton button)
	{
		if(touchButtonDelegate != null)
		{
			touchButtonDelegate(button.marker);
		}

		HidePopUp();
	}

	private void HidePopUp()
	{
		AnimationEffect.PopupHideAnimation(PopUpView);
	}




}
