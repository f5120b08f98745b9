/*
 * Shows a PvP servant thumbnail: SetData stores the id and an optional touch callback, then loads
 * the Thumb sprite asynchronously only for ids found in dtPvPServantInfo. SetGray tints the image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlterServantThumnail : MonoBehaviour 
{
	public Image thumnailImage;

	// Data
	private int		pvpServantId;
	
	// Delegate
	private Action<int>		touchAction;


	public void SetData(int id, Action<int> action = null)
	{
		pvpServantId = id;
		touchAction = action;

		// An unknown id leaves the previous sprite in place.
		if (Datatable.Inst.dtPvPServantInfo.ContainsKey(pvpServantId) == true)
		{
			SETool.LoadSprite(
				DatatableManager.GetServantImageNameByID(pvpServantId, ServantImageType.Thumb),
				(Sprite sprite) =>
				{
					thumnailImage.sprite = sprite;
				}
			);
		}
	}
	
	public void SetGray()
	{
		thumnailImage.color = Color.gray;
	}

	public void TouchItem()
	{
	}
}
