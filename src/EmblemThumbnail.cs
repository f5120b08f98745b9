/*
 * Fills the mark, flag and frame layers of a club emblem from the emblem table. Each layer first
 * tries the requested id, then ClubSetting's default for that layer, and only if both fail uses a
 * fallback: no image for mark and flag, the tk2d image "frame_0" for the frame.
 */
using UnityEngine;

public class EmblemThumbnail : MonoBehaviour {
	[SerializeField]
	protected UIImageView MarkImage;

	[SerializeField]
	protected UIImageView FlagImage;

	[SerializeField]
	protected UIImageView FrameImage;

	public virtual void setData(int idMark, int idFlag, int idLeague) {
		if(!LoadEmblemTexture(idMark, 1, MarkImage) && !LoadEmblemTexture(ClubSetting.Inst.ClubDefaultEmblemMark, 1, MarkImage)) {
			MarkImage.image = null;
		}

		if(!LoadEmblemTexture(idFlag, 2, FlagImage) && !LoadEmblemTexture(ClubSetting.Inst.ClubDefaultEmblemFlag, 2, FlagImage)) {
			FlagImage.image = null;
		}

		// The frame id comes from the league table; an unknown league leaves it 0, which then goes
		// through the same checks as any other id.
		int idFrame = 0;
		if(Datatable.Inst.dtClubRankLeague.ContainsKey(idLeague)) {
			idFrame = Datatable.Inst.dtClubRankLeague[idLeague].FrameID;
		}

		if(!LoadEmblemTexture(idFrame, 3, FrameImage) && !LoadEmblemTexture(ClubSetting.Inst.ClubDefaultEmblemFrame, 3, FrameImage)) {
			FrameImage.SetTk2dImage("frame_0", null);
		}
	}

	/// <summary>
	/// Accepts an id only when the emblem table has it and its Type matches the layer (1 mark, 2
	/// flag, 3 frame). The image is set inside the texture callback, so true means a load was
	/// requested, not that the image is already showing.
	/// </summary>
	bool LoadEmblemTexture(int idEmblem, int emblemType, UIImageView imageView) {
		if(!Datatable.Inst.dtClubEmblem.ContainsKey(idEmblem) || Datatable.Inst.dtClubEmblem[idEmblem].Type != emblemType) {
			return false;
		}

		ResourceManager.Inst.LoadTexture(Datatable.Inst.dtClubEmblem[idEmblem].ThumbImage, (texture) => {
			imageView.image = texture;
		});
		return true;
	}
}
