using UnityEngine;

/// <summary>
/// The points a battle earned, shown after the servants' experience: the mileage event's points
/// and the club points, each as its total and what this battle added. A row shows only when it
/// was set (club points only when some were added); endOfAnimationDelegate runs once the view has
/// shown.
/// </summary>
public class BattleRewardPoints : MonoBehaviour
{
	[SerializeField]
	private UIView pointsView;

	[SerializeField]
	private GameObject mileageObject;
	[SerializeField]
	private ItemThumbnail mileageThumbnail;
	[SerializeField]
	private UILabel mileageNameLabel;
	[SerializeField]
	private UILabel mileageCountLabel;

	[SerializeField]
	private GameObject clubPointObject;
	[SerializeField]
	private ItemThumbnail clubPointThumbnail;
	[SerializeField]
	private UILabel clubPointNameLabel;
	[SerializeField]
	private UILabel clubPointCountLabel;

	public System.Action endOfAnimationDelegate;

	private bool _isSetMileage = false;
	private bool _isSetClubPoint = false;

	public void SetMileage(int idMileage, int mileageTotalCount, int mileageAddCount)
	{
		_isSetMileage = true;
		mileageThumbnail.SetMileage(idMileage);
		mileageNameLabel.text = DatatableManager.GetMileagePointName(idMileage);
		mileageCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} (+{1})", mileageTotalCount, mileageAddCount);
	}

	public void SetClubPoint(int totalPoint, int addPoint)
	{
		_isSetClubPoint = addPoint > 0;
		clubPointThumbnail.SetClubPoint();
		clubPointNameLabel.text = DatatableManager.GetUIText(UIText.CLUB_RANKREWARD_CLUBPOINT);
		clubPointCountLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} (+{1})", totalPoint, addPoint);
	}

	public void ShowBattleRewardPoints()
	{
		gameObject.SetActive(true);
		mileageObject.SetActive(_isSetMileage);
		clubPointObject.SetActive(_isSetClubPoint);

		AnimationEffect.PopupShowAnimation(pointsView, () =>
		{
			if (endOfAnimationDelegate != null)
				endOfAnimationDelegate();
		});
	}
}
