/*
 * Lists either pending club applicants or current club members in one table view, switched by a
 * button. CustomInit copies both lists from LSHandler's cached data for the user's uidGuild, wires
 * the table's make, count and select delegates plus the UserInformation callbacks, and applies the
 * mode stored in LSUIHandler. Selecting a row opens UserInformation. Its button callback records
 * which row to drop in removeIndex, and the row is removed from the list and the table only after
 * the info view finishes hiding. Reject-all refuses every applicant in one request and clears the
 * list on success.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClubMemberLogic : LSSceneLogic 
{
	[SerializeField]
	UITableView membersTableView;
	[SerializeField]
	GameObject clubMemberTableVIewCellPrefab;
	[SerializeField]
	GameObject friendTableViewCellPrefab;
	[SerializeField]
	ClubInformation clubInformation;
	[SerializeField]
	UILabel recommendMemberLabel;
	[SerializeField]
	GameObject rejectAllButton;
	[SerializeField]
	UILabel switchingButtonLabel;
	[SerializeField]
	UserInformation userInformation;
	[SerializeField]
	UserNameRollingViewGroup userNameRollingViewGroup;
	[SerializeField]
	UILabel subTitle;

	/// <summary>
	/// Pool identifiers that MakeCell_Member and MakeCell_Applicant use to reuse cells of each
	/// prefab.
	/// </summary>
	const string clubMemberTableViewCellIdentifier = "ClubMemberTableViewCell";
	const string friendTableViewCellIdentifier = "FriendTableViewCell";

	/// <summary>
	/// Both are new lists built from LSHandler's collections, so removing rows here leaves
	/// LSHandler's own lists unchanged.
	/// </summary>
	List<LSHandler.GuildApply> applicantList = null;
	List<LSHandler.GuildFriend> memberList = null;

	public enum MemberType
	{
		MemberType_Applicant,
		MemberType_Member,
	}
	/// <summary>
	/// Selects which list MakeCell, CountOfCell, SelectCellDelegate and
	/// EndOfHideUserInformationView read. It is changed through SetMemberType so the labels follow.
	/// </summary>
	MemberType memberType = MemberType.MemberType_Applicant;

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	void CustomInit()
	{
		long uidGuild = LSHandler.Inst.user.uidGuild;
		// A uidGuild of 0, or one with no cached details, gives empty lists, so the table shows no
		// rows.
		if( uidGuild != 0 && LSHandler.Inst.guildInfoDetails.ContainsKey( uidGuild ) ) 
		{
			LSHandler.GuildInfoDetail guildInfoDetail = LSHandler.Inst.guildInfoDetails[ uidGuild ];
			clubInformation.setData( guildInfoDetail.guild );
			// Applicants come from LSHandler.Inst.guildApplyList, while members come from the
			// guild detail.
			applicantList = new List<LSHandler.GuildApply>( LSHandler.Inst.guildApplyList );
			memberList = new List<LSHandler.GuildFriend>( guildInfoDetail.users );
		}
		else
		{
			applicantList = new List<LSHandler.GuildApply>();
			memberList = new List<LSHandler.GuildFriend>();
		}

		userInformation.touchButtonDelegate = TouchFriendButtonInUserInformation;
		userInformation.endOfHideAnimationDelegate = EndOfHideUserInformationView;

		membersTableView.makeCellDelegate = MakeCell;
		membersTableView.countOfCellDelegate = CountOfCell;
		membersTableView.selectCellDelegate = SelectCellDelegate;

		SetMemberType( LSUIHandler.Inst.memberType );
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// After the base show animation, the table reloads and name rolling starts only if the
		// user still has a club. The club check shows an alert and returns true when uidGuild is
		// 0.
		base.ShowAnimation( endOfShowAnimation, ()=>
		{
			if ( ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene() == false )
			{
				membersTableView.Reload( true );
				userNameRollingViewGroup.StartAnimation( true );
			}
		});
	}

	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cellObject = null;

		switch( memberType )
		{
		case MemberType.MemberType_Applicant:
			cellObject = MakeCell_Applicant( tableView, index );
			break;
		case MemberType.MemberType_Member:
			cellObject = MakeCell_Member( tableView, index );
			break;
		default:
			break;
		}

		return cellObject;
	}

	GameObject MakeCell_Applicant(UITableView tableView, int index)
	{
		// A pooled cell is reused before a new prefab instance is made. Applicant rows use the
		// friend cell prefab.
		GameObject newCellObject = tableView.GetCellObjectInReusedPool( friendTableViewCellIdentifier );
		if ( newCellObject == null )
		{
			newCellObject = Object.Instantiate( friendTableViewCellPrefab ) as GameObject;
		}
		newCellObject.gameObject.GetComponent<FriendTableViewCell>().SetData( applicantList[index].user );
		// Each cell is registered with the rolling group so StartAnimation covers it.
		userNameRollingViewGroup.Add( newCellObject );
		return newCellObject;
	}

	GameObject MakeCell_Member(UITableView tableView, int index)
	{
		GameObject newCellObject = tableView.GetCellObjectInReusedPool( clubMemberTableViewCellIdentifier );
		if ( newCellObject == null )
		{
			newCellObject = Object.Instantiate( clubMemberTableVIewCellPrefab ) as GameObject;
		}
		newCellObject.gameObject.GetComponent<ClubMemberTableViewCell>().setData( memberList[index], false );
		userNameRollingViewGroup.Add( newCellObject );
		return newCellObject;
	}

	int CountOfCell(UITableView tableView)
	{
		int cellCount = 0;
		switch( memberType )
		{
		case MemberType.MemberType_Applicant:
			cellCount = applicantList.Count;
			break;
		case MemberType.MemberType_Member:
			cellCount = memberList.Count;
			break;
		default:
			cellCount = 0;
			break;
		}
		return cellCount;
	}
		
	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		switch( memberType )
		{
		case MemberType.MemberType_Applicant:
			userInformation.ShowFriendInformation( applicantList[index].user, UserInformation.ClubType.Join );
			break;
		case MemberType.MemberType_Member:
			userInformation.ShowGuildMemberInformation( memberList[index].info, SendMessagePopUpView.MessageTyep.ToOneGuildMember, UserInformation.ClubType.Dismiss );
			break;
		}
		// While the info view is open, the back button closes it instead of leaving the scene.
		// HideUserInformationView and EndOfHideUserInformationView restore the default.
		SceneManager.Inst.SetBackButtonDelegate( HideUserInformationView );
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync( 1, true );
	}

	void TouchSwithingButton(UIButton button)
	{
		if ( ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene() == true )
		{
			return;
		}
			
		switch( memberType )
		{
		case MemberType.MemberType_Applicant:
			SetMemberType( MemberType.MemberType_Member );
			membersTableView.Reload( true, true );
			break;
		case MemberType.MemberType_Member:
			SetMemberType( MemberType.MemberType_Applicant );
			membersTableView.Reload( true, true );
			break;
		}
		userNameRollingViewGroup.StartAnimation( true );
	}

	void TouchRejectAllButton(UIButton button)
	{
		if ( ClubMenuLogic.CheckAndLoadClubMenuFromOtherScene() == true )
		{
			return;
		}
		
		// Nothing is sent when there are no applicants.
		if ( applicantList.Count <= 0 )
		{
			return;
		}

		// Gathers every applicant's uidFriend so all of them are refused in a single
		// doGuildApplyRefuse call.
		List<long> acceptUser = new List<long>();

		for( int i = 0; i < applicantList.Count; ++i )
		{
			acceptUser.Add( applicantList[i].user.uidFriend );
		}

		LSHandler.Inst.doGuildApplyRefuse( acceptUser.ToArray(), (object doGuildApplyRefuseResult)=>
		{
			// A null result means success. The list is cleared locally instead of refetched, and
			// then the table and counts are refreshed.
			if( doGuildApplyRefuseResult == null )
			{
				applicantList.Clear();
				membersTableView.Reload( true, true );
				UpdateSubTitle();
			}
			else
			{
				SSAlertView.ShowConfirmAlertView( ( string )doGuildApplyRefuseResult );
			}
		});
	}

	void HideUserInformationView()
	{
		userInformation.Hide();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	/// <summary>
	/// A value of -1 means there is no row to remove. TouchFriendButtonInUserInformation sets it,
	/// and EndOfHideUserInformationView consumes it and resets it.
	/// </summary>
	int removeIndex = -1;

	void TouchFriendButtonInUserInformation(long uidFriend, UserInformation.ButtonType friendButtonType, string doResult)
	{
		switch(friendButtonType)
		{
		case UserInformation.ButtonType.ClubJoinAccept:
			{
				// The accepted applicant's row is marked for removal. The same user is then looked
				// up among the cached guild users and appended to memberList if found. The cache
				// must hold the user's uidGuild, because the dictionary indexer throws otherwise.
				removeIndex = applicantList.FindIndex( ( LSHandler.GuildApply guildApply )=>
				{
					return guildApply.user.uidFriend == uidFriend;
				});
				LSHandler.GuildFriend acceptedFriend = LSHandler.Inst.guildInfoDetails[ LSHandler.Inst.user.uidGuild ].users.Find( ( LSHandler.GuildFriend guildFriend )=>
				{
					return guildFriend.info.uidFriend == uidFriend;
				});
				if ( acceptedFriend != null )
				{
					memberList.Add( acceptedFriend );
				}
				break;
			}
		case UserInformation.ButtonType.ClubJoinReject:
			{
				removeIndex = applicantList.FindIndex( ( LSHandler.GuildApply guildApply )=>
				{
					return guildApply.user.uidFriend == uidFriend;
				});
				break;
			}
		case UserInformation.ButtonType.ClubDismiss:
			{
		        // Dismissal marks the member's row, not an applicant row.
		        removeIndex = memberList.FindIndex((LSHandler.GuildFriend guildFriend) => {
		            return guildFriend.info.uidFriend == uidFriend;
		        });
				break;
			}
		case UserInformation.ButtonType.ClubPassLeader:
			// Passing leadership leaves this scene one step back.
			SceneManager.Inst.BackSceneAsync(1, true);
			break;
		case UserInformation.ButtonType.ClubRegisteManager:
		case UserInformation.ButtonType.ClubDeregisteManager:
			{
				// Manager changes keep every row, so memberList is rebuilt from the cache and
				// reloaded in place.
				long uidGuild = LSHandler.Inst.user.uidGuild;
				LSHandler.GuildInfoDetail guildInfoDetail = LSHandler.Inst.guildInfoDetails[ uidGuild ];
				memberList = new List<LSHandler.GuildFriend>( guildInfoDetail.users );
                membersTableView.Reload(true);

				break;
			}
		default:
			break;
		}
	}
	void EndOfHideUserInformationView()
	{
		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		// The current memberType picks which list loses the row. For example, removeIndex 2 in
		// applicant mode removes the third applicant, animates table cell 2 out and updates the
		// count label.
		if( removeIndex >= 0 )
		{
			switch( memberType ) {
			case MemberType.MemberType_Applicant:
				applicantList.RemoveAt( removeIndex );
				break;
			case MemberType.MemberType_Member:
				memberList.RemoveAt( removeIndex );
				break;
			}
			membersTableView.RemoveCell( new int[]{ removeIndex }, UITableView.UITableAnimationDirection.Bottom );
			UpdateSubTitle();
		}
		removeIndex = -1;
	}

	void SetMemberType(MemberType type)
	{
		// The switching label names the list the button would switch to. The reject-all button is
		// shown only in applicant mode.
		memberType = type;

		switch (memberType)
		{
		case MemberType.MemberType_Applicant:
			switchingButtonLabel.text = DatatableManager.GetUIText( UIText.CLUB_MEMBER_MEMBERLIST );
			rejectAllButton.gameObject.SetActive( true );
			break;
		case MemberType.MemberType_Member:
			switchingButtonLabel.text = DatatableManager.GetUIText( UIText.CLUB_MEMBER_APPLICANT );
			rejectAllButton.gameObject.SetActive( false );
			break;
		}

		UpdateSubTitle();
	}

	void UpdateSubTitle()
	{
		switch (memberType)
		{
		case MemberType.MemberType_Applicant:
			// Fills the count template with the list name, the current count and the cap, for
			// example the applicant count against ClubApplyMax_Guild.
			recommendMemberLabel.text = string.Format( DatatableManager.GetUIText( UIText.CLUB_MEMBER_SUBTITLE_COUNT ), DatatableManager.GetUIText( UIText.CLUB_MEMBER_APPLICANT ), applicantList.Count, ClubSetting.Inst.ClubApplyMax_Guild );
			subTitle.text = DatatableManager.GetUIText( UIText.CLUB_SETTING_MEMBER_APPLICANT );
			break;
		case MemberType.MemberType_Member:
			recommendMemberLabel.text = string.Format( DatatableManager.GetUIText( UIText.CLUB_MEMBER_SUBTITLE_COUNT ), DatatableManager.GetUIText( UIText.CLUB_MEMBER_MEMBERLIST ), memberList.Count, ClubSetting.Inst.ClubMemberMax );

			// subTitle is set only for the Manager and None manage types. Any other type keeps the
			// previous text.
			if ( LSUIHandler.Inst.manageType == UserInformation.ManageType.Manager )
			{
				subTitle.text = DatatableManager.GetUIText( UIText.CLUB_SETTING_MANAGER_REGISTE );
			}
			else if ( LSUIHandler.Inst.manageType == UserInformation.ManageType.None )
			{
				subTitle.text = DatatableManager.GetUIText( UIText.CLUB_MEMBER_TITLE );
			}
			break;
		}
	}
}
