/*
 * Shows one servant slot in the album grid. SetData looks the servant ID up in the servant table
 * and reads the user's current and highest unlock steps. From those it picks a background, pads
 * the album number, lights the make-up markers and shows the thumbnail only when the servant is
 * unlocked. A tap routed to TouchAlbumCell opens the detail scene for an unlocked servant. The tap
 * handler reads the servant stored by SetData, so SetData must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using static __Datatable;
using LitJson;

public class AlbumCell : MonoBehaviour
{
	[SerializeField] private UIImageView BackgroundImageView;
	[SerializeField] private UIImageLabel AlbumNumberLabel;
	[SerializeField] private List<GameObject> MakeUPList;
	[SerializeField] private ServantThumbnail servantThumbnail;

	private __Datatable.Servant servant;
	private bool isOpen = false;

	public void SetData(int idServant)
	{
		// Cleared before the lookup so an unknown ID leaves the cell closed and ignoring taps; the
		// servant field and visuals from an earlier call stay as they were.
		this.isOpen = false;

		if (Datatable.Inst.dtServant.ContainsKey( idServant ) == false)
		{
			return;
		}


		this.servant = Datatable.Inst.dtServant[idServant];
		ServantBookType openState = LSHandler.Inst.user.GetCurrentServantStep(this.servant.ID);
		this.isOpen = openState != ServantBookType.None;
        // The background follows the highest step ever reached, not the current one. Only MakeUp2
        // gets album_bg; MakeUp1, MakeUp0 and None get album_bg_1.
        switch(LSHandler.Inst.user.GetMaxServantStep(servant.ID))
        {
        case ServantBookType.MakeUp2:
            this.BackgroundImageView.SetTk2dImage("album_bg", null);
            break;
        case ServantBookType.MakeUp1:
        case ServantBookType.MakeUp0:
        case ServantBookType.None:
            this.BackgroundImageView.SetTk2dImage("album_bg_1", null);
            break;
        }
        
        // Zero-padded to three digits, e.g. album number 7 shows as 007.
        AlbumNumberLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:000}", servant.AlbumNumber);

        for(int i = 0; i < MakeUPList.Count; i++)
        {
            // Marker i is shown while i is below the current step's numeric value, e.g. a step
            // whose value is 2 shows markers 0 and 1.
            MakeUPList[i].SetActive(i < (int)openState);
        }
		// A locked servant passes ID 0 rather than its real ID.
		servantThumbnail.setData(this.isOpen ? this.servant.ID : 0, false, false);
	}

	private void TouchAlbumCell( UITapGestureRecognizer tapGestureRecognizer)
	{
        if (this.isOpen)
        {
            // Removed first because Dictionary.Add throws when the key already exists.
            LSUIHandler.Inst.dicSceneData.Remove("AlbumDetail");
            LSUIHandler.Inst.dicSceneData.Add("AlbumDetail", (long)servant.ID);
            SceneManager.Inst.LoadSceneAsync("AlbumDetail");
        }
	}
}
