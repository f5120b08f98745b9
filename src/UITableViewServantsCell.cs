/*
 * Table cell showing one servant's thumbnail and information, filled from either a ServantsInfo or
 * an LSHandler.Servant, and opening the servant detail scene on a long press with the servant UID
 * it stored.
 */
using UnityEngine;

public class UITableViewServantsCell : UITableViewCell
{
	[SerializeField]
	private ServantThumbnail servantsThumbnail;
	[SerializeField]
	private ServantsInformation servantsInformation;
	[SerializeField]
	private UISlicedImageView SelectImageVIew;

	private long uidServant;

	public void setData(ServantsInfo data)
	{
		uidServant = data.cardID;
		// Marks the leader by comparing the card ID with the user's leader UID; the raid boss
		// variant never marks one.
		servantsThumbnail.setData(data.ServantID, LSHandler.Inst.user.uidLeader == uidServant, false);
		servantsInformation.setData(data);

		LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
		SelectImageVIew.gameObject.SetActive(data.isSelecting);
	}

	public void SetData(LSHandler.Servant servant)
	{
		uidServant = servant.uidServant;
		servantsThumbnail.setData(servant.idServant, servant.isLeader, false);
		servantsInformation.SetData(servant);

		LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
	}

	public void setRaidBossServantData(ServantsInfo data)
	{
		uidServant = data.cardID;
		servantsThumbnail.setData(data.ServantID, false, false);
		servantsInformation.setData(data);

		LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");

		SelectImageVIew.gameObject.SetActive(data.isSelecting);
	}

	public void SetSelected(bool isSelected)
	{
		SelectImageVIew.gameObject.SetActive(isSelected);
	}

	public void TouchServantDetail(UILongPressGestureRecognizer longPressGestureRecognizer)
	{
		// Removed first because Dictionary.Add throws when the key already exists.
		LSUIHandler.Inst.dicSceneData.Remove("ServantDetail");
		LSUIHandler.Inst.dicSceneData.Add("ServantDetail", uidServant);
		SceneManager.Inst.LoadSceneAsync("ServantDetail");
	}
}
