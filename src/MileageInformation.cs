/*
 * Shows the title, point name and thumbnail of one mileage event, and refreshes a countdown to
 * that event's finish time every frame. Until SetData is called, the id is -1 and the countdown
 * reads 00:00:00 unless a schedule exists under that key.
 */
using UnityEngine;

public class MileageInformation : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel remainTimeLabel;
	[SerializeField]
	private UILabel pointNameLabel;
	[SerializeField]
	private UIImageView thumbImage;
	private int idMileage = -1;

	private void Update()
	{
		UpdateRemainTimeLabel ();
	}

	public void SetData(int _idMileage)
	{
		idMileage = _idMileage;

		if (Datatable.Inst.dtMileage.ContainsKey (idMileage) == true)
		{
			_Datatable.Mileage dtMileage = Datatable.Inst.dtMileage [idMileage];

			titleLabel.text = dtMileage.EventName;
			pointNameLabel.text = dtMileage.PointName;
			// The texture loads asynchronously, so the image changes only when the callback runs.
			ResourceManager.Inst.LoadTexture (dtMileage.ThumbImage, delegate(Texture tex) {
				thumbImage.image = tex;
			});
		}
		else
		{
			titleLabel.text = string.Empty;
			pointNameLabel.text = string.Empty;
			thumbImage.image = null;
		}
	}

	private void UpdateRemainTimeLabel()
	{
		long remainSeconds = 0L;
		if (LSHandler.Inst.mileageSchedules.ContainsKey(idMileage) == true)
		{
			// The difference is divided by 1000, so finish and serverTime are in milliseconds; a
			// past finish time is clamped to zero.
			remainSeconds = (LSHandler.Inst.mileageSchedules [idMileage].finish - LSHandler.Inst.serverTime);
			remainSeconds = (remainSeconds < 0L) ? (0L) : (remainSeconds / 1000L);
		}
		// Hours do not wrap at 24; for example, 100000 seconds gives 27, 46 and 40, shown as
		// 27:46:40.
		long remainHours = remainSeconds / (60L * 60L);
		long remainMinutes = (remainSeconds % (60L * 60L)) / 60L;
		long remainSeconds1 = remainSeconds % 60L;

		remainTimeLabel.text = string.Format ("{0:00}:{1:00}:{2:00}", remainHours, remainMinutes, remainSeconds1);
	}
}
