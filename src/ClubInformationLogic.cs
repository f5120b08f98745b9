/*
 * Scene showing one club's details, greeting and member list for the club id stored under
 * "ClubInformation" in LSUIHandler.dicSceneData. The value under "ClubInformationType" picks the
 * buttons: 0 offers an apply button to a user without a club, 1 offers accept and reject for an
 * invitation. All button touches go through TouchInformationButton, which branches on the type and
 * the button's marker and sends the request through LSHandler, keeping a loading view up until the
 * callback. Selecting a member opens UserInformation and swaps the back button so it closes that
 * view first.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClubInformationLogic : LSSceneLogic
{
	[SerializeField] private UITableView membersTableView;
	[SerializeField] private GameObject clubMemberTableVIewCellPrefab;
	[SerializeField] private ClubInformation clubInformation;

	/// <summary>
	/// Index 1 is used as the apply button, indexes 0 and 2 as accept and reject; all start hidden.
	/// </summary>
	[SerializeField] private List<UIButton> buttonGroup;

	private List<LSHandler.GuildFriend> dataList = new List<LSHandler.GuildFriend>();
	[SerializeField] private UserInformation userInformation;
	[SerializeField] private UserNameRollingViewGroup userNameRollingViewGroup;
	[SerializeField] private UILabel ClubGreetingTextLabel;
	[SerializeField] private UIScrollView clubGreetingContentScrollView;

	protected override void SceneInit()
	{
		base.SceneInit();

		SceneManager.Inst.SetBackButtonDelegate ( () => { TouchBackButton(null); } );

		CustomInit();
	}

	private void CustomInit()
	{
		// Every button is hidden first so only those that makeDataList turns on remain visible.
		for(int i = 0; i < buttonGroup.Count; i++)
		{
			buttonGroup[i].gameObject.SetActive(false);
		}

		makeDataList();

		membersTableView.makeCellDelegate = MakeCell;
        membersTableView.countOfCellDelegate = CountOfCell;
        membersTableView.selectCellDelegate = SelectCellDelegate;
		// Reload runs after makeDataList so the count and cells come from the loaded member list.
		membersTableView.Reload(true);	
		
		// MakeCell adds each built cell to this group, so every member name created takes part in
		// the animation.
		userNameRollingViewGroup.StartAnimation(true);
	}

	private void makeDataList()
	{		
		// Without both scene keys, or without cached details for the club, the scene keeps an
		// empty list, default labels and no buttons.
		if(!LSUIHandler.Inst.dicSceneData.ContainsKey("ClubInformation") || !LSUIHandler.Inst.dicSceneData.ContainsKey("ClubInformationType"))
			return;

		if(!LSHandler.Inst.guildInfoDetails.ContainsKey(LSUIHandler.Inst.dicSceneData["ClubInformation"]))
			return;

		clubInformation.setData(LSHandler.Inst.guildInfoDetails[LSUIHandler.Inst.dicSceneData["ClubInformation"]].guild);
		dataList = LSHandler.Inst.guildInfoDetails[LSUIHandler.Inst.dicSceneData["ClubInformation"]].users;
		ClubGreetingTextLabel.text = LSHandler.Inst.guildInfoDetails[LSUIHandler.Inst.dicSceneData["ClubInformation"]].guild.sGreeting;			
		
		// Greeting layout: the label first takes the viewport height, the content view takes the
		// rendered text height, then it is moved down by text height minus viewport height, e.g.
		// text 300 and viewport 200 put it at y -100; finally the label takes the rendered height.
		ClubGreetingTextLabel.height = clubGreetingContentScrollView.height;
		clubGreetingContentScrollView.contentView.height = ClubGreetingTextLabel.renderer.bounds.size.y;
		clubGreetingContentScrollView.contentView.transform.localPosition = new Vector3(clubGreetingContentScrollView.contentView.transform.localPosition.x, -(ClubGreetingTextLabel.renderer.bounds.size.y - clubGreetingContentScrollView.height), clubGreetingContentScrollView.contentView.transform.localPosition.z);
		ClubGreetingTextLabel.height = ClubGreetingTextLabel.renderer.bounds.size.y;

		// 클럽 유저들 순서를 클럽 포인트 순으로 정렬한다
		SSSortMagician.SortMagic(ref dataList, SSSortMagician.SortString(301, FilterRightCheckButton.CheckBoxState.Asc));

		if(LSUIHandler.Inst.dicSceneData["ClubInformationType"] == 0)
		{
			// Apply is offered only to a user whose uidGuild is 0 or less, and only if at least
			// two buttons exist; missing UI text ids fall back to English words.
			if(buttonGroup.Count >= 2 && LSHandler.Inst.user.uidGuild <= 0)
			{
				buttonGroup[1].gameObject.SetActive(true);
				buttonGroup[1].SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(4805) ? Datatable.Inst.dtUIText[4805].Text : "Apply");
			}
		}
		else if(LSUIHandler.Inst.dicSceneData["ClubInformationType"] == 1)
		{
			// Accept and reject need at least three buttons in the group.
			if(buttonGroup.Count >= 3)
			{
				buttonGroup[0].gameObject.SetActive(true);
				buttonGroup[0].SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(4807) ? Datatable.Inst.dtUIText[4807].Text : "Accept");
				buttonGroup[2].gameObject.SetActive(true);
				buttonGroup[2].SetTitle(UIControl.UIControlState.Normal, Datatable.Inst.dtUIText.ContainsKey(4809) ? Datatable.Inst.dtUIText[4809].Text : "Reject");
			}	
		}
	}

	// 셀 만들기 델리게이트
	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cell = null;

		cell = tableView.GetCellObjectInReusedPool("ClubMemberTableViewCell");
        if (cell == null)
        {
            cell = GameObject.Instantiate(clubMemberTableVIewCellPrefab) as GameObject;
        }

		cell.gameObject.GetComponent<ClubMemberTableViewCell>().setData(dataList[index]);
		userNameRollingViewGroup.Add(cell);

		return cell;
	}

	// 셀 갯수
	private int CountOfCell (UITableView tableView)
	{
		return dataList.Count;
	}		

	// 테이블 뷰는 유저 테이블 셀
	// 셀 선택 
	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// The back button is redirected so it closes the user view; HideUserInformationView
		// restores the default back behaviour.
		userInformation.ShowFriendInformation(dataList[index].info, UserInformation.ClubType.Default);
		SceneManager.Inst.SetBackButtonDelegate(HideUserInformationView);
	}

	private void HideUserInformationView()
	{
		userInformation.Hide();
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	// 클럽 관련 버튼 
	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	private void TouchInformationButton(UIButton button)
	{
		// When this check returns true, the touch is handled there and nothing below runs.
		if (ClubMineLogic.CheckAndLoadClubMineFromOtherScene()) {
			return;
		}

		// 클럽 가입하기
		if(LSUIHandler.Inst.dicSceneData["ClubInformationType"] == 0 && button.marker == 1)
		{
			SceneManager.Inst.ShowLoadingView();

			LSHandler.Inst.doGuildApplyReq(LSUIHandler.Inst.dicSceneData["ClubInformation"], delegate(object obj)
				{
					SceneManager.Inst.HideLoadingView();

					if(obj == null)
					{						
						SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtUIText.ContainsKey(4806) ? Datatable.Inst.dtUIText[4806].Text : "you applied for membership to {0}", LSHandler.Inst.guildInfoDetails[LSUIHandler.Inst.dicSceneData["ClubInformation"]].guild.sName));
					}	
					else
					{
						SSAlertView.ShowConfirmAlertView((string)obj);
					}
				}
			);
		}
		else if(LSUIHandler.Inst.dicSceneData["ClubInformationType"] == 1)
		{
			SceneManager.Inst.ShowLoadingView();

			// 클럽 가입 요청 승인
			if(button.marker == 0)
			{
				// On accept, the details of the user's club are fetched again before any message,
				// so the loading view stays up across both requests and is hidden in whichever
				// callback ends the chain.
				LSHandler.Inst.doGuildInviteAccept(LSUIHandler.Inst.dicSceneData["ClubInformation"], delegate(object obj)
					{	
						if(obj == null)
						{
							LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, delegate(object error)
								{	
									SceneManager.Inst.HideLoadingView();
									if(error == null)
									{						
										SSAlertView.ShowConfirmAlertView(LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtUIText.ContainsKey(4808) ? Datatable.Inst.dtUIText[4808].Text : "you joined {0}", LSHandler.Inst.guildInfoDetails[LSUIHandler.Inst.dicSceneData["ClubInformation"]].guild.sName), 
                                            (UIAlertView alertView) => 
                                            {
                                                // After confirming, the scene stack is unwound with
                                                // int.MaxValue steps and then the ClubMine scene is
                                                // loaded.
                                                SceneManager.Inst.BackSceneAsync_Fake(int.MaxValue, true);
                                                SceneManager.Inst.LoadSceneAsync("ClubMine");
                                            });
									}	
									else
									{
										SSAlertView.ShowConfirmAlertView((string)error);
									}                                    
								}
							);
						}	
						else
						{
							SceneManager.Inst.HideLoadingView();
							SSAlertView.ShowConfirmAlertView((string)obj);
						}
					}
				);
			}
			// 클럽 가입 요청 거절
			else if(button.marker == 2)
			{
				// The refuse call takes an array of ids, so the single club id is wrapped; on
				// success the scene goes back.
				LSHandler.Inst.doGuildInviteRefuse(new long[1] { LSUIHandler.Inst.dicSceneData["ClubInformation"] }, delegate(object obj)
					{
						SceneManager.Inst.HideLoadingView();
						if(obj == null)
						{						
							TouchBackButton(null);
						}
						else
						{
							SSAlertView.ShowConfirmAlertView((string)obj);						
						}
					}
				);				
			}
		}
	}
}
