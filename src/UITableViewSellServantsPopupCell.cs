/*
 * Table cell for a servant row in the sell popup: it shows the thumbnail, name, level and fusion,
 * with a selection highlight that taps can toggle and a button that reports a row index.
 */
using System;
using UnityEngine;

public class UITableViewSellServantsPopupCell : UITableViewCell
{
	[SerializeField] ServantThumbnail servantThumbnail;

	[SerializeField]
	UILabel servantNameLabel;
	[SerializeField]
	UILabel LVLabel;
	[SerializeField]
	UILabel fusionLabel;

	[SerializeField]
	UISlicedImageView servantCellSelectImageView;

	Action<int> touchSellServantPopupListDelegate;

	public void setData(ServantsInfo data)
	{
		servantThumbnail.setData(data.ServantID, false, false);
		servantNameLabel.text = data.servantName;

		LVLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", new object[] { data.LV, data.maxLV });
		// A value at its maximum is drawn in red, otherwise in black.
		LVLabel.fontColor = data.LV == data.maxLV ? Color.red : Color.black;
		fusionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", new object[] { data.currentFusion, data.maxFusion });
		fusionLabel.fontColor = data.currentFusion == data.maxFusion ? Color.red : Color.black;

		if (servantCellSelectImageView != null)
		{
			servantCellSelectImageView.gameObject.SetActive(data.isSelecting);
		}
	}

	public void SetAndShowSellCancleButton(int index, Action<int> touchDelegate)
	{
		touchSellServantPopupListDelegate = touchDelegate;
	}

	void TouchCancleServant(UIButton button)
	{
		// Reports the button's marker as the row index to the handler set by
		// SetAndShowSellCancleButton.
		touchSellServantPopupListDelegate(button.marker);
	}

	public void ChangeSellectState()
	{
		if (servantCellSelectImageView != null)
		{
			// Flips the highlight without touching the data's isSelecting flag, so a later setData
			// call resets it.
			servantCellSelectImageView.gameObject.SetActive(!servantCellSelectImageView.gameObject.activeSelf);
		}
	}
}
