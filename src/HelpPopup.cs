/*
 * Help popup that plays the shared show animation and sets its description text, and plays the
 * hide animation on request.
 */
using UnityEngine;

// 도움말
public class HelpPopup : MonoBehaviour
{
	public STText descText;

	public void ShowPopup(string text)
	{
		AnimationEffect.PopupShowAnimation( gameObject);
		this.descText.text = text;
	}

	public void HidePopup()
	{
		AnimationEffect.PopupHideAnimation( gameObject);
	}

	public void TouchConfirmButton()
	{
	}

}
