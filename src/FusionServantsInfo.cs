/*
 * Shows the base servant of a fusion. SetData fills the thumbnail and the information panel from
 * that servant, and AddData hands the selected material uids to the panel as a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FusionServantsInfo : MonoBehaviour 
{
	[SerializeField]
	private ServantThumbnail servantsThumbnail;
	[SerializeField]
	private ServantsInformation servantsInformation;
	[SerializeField]
	private UISlicedImageView SelectImageVIew;

	public void SetData(LSHandler.Servant servant)
	{
		servantsThumbnail.setData(servant.idServant, servant.isLeader, false);

		servantsInformation.SetData(servant);
	}

	public void AddData(HashSet<long> addData)
	{
		// 합성뒤 - 추가 정보를 입력한다. //
		servantsInformation.AddServantData(System.Linq.Enumerable.ToList(addData));
	}
}
