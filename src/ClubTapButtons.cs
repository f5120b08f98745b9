/*
 * Switches among three club settings tabs (member, join, club), keeping the selected button, the
 * visible panel and LSUIHandler.Inst.clubSettingTapType in step. The club tab is open only to the
 * club master, as set through SetMemerType.
 */
using UnityEngine;
using TMPro;

public class ClubTapButtons : MonoBehaviour {
	[SerializeField]
	private UIButton memberButton;
	[SerializeField]
	private UIButton joinButton;
	[SerializeField]
	private UIButton clubButton;
	[SerializeField]
	private GameObject memberObject;
	[SerializeField]
	private GameObject joinObject;
	[SerializeField]
	private GameObject clubObject;
	/// <summary>
	/// Starts as Member, so the club tab stays blocked until SetMemerType(1) is called.
	/// </summary>
	MemberType memberType = MemberType.Member;
	private enum MemberType {
		Master,
		Manager,
		Member
	}
	public void ShowMemberTap() {
		LSUIHandler.Inst.clubSettingTapType = ClubSettingTapType.Member;
		memberButton.isSelected = true;
		joinButton.isSelected = false;
		clubButton.isSelected = false;

		memberObject.SetActive(true);
		joinObject.SetActive(false);
		clubObject.SetActive(false);

	
	}
	public void ShowJoinTap() {
		LSUIHandler.Inst.clubSettingTapType = ClubSettingTapType.Join;
		memberButton.isSelected = false;
		joinButton.isSelected = true;
		clubButton.isSelected = false;

		memberObject.SetActive(false);
		joinObject.SetActive(true);
		clubObject.SetActive(false);
	
	}
	public void ShowClubTap() {
		LSUIHandler.Inst.clubSettingTapType = ClubSettingTapType.Club;
		memberButton.isSelected = false;
		joinButton.isSelected = false;
		clubButton.isSelected = true;

		memberObject.SetActive(false);
		joinObject.SetActive(false);
		clubObject.SetActive(true);
	}
	/// <summary>
	/// 1 is master, 2 manager, 3 member. Any other value keeps the previous type, but the club
	/// button's disabled state is still recomputed.
	/// </summary>
	public void SetMemerType(int classnum)
	{
		switch(classnum)
		{
			case 1:
				memberType = MemberType.Master;
				break;
			case 2:
				memberType = MemberType.Manager;
				break;
			case 3:
				memberType = MemberType.Member;
				break;
		}
		if(memberType != MemberType.Master)
		{
			clubButton.isDisabled = true;
		}
		else
		{
			clubButton.isDisabled = false;
		}
	}
	private void TouchMemberButton(UIButton button) {
		ShowMemberTap();
	}

	private void TouchJoinButton(UIButton button) {
		ShowJoinTap();
	}
	private void TouchClubButton(UIButton button) {
		// This guard blocks touches even though the button is disabled for non-masters;
		// ShowClubTap itself is public and does not check.
		if(memberType != MemberType.Master)
		{
			return;
		}
		ShowClubTap();
	}
}
