using UnityEngine;

/// <summary>
/// Shows a spot's thumbnail. It looks up the spot's image name and assigns the texture when the
/// asynchronous load calls back. Unknown IDs leave the current image unchanged.
/// </summary>
public class SpotThumbnail : MonoBehaviour {
	[SerializeField]
	protected UIImageView SpotImage;

	public virtual void setData(int spotID)
	{
		if (Datatable.Inst.dtSpot.ContainsKey(spotID))
		{
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtSpot[spotID].ThumbImage,
				(Texture obj) =>
				{
					SpotImage.image = obj;
				});
		}		
	}
}
