/*
 * Fills a row of album slots from a list of servant IDs. Each slot is hidden first and shown only
 * when the list has an ID at its index, so a short list leaves trailing slots hidden.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using STExtensions;

public class UITableViewAlbumCell : UITableViewCell
{
	[SerializeField] List<AlbumCell> albumCellList;

	public void setData( List<int> idServants )
	{
		for (int i = 0; i < this.albumCellList.Count; i++)
		{
			albumCellList[i].gameObject.SetActive(false);

			if (idServants.ContainsIndex(i))
			{
				albumCellList[i].gameObject.SetActive(true);
				albumCellList[i].SetData(idServants[i]);
			}
		}
	}
}
