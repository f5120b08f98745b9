using UnityEngine;

/// <summary>
/// One club rank in the rank reward list: its emblem, grade, point range and description, marked
/// when it is the club's current rank. Touching it opens the rank's rewards in clubRewardPopupView
/// when the list has one.
/// </summary>
public class UITableViewClubRankRewardCell : UITableViewCell
{
	[SerializeField]
	private UIImageView thumbnailImage;
	[SerializeField]
	private UILabel gradeLabel;
	[SerializeField]
	private UILabel pointRangeLabel;
	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private GameObject currentRankObject;

	public ClubRewardPopupView clubRewardPopupView;

	private int _idClubRank;

	public void SetData(_Datatable.ClubRank clubRank, bool isCurrentRank)
	{
		_idClubRank = clubRank.ID;

		thumbnailImage.SetTk2dImage(clubRank.ThumbImage);
		gradeLabel.text = clubRank.RankGrade;
		pointRangeLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} ~ {1}", clubRank.RankRange_Min, clubRank.RankRange_Max);
		descLabel.text = clubRank.RankDesc;
		currentRankObject.SetActive(isCurrentRank);
	}

	private void TouchRewardButton(UIButton button)
	{
		if (clubRewardPopupView != null)
			clubRewardPopupView.Show(_idClubRank);
	}
}
