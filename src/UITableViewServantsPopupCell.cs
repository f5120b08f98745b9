/*
 * Table cell for a plain servant row in the popup. It shows the thumbnail, name and the level and
 * fusion as current/max, drawing each in red when it is at its maximum.
 */
using UnityEngine;

public class UITableViewServantsPopupCell : UITableViewCell
{
	[SerializeField] ServantThumbnail servantThumbnail;

	[SerializeField]
	UILabel servantNameLabel;
	[SerializeField]
	UILabel LVLabel;
	[SerializeField]
	UILabel fusionLabel;

	public void setData(ServantsInfo data)
	{
		servantThumbnail.setData(data.ServantID, false, false);
		servantNameLabel.text = data.servantName;

		LVLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", new object[] { data.LV, data.maxLV });
		LVLabel.fontColor = data.LV == data.maxLV ? Color.red : Color.black;
		fusionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", new object[] { data.currentFusion, data.maxFusion });
		fusionLabel.fontColor = data.currentFusion == data.maxFusion ? Color.red : Color.black;
	}
}
