/*
 * Greys out or restores a home menu button, and toggles its subtitle views.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomeButton : MonoBehaviour
{
	[SerializeField]
	private UIButton button;

	[SerializeField]
	private UIImageView frameImageView;

	[SerializeField]
	private UILabel subTitle;

	[SerializeField]
	private List<UIView> m_SubTitleGroup = new List<UIView>();

	private Color buttonFontColor;

	private Color frameImageColor;

	private Color subTitleFontColor;

	public void Awake()
	{
		// The designed colours are captured here so that SetEnableButton(true) can restore them.
		// Calling it before Awake would apply zeroed default colours.
		buttonFontColor = button.GetFontColor(UIControl.UIControlState.Normal);
		frameImageColor = frameImageView.backgroundColor;
		subTitleFontColor = subTitle.fontColor;
	}

	public void SetEnableButton(bool isEnable)
	{
		if (isEnable)
		{
			button.SetFontColor(UIControl.UIControlState.Normal, buttonFontColor);
			frameImageView.backgroundColor = frameImageColor;
			subTitle.fontColor = subTitleFontColor;
		}
		else
		{
			// The disabled state uses fixed muted colours for the label, frame and subtitle.
			button.SetFontColor(UIControl.UIControlState.Normal, new Color(0.679f, 0.562f, 0.496f));
			frameImageView.backgroundColor = new Color(0.601f, 0.48f, 0.48f);
			subTitle.fontColor = new Color(0.769f, 0.671f, 0.64f);
		}
	}

	public void SetActiveSubTitleGroup(bool _active)
	{
		// Every view in m_SubTitleGroup gets the same active state.
		for (int i = 0; i < m_SubTitleGroup.Count; i++)
		{
			m_SubTitleGroup[i].gameObject.SetActive(_active);
		}
	}
}
