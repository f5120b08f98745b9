/*
 * Shows an area's name in a chapter row and marks the row whose area id matches the id stored
 * under "MapSpots" in scene data.
 */
using UnityEngine;

public class MapSpotsChapterCell : UITableViewCell
{
	[SerializeField]
	private UISlicedImageView BackgroundImage;

	[SerializeField]
	private UILabel ChapterLabel;

	public void setData(int AreaID)
	{
		if (Datatable.Inst.dtArea.ContainsKey(AreaID))
		{
			ChapterLabel.text = Datatable.Inst.dtArea[AreaID].Name;
		}
		// When no valid stored area exists, the background keeps whatever image it already had.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("MapSpots") && Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
		{
			if (AreaID == (int)LSUIHandler.Inst.dicSceneData["MapSpots"])
			{
				BackgroundImage.SetTk2dImage("text_box02_check");
			}
			else
			{
				BackgroundImage.SetTk2dImage("text_box02");
			}
		}
	}
}
