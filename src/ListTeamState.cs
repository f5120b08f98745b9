/*
 * Shows one team's HP and attack (AK) in a list row, each beside a signed change label whose
 * colour marks a gain or a loss. setData chooses the row's number image from which of its two
 * buttons are assigned, copies the team index onto those buttons, and then fills the labels
 * through calculateChange and calculateFontColor.
 */
using UnityEngine;

public class ListTeamState : MonoBehaviour
{
	/// <summary>
	/// Plain value holder: each original/current pair is compared to produce the change text and
	/// colour shown next to the current value.
	/// </summary>
	public class TeamState
	{
		public int index;

		public long originalTeamHP;

		public long currentTeamHP;

		public long originalTeamAK;

		public long currentTeamAK;
	}

	[SerializeField]
	private UIImageView TeamNumberImage;

	[SerializeField]
	private UIImageLabel HPLabel;

	[SerializeField]
	private UIImageLabel ChangeHPLabel;

	[SerializeField]
	private UIImageLabel AKLabel;

	[SerializeField]
	private UIImageLabel ChangeAKLabel;

	[SerializeField]
	private UIButton DeleteButton;

	[SerializeField]
	private UIButton AutoButton;

	private static Color BlackColor = Color.black;

	private static Color GreenColor = new Color(0f, 0.6f, 0.2f);

	private static Color RedColor = Color.red;

	/// <summary>
	/// The number image is index % 1000 + 1, so index 2003 shows label_squad_4. Both buttons
	/// present gives label_squad and no DeleteButton gives label_line. When both buttons are null
	/// the DeleteButton branch wins, so label_line is used.
	/// </summary>
	public void setData(TeamState teamState)
	{
		if (AutoButton != null && DeleteButton != null)
		{
			TeamNumberImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("label_squad_{0}", teamState.index % 1000 + 1));
		}
		else if (DeleteButton == null)
		{
			TeamNumberImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("label_line_{0}", teamState.index % 1000 + 1));
		}
		else if (AutoButton == null)
		{
			TeamNumberImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("label_alliance_{0}", teamState.index % 1000 + 1));
		}
		// Each assigned button's marker holds the team index, so a button handler can tell which
		// team was touched.
		if (AutoButton != null)
		{
			AutoButton.marker = teamState.index;
		}
		if (DeleteButton != null)
		{
			DeleteButton.marker = teamState.index;
		}
		HPLabel.text = teamState.currentTeamHP.ToString();
		ChangeHPLabel.text = calculateChange(teamState.originalTeamHP, teamState.currentTeamHP);
		ChangeHPLabel.fontColor = calculateFontColor(teamState.originalTeamHP, teamState.currentTeamHP);
		AKLabel.text = teamState.currentTeamAK.ToString();
		ChangeAKLabel.text = calculateChange(teamState.originalTeamAK, teamState.currentTeamAK);
		ChangeAKLabel.fontColor = calculateFontColor(teamState.originalTeamAK, teamState.currentTeamAK);
	}

	/// <summary>
	/// Gives "-" when the values are equal, otherwise "p" or "m" plus the absolute difference:
	/// original 100 and current 130 gives "p30", while current 70 gives "m30".
	/// </summary>
	private string calculateChange(long origData, long currentData)
	{
		string result = "-";
		if (origData < currentData)
		{
			result = LSUIHandler.Inst.StringBuilderAppendFormat("p{0}", System.Math.Abs(currentData - origData));
		}
		else if (origData > currentData)
		{
			result = LSUIHandler.Inst.StringBuilderAppendFormat("m{0}", System.Math.Abs(currentData - origData));
		}
		return result;
	}

	/// <summary>
	/// Increases are green, decreases red and equal values black. With onlyRed true, increases stay
	/// black; setData always uses the default false.
	/// </summary>
	private Color calculateFontColor(long origData, long currentData, bool onlyRed = false)
	{
		Color result = BlackColor;
		if (origData < currentData && !onlyRed)
		{
			result = GreenColor;
		}
		else if (origData > currentData)
		{
			result = RedColor;
		}
		return result;
	}
}
