/*
 * Shows a spot's thumbnail, loaded asynchronously from dtSpot, and supplies the spot's name as
 * tooltip text.
 */
using UnityEngine;

public class MapSpotsSpotThumbnail : MonoBehaviour, TooltipEventer.ITextTooltipEventer
{
	[SerializeField]
	protected	UIImageView	SpotImage;

	private		int			spotID;

	// DATA BINDING
	public virtual void	setData(int spotID)
	{
		if(Datatable.Inst.dtSpot.ContainsKey(spotID) == true)
		{
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtSpot[spotID].ThumbImage, delegate(Texture obj)
			{
				SpotImage.image = obj;
			});
		}

		// spotID is stored even when dtSpot lacks it, and the tooltip then returns null.
		this.spotID	= spotID;
	}

	/// Event Handler
	public	string GetTextTooltip(TooltipEventer tooltipEventer)
	{
		if(Datatable.Inst.dtSpot.ContainsKey(spotID) == true)
		{
			return Datatable.Inst.dtSpot[spotID].Name;
		}

		return null;
	}
}
