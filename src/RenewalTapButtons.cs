/*
 * Lays out a row of tab-style buttons from right to left, so button 0 is the rightmost and shows
 * the last title, while callers use title order. Each index that crosses between the two orders is
 * mirrored as maxTapButtons - 1 - index. The chosen button is marked by setting isDisabled, and a
 * highlight image is slid over it. setData must run first, because it sets maxTapButtons, the
 * widths and the positions the other methods rely on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RenewalTapButtons : MonoBehaviour
{
	public delegate void TouchButtonDelegateMethod(int buttonIndex);

	[SerializeField] private List<UIButton> tapButtons;
	[SerializeField] private UISlicedImageView selectedButtonImageView;
	[SerializeField] private float tapButtonsWidth = 540.0f;
	[SerializeField] private float selectedButtonAddWidth = 10.0f;

	/// <summary>
	/// Number of usable buttons, the smaller of the title count and the button count; it stays 0
	/// until setData runs.
	/// </summary>
	private int maxTapButtons = 0;
	private TouchButtonDelegateMethod _touchButtonDelegate = null;

	public void setData(string[] buttonTitles, TouchButtonDelegateMethod touchButtonDelegate = null, int initTapButtonIndex = 0)
	{
		_touchButtonDelegate = touchButtonDelegate;

		maxTapButtons = Mathf.Min(buttonTitles.Length, tapButtons.Count);
		// Clamps the start index so an out-of-range value falls back to the last title.
		initTapButtonIndex = Mathf.Min(initTapButtonIndex, maxTapButtons - 1);

		for (int i = 0; i < tapButtons.Count; i++)
		{
			if (i < buttonTitles.Length)
			{
				tapButtons[i].SetTitle(UIControl.UIControlState.Normal, buttonTitles[buttonTitles.Length - i - 1]);

				// The buttons share the fixed row width evenly, e.g. 540 / 3 titles = 180 each.
				tapButtons[i].width = tapButtonsWidth / buttonTitles.Length;

				// Each button steps one button width to the left of button 0, which is what makes
				// the row run right to left.
				tapButtons[i].transform.localPosition = new Vector3(tapButtons[0].transform.localPosition.x - i * tapButtons[i].width, tapButtons[i].transform.localPosition.y, tapButtons[i].transform.localPosition.z);

				tapButtons[i].Redraw();
			}

			tapButtons[i].gameObject.SetActive(i < buttonTitles.Length);
			tapButtons[i].isDisabled = (maxTapButtons - 1 - initTapButtonIndex) == i;
		}

		// The highlight is a little wider than one button, e.g. 180 + 10 = 190;
		// moveSelectedImageView shifts it by half of the extra width.
		selectedButtonImageView.width = tapButtonsWidth / maxTapButtons + selectedButtonAddWidth;

		moveSelectedImageView(maxTapButtons - 1 - initTapButtonIndex);

		selectedButtonImageView.Redraw();
	}

	public void setSelectedTapButton(int buttonIndex)
	{
		int reverseButtonIndex = Mathf.Max(0, maxTapButtons - buttonIndex - 1);

		moveSelectedImageView(maxTapButtons - 1 - buttonIndex);

		for (int i = 0; i < tapButtons.Count; i++)
			tapButtons[i].isDisabled = (reverseButtonIndex == i);
	}

	private void moveSelectedImageView(int buttonIndex)
	{
		if (buttonIndex < tapButtons.Count)
		{
			selectedButtonImageView.transform.localPosition = new Vector3(tapButtons[buttonIndex].transform.localPosition.x + selectedButtonAddWidth / 2.0f, selectedButtonImageView.transform.localPosition.y, selectedButtonImageView.transform.localPosition.z);
		}
	}

	private void TouchRenewalTapButton(UIButton button)
	{
		// The marker is used as the button's position in tapButtons; mirroring turns it into a
		// title index, e.g. marker 0 with 3 buttons gives 2.
		int reverseMarker = Mathf.Max(0, maxTapButtons - button.marker - 1);

		if (_touchButtonDelegate != null)
		{
			_touchButtonDelegate(reverseMarker);
		}

		moveSelectedImageView(button.marker);

		for (int i = 0; i < tapButtons.Count; i++)
			tapButtons[i].isDisabled = (button.marker == i);
	}
};
