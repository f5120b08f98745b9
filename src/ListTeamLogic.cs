/*
 * Runs the team-editing scene, which lists squads or alliances depending on
 * LSUIHandler.Inst.kindOfTeam. CustomInit builds TeamType and AllianceType rows by pairing the
 * saved arrays (squads, alliance) with the edited ones (currentSquads, currentAlliance), then
 * installs the table delegates that draw those rows. The auto, delete and switch handlers change
 * the current arrays in place and then call CustomInit and Reload. On leaving, through the back
 * button, the right button or a hide toward Home or Feed, the saved and current data are compared.
 * If they differ, the current data is either copied to the saved fields and sent through
 * doClientDataSet, or thrown away by clearing the current collections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ListTeamLogic : LSSceneLogic
{
    [SerializeField] private UITableView listTeamTableView = null;
    [SerializeField] private GameObject listTeamTableVIewCellPrefab = null;
    [SerializeField] private GameObject listAllianceTableVIewCellPrefab = null;
    [SerializeField] private UILabel tipLabel = null;
    [SerializeField] private List<UIButton> SwitchButtonList = null;

    private List<AllianceType> allianceList = new List<AllianceType>(); 

    /// <summary>
    /// Becomes true once leaving may go ahead; WillHideScene returns it, and it stays false only
    /// while the save-or-discard alert waits for an answer.
    /// </summary>
    private bool showAlertView = false;
    /// <summary>
    /// One row's data: summed HP and attack for the saved and edited card lists, plus the lists
    /// themselves.
    /// </summary>
    public class TeamType
    {
        public ListTeamState.TeamState teamState = new ListTeamState.TeamState();
        public ListTeamServantGroup.ServantGroup servantGroup = new ListTeamServantGroup.ServantGroup();
    }
    /// <summary>
    /// allianceState holds totals summed over every team in teamList, as makeAllianceList
    /// accumulates them.
    /// </summary>
    public class AllianceType
    {
        public ListTeamState.TeamState allianceState = new ListTeamState.TeamState();
        public List<TeamType> teamList = new List<TeamType>();
    }

    /// <summary>
    /// One TeamType per squad, rebuilt from scratch by makeDataList on each CustomInit.
    /// </summary>
    private List<TeamType> dataList = new List<TeamType>();

    protected override void SceneInit()
    {
        base.SceneInit();

        // The scene manager's back action is sent through the same save check as the on-screen
        // back button.
        SceneManager.Inst.SetBackButtonDelegate(delegate ()
        {
            this.TouchBackButton(null);
        });

        // CustomInit must run before Reload, because it builds the lists and sets the count,
        // height and cell delegates that Reload calls.
        this.CustomInit();
        listTeamTableView.Reload(true, false);
    }

    public override bool WillHideScene()
    {
        // Only a forward move to Home or Feed, while no alert has been resolved yet, gets the
        // unsaved-change check; everything else falls through to return true.
        if (SceneManager.Inst.nextSceneName == "Home" || SceneManager.Inst.nextSceneName == "Feed")
        {
            if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next && !showAlertView)
            {
                // Drops the team and slot keys that a servant-thumbnail tap stores for the
                // Servants scene, so they don't carry over.
                if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team"))
                {
                    LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
                }
                if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant"))
                {
                    LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
                }
                LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;

                bool bSquadChange = isChangeTeamData();
                bool servantImageChange = isChangeServantImageData();
                LSHandler.Inst.clientData.RemoveUnnecessarySquadsServantImageData();

                // 팀 데이타가 변경된 경우 - 홈으로 가는 버튼을 눌렀을 경영우만 예외적으로 처리한다.
                if (bSquadChange || servantImageChange)
                {

                    // Uses the literal "Change" when UI text 413 is missing.
                    string leaveConfirm = (Datatable.Inst.dtUIText.ContainsKey(413) ? Datatable.Inst.dtUIText[413].Text : "Change");
                    SSAlertView.ShowConfirmCancelAlertView(leaveConfirm, (UIAlertView alertView) =>
                    {
                        // 서버에 스쿼드 데이타를 보낸다.
                        SceneManager.Inst.ShowLoadingView();

                        // 변경 된 경우에만 처리한다. 아니면 원본 데이타에 덮어 씌길 수 있다.
                        if(bSquadChange)
                        {
                            // Copying each array with Clone gives the saved lists their own long
                            // values, so later edits to currentSquads or currentAlliance don't
                            // reach the saved data.
                            LSUIHandler.Inst.clientData.squads = LSUIHandler.Inst.clientData.currentSquads.ConvertAll((long[] squad) => (long[])squad.Clone());
                            LSUIHandler.Inst.clientData.alliance = LSUIHandler.Inst.clientData.currentAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
                        }
                        if(servantImageChange)
                        {
                            LSHandler.Inst.clientData.dtSquadsImage = LSUIHandler.Inst.clientData.currentSquadsImage;
                        }
                        LSHandler.Inst.clientData.RemoveUnnecessarySquadsServantImageData();

                        // The callback gets null on success; any other value is cast to a string
                        // and shown as an error, and the scene stays put.
                        LSHandler.Inst.doClientDataSet((object obj) =>
                        {
                            SceneManager.Inst.HideLoadingView();

                            if (obj == null)
                            {
                                // 스쿼드 정보가 변경되었으니 currentSquads를 squads와 동일하게 맞춰준다.
                                LSUIHandler.Inst.clientData.currentSquads.Clear();

                                // 스쿼드 정보가 변경되었으니 currentAlliance를 alliance와 동일하게 맞춰준다.
                                LSUIHandler.Inst.clientData.currentAlliance.Clear();

                                // 서번트 이미지 정보가 변경되었으니 currentSquadsImage를 dtSquadsImage와 동일하게 맞춰준다.
                                LSUIHandler.Inst.clientData.currentSquadsImage.Clear();

                                // 튜토리얼 이벤트를 체크한다
                                if (TutorialManager.isProgress)
                                {
                                    // During the tutorial, a save at step 4 fires the team-set
                                    // event and records step 5.
                                    if (LSHandler.Inst.clientData.tutorialStep == 4)
                                    {
                                        SSEventChecker.inst.CheckStep(SSEventChecker.Step.Set_TutorialTeam);
                                        TutorialManager.Inst.SaveStep(5);
                                    }
                                }

                                // Setting the flag before loading lets the next WillHideScene call
                                // skip the check and return true.
                                showAlertView = true;
                                SceneManager.Inst.LoadSceneAsync_Single(SceneManager.Inst.nextSceneName);
                            }
                            else
                            {
                                // 에러메지를 처리한다.
                                string msg = (string)obj;
                                SSAlertView.ShowConfirmAlertView(msg);
                            }
                        });
                    },
                    (UIAlertView alertView) =>
                    {
                        // 스쿼드 정보가 변경되었으니 currentSquads를 squads와 동일하게 맞춰준다.
                        LSUIHandler.Inst.clientData.currentSquads.Clear();
                        // Discard path: emptying the current collections drops the edits, leaving
                        // the saved squads as they were, then leaves the same way the save path
                        // does.
                        LSUIHandler.Inst.clientData.currentSquadsImage.Clear();

                        LSUIHandler.Inst.clientData.currentAlliance.Clear();

                        showAlertView = true;
                        SceneManager.Inst.LoadSceneAsync_Single(SceneManager.Inst.nextSceneName);
                    });
                }
                else
                {
                    // Nothing changed, so the hide proceeds at once.
                    showAlertView = true;
                }
                // Returns false while the alert is open; the alert's callbacks load nextSceneName
                // themselves once the user answers.
                return showAlertView;
            }
        }

        // Any other destination, a non-forward move, or a pass after the alert has been answered
        // is allowed without checks.
        showAlertView = true;
        return showAlertView;
    }

    /// <summary>
    /// Copies both id arrays into a fresh TeamType and sums multipleHP and multipleATK for each
    /// list separately; index starts at 0 and callers overwrite it.
    /// </summary>
    private TeamType makeTeamTypeData(long[] tempOriginalSquad, long[] tempCurrentSquad)
    {
        TeamType teamData = new TeamType();

        teamData.teamState.index = 0;
        teamData.teamState.originalTeamHP = 0;
        teamData.teamState.currentTeamHP = 0;
        teamData.teamState.originalTeamAK = 0;
        teamData.teamState.currentTeamAK = 0;

        teamData.servantGroup.originalCardList.Clear();
        foreach (long cardId in tempOriginalSquad)
        {
            teamData.servantGroup.originalCardList.Add(cardId);
        }

        foreach (long cardId in tempCurrentSquad)
        {
            teamData.servantGroup.currentCardList.Add(cardId);
        }

        // Ids with no entry in servants add nothing: an original list [11, 12, 0] whose first two
        // servants have HP 100 and 50 gives originalTeamHP 150.
        foreach (long cardId in teamData.servantGroup.originalCardList)
        {
            if (LSHandler.Inst.servants.ContainsKey(cardId))
            {
                teamData.teamState.originalTeamHP += LSHandler.Inst.servants[cardId].multipleHP;
                teamData.teamState.originalTeamAK += LSHandler.Inst.servants[cardId].multipleATK;
            }
        }
        foreach (long cardId in teamData.servantGroup.currentCardList)
        {
            if (LSHandler.Inst.servants.ContainsKey(cardId))
            {
                teamData.teamState.currentTeamHP += LSHandler.Inst.servants[cardId].multipleHP;
                teamData.teamState.currentTeamAK += LSHandler.Inst.servants[cardId].multipleATK;
            }
        }
        return teamData;
    }
    private void makeDataList()
    {
        dataList.Clear();
        // Indexes currentSquads with each squads index, so currentSquads must have at least as
        // many entries as squads.
        for (int index = 0; index < LSUIHandler.Inst.clientData.squads.Count; index++)
        {
            dataList.Add(makeTeamTypeData(LSUIHandler.Inst.clientData.squads[index], LSUIHandler.Inst.clientData.currentSquads[index]));
        }
    }
    private void makeAllianceList()
    {
        allianceList.Clear();

        for(int index=0; index<LSUIHandler.Inst.clientData.alliance.Count; index++)
        {
            var indexAlliance = new AllianceType();
            indexAlliance.allianceState.index = index;
            // currentAlliance[index] must have at least as many teams as alliance[index], since
            // both are read with the same indices.
            for(int teamIndex = 0; teamIndex < LSUIHandler.Inst.clientData.alliance[index].Count; teamIndex++)
            {
                var indexTeam = makeTeamTypeData(LSUIHandler.Inst.clientData.alliance[index][teamIndex], LSUIHandler.Inst.clientData.currentAlliance[index][teamIndex]);
                // Packs alliance and team into one number: alliance 2, team 1 gives 2001. This
                // matches the marker / 1000 and marker % 1000 decoding in the touch handlers and
                // keeps values distinct for up to 1000 teams per alliance.
                indexTeam.teamState.index = teamIndex + 1000 * index;
                indexTeam.servantGroup.index = teamIndex + 1000 * index;
                indexAlliance.teamList.Add(indexTeam);

                indexAlliance.allianceState.originalTeamHP += indexTeam.teamState.originalTeamHP;
                indexAlliance.allianceState.originalTeamAK += indexTeam.teamState.originalTeamAK;
                indexAlliance.allianceState.currentTeamHP += indexTeam.teamState.currentTeamHP;
                indexAlliance.allianceState.currentTeamAK += indexTeam.teamState.currentTeamAK;
            }
            allianceList.Add(indexAlliance);
        }
    }
    /// <summary>
    /// Rebuilds both lists from clientData on every call, so any in-place edit to the current
    /// arrays shows up only after CustomInit and a table Reload.
    /// </summary>
    public void CustomInit()
    {
        makeDataList();
        makeAllianceList();

        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
        {
            tipLabel.text = DatatableManager.GetUIText(UIText.TEAM_TIP_SQUAD);
        }
        else
        {
            tipLabel.text = DatatableManager.GetUIText(UIText.TEAM_TIP_ALLIANCE);
        }

        foreach (var button in SwitchButtonList)
        {
            // A switch button counts as selected when its marker equals the numeric value of
            // kindOfTeam.
            button.isSelected = (button.marker == (int)LSUIHandler.Inst.kindOfTeam);

            // Marker 1 gets the squad titles and any other marker the alliance titles, in both
            // Normal and Selected states.
            if (button.marker == 1)
            {
                button.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEAM_SELECT_SQUAD));
                button.SetTitle(UIControl.UIControlState.Selected, DatatableManager.GetUIText(UIText.TEAM_SELECT_SQUAD));
            }
            else
            {
                button.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.TEAM_SELECT_ALLIANCE));
                button.SetTitle(UIControl.UIControlState.Selected, DatatableManager.GetUIText(UIText.TEAM_SELECT_ALLIANCE));
            }
        }

        // Reassigned on every call, so the table always reads the lists rebuilt just above.
        listTeamTableView.makeCellDelegate = this.MakeCell;
        listTeamTableView.countOfCellDelegate = this.CountOfCell;
        listTeamTableView.heightOfCellDelegate = this.HeightOfCell;
    }

    //Memo: 테이블 뷰에서 각 셀에 해당하는 인터페이스요소를 생성시키는 델리게이트 함수
    GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject obj = null;

        // Reuses a pooled cell with the matching identifier when there is one and instantiates the
        // prefab only when the pool is empty.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
        {
            obj = tableView.GetCellObjectInReusedPool("ListTeamCell");
            if (obj == null)
            {
                obj = Instantiate(listTeamTableVIewCellPrefab) as GameObject;
            }
            // The row index overwrites the 0 left by makeTeamTypeData before the cell reads the
            // data.
            dataList[index].teamState.index = index;
            dataList[index].servantGroup.index = index;
            obj.gameObject.GetComponent<UITableViewListTeamCell>().setData(dataList[index]);

            //Memo: UIControlAction들의 실행 처리를 위한 델리게이트가, 해당 UIControlAction 이 실행시킬 델리게이트로 UIControlAction 을 실행하지 않고 이 TableView 를 실행하기 때문에 UIControlAction 의 target 을 현재 씬으로 바꿔주어야 한다. 이렇게 넘어오는 이유는 m_target가 NULL 이 아닌 경우 m_target 의 델리게이트를 실행시키도록 하기 위해서이다.
            foreach (UIControlAction ctrlAction in obj.gameObject.GetComponentsInChildren<UIControlAction>())
            {
                ctrlAction.target = gameObject;
            }
        }
        else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            obj = tableView.GetCellObjectInReusedPool("ListAllianceCell");
            if (obj == null)
            {
                obj = Instantiate(listAllianceTableVIewCellPrefab) as GameObject;
            }

            // Alliance rows get their position in allianceList as their index before the cell is
            // filled.
            allianceList[index].allianceState.index = index;
            obj.gameObject.GetComponent<UITableViewAllianceCell>().setData(allianceList[index]);

            //Memo: UIControlAction들의 실행 처리를 위한 델리게이트가, 해당 UIControlAction 이 실행시킬 델리게이트로 UIControlAction 을 실행하지 않고 이 TableView 를 실행하기 때문에 UIControlAction 의 target 을 현재 씬으로 바꿔주어야 한다. 이렇게 넘어오는 이유는 m_target가 NULL 이 아닌 경우 m_target 의 델리게이트를 실행시키도록 하기 위해서이다.
            foreach (UIControlAction ctrlAction in obj.gameObject.GetComponentsInChildren<UIControlAction>())
            {
                ctrlAction.target = gameObject;
            }
        }
        // Stays null when kindOfTeam is neither SQUAD nor ALLIANCE.
        return obj;
    }

    //Memo: 테이블 뷰에서 입력된 셀 갯수만큼 델리게이트 실행시 실행되는 델리게이트 함수
    int CountOfCell(UITableView tableView)
    {
        // Any kind other than ALLIANCE counts squads.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            return allianceList.Count;
        }
        else
        {
            return dataList.Count;
        }
    }

    //Memo: 테이블 뷰에서 각 셀의 높이를 설정하기 위한 델리게이트 함수
    float HeightOfCell(UITableView tableView, int index)
    {
        // Every row uses the height stored on the prefab, so all rows of one kind are the same
        // height.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            return listAllianceTableVIewCellPrefab.gameObject.GetComponent<UITableViewAllianceCell>().height;
        }
        return listTeamTableVIewCellPrefab.gameObject.GetComponent<UITableViewListTeamCell>().height;
    }

    /// <summary>
    /// Reports a change when the two dictionaries differ in size, or when any key in
    /// currentSquadsImage is missing from dtSquadsImage or maps to a different value. Equal counts
    /// plus a full key-by-key match means unchanged.
    /// </summary>
    private bool isChangeServantImageData()
    {
        // 데이타 갯수 체크.
        if (LSHandler.Inst.clientData.dtSquadsImage.Count != LSUIHandler.Inst.clientData.currentSquadsImage.Count)
        {
            return true;
        }

        foreach (var kv in LSUIHandler.Inst.clientData.currentSquadsImage)
        {
            // currentKey 가 dtKey 에 없는 경우. 혹은 currentValue 와 dtValue 가 맞지 않는 경우
            if(!LSHandler.Inst.clientData.dtSquadsImage.ContainsKey(kv.Key))
            {
                return true;
            }
            if(kv.Value != LSHandler.Inst.clientData.dtSquadsImage[kv.Key])
            {
                return true;
            }
        }

        return false;
    }
    private bool isChangeTeamData()
    {
        // Compares cards slot by slot up to the shorter of the two lists, returning true at the
        // first differing id; lists that match over that span count as unchanged.
        foreach (var data in dataList)
        {
            for (int cardIndex = 0; cardIndex < data.servantGroup.originalCardList.Count && cardIndex<data.servantGroup.currentCardList.Count; cardIndex++)
            {
                if (data.servantGroup.originalCardList[cardIndex] != data.servantGroup.currentCardList[cardIndex])
                {
                    return true;
                }
            }
        }
        // Alliance teams are checked the same way, team by team.
        foreach(var dataAlliance in allianceList)
        {
            for(int teamIndex =0; teamIndex < dataAlliance.teamList.Count; teamIndex++)
            {
                for (int cardIndex = 0; cardIndex < dataAlliance.teamList[teamIndex].servantGroup.originalCardList.Count && cardIndex < dataAlliance.teamList[teamIndex].servantGroup.currentCardList.Count; cardIndex++)
                {
                    if (dataAlliance.teamList[teamIndex].servantGroup.originalCardList[cardIndex] != dataAlliance.teamList[teamIndex].servantGroup.currentCardList[cardIndex])
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Saves when either the squads or the servant images differ, then goes back one scene; with no
    /// change it just goes back.
    /// </summary>
    private void SaveSqaudAndBackScene()
    {
        bool bSquadChage = isChangeTeamData();
        bool servantImageChange = isChangeServantImageData();
        //비교하여 스쿼드 정보가 다를경우 기존 스쿼드를 현재 스쿼드로 변경
        if (bSquadChage || servantImageChange)
        {
            SceneManager.Inst.ShowLoadingView();

            // 변경 된 경우에만 처리한다. 아니면 원본 데이타에 덮어 씌길 수 있다.
            if(bSquadChage)
            {
                LSUIHandler.Inst.clientData.squads = LSUIHandler.Inst.clientData.currentSquads.ConvertAll((long[] squad) => (long[])squad.Clone());
                LSUIHandler.Inst.clientData.alliance = LSUIHandler.Inst.clientData.currentAlliance.ConvertAll((List<long[]> team) => team.ConvertAll((long[] squad) => (long[])squad.Clone()));
            }
            if (servantImageChange)
            {
                LSHandler.Inst.clientData.dtSquadsImage = LSUIHandler.Inst.clientData.currentSquadsImage;
            }
            LSHandler.Inst.clientData.RemoveUnnecessarySquadsServantImageData();

            LSHandler.Inst.doClientDataSet((object obj) =>
            {
                SceneManager.Inst.HideLoadingView();

                if (obj == null)
                {
                    // On success only the collections that were actually saved are cleared, so an
                    // unchanged kind keeps its current data.
                    if (bSquadChage)
                    {
                        LSUIHandler.Inst.clientData.currentSquads.Clear();
                        LSUIHandler.Inst.clientData.currentAlliance.Clear();
                    }
                    if(servantImageChange)
                    {
                        LSUIHandler.Inst.clientData.currentSquadsImage.Clear();
                    }

                    // 튜토리얼 이벤트를 체크한다
                    if (TutorialManager.isProgress)
                    {
                        if (LSHandler.Inst.clientData.tutorialStep == 4)
                        {
                            SSEventChecker.inst.CheckStep(SSEventChecker.Step.Set_TutorialTeam);
                            TutorialManager.Inst.SaveStep(5);
                        }
                    }

                    // The view kind is reset to SQUAD only after a successful save; on error the
                    // scene stays and the message is shown.
                    LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
                    SceneManager.Inst.BackSceneAsync(1);
                }
                else
                {
                    // 에러메지를 처리한다.
                    string msg = (string)obj;
                    SSAlertView.ShowConfirmAlertView(msg);
                }
            });
        }
        else
        {
			// No change, so nothing is sent and the scene goes back directly.
			LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;
            SceneManager.Inst.BackSceneAsync(1);
        }
    }
    /// <summary>
    /// Fills the squad at indexOfCell with the strongest servants not already placed elsewhere,
    /// then rewrites currentSquads in place. Candidates are ranked by attack plus HP. Servants used
    /// by other squads are excluded: the exact servant in squad mode, or every servant of the same
    /// type in alliance mode. The chosen group holds at most one servant per type. Any slot
    /// elsewhere that held a chosen servant is set to 0, and the chosen ids fill the target squad
    /// from slot 0.
    /// </summary>
    public void findAutoServants(int indexOfCell, List<long[]> currentSquads)
    {
        // The team size defaults to 3 but is taken from the first squad's length whenever any
        // squad exists.
        int maxCountTeam = 3;

        if(currentSquads.Count > 0)
        {
            maxCountTeam = currentSquads[0].Length;
        }

        List<LSHandler.Servant> tempServants = new List<LSHandler.Servant>(LSHandler.Inst.servants.Values);

        // Sorts in descending order of multipleATK + multipleHP, and on a tie by descending
        // iSkillLV.
        tempServants.Sort(
            delegate (LSHandler.Servant x, LSHandler.Servant y)
            {
                // If either servant lacks a servant-table or type-table entry, the pair compares
                // equal, so such servants keep no defined rank.
                if (Datatable.Inst.dtServant.ContainsKey(x.idServant) && Datatable.Inst.dtServant.ContainsKey(y.idServant)
                    && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[x.idServant].typeID) && Datatable.Inst.dtServantType.ContainsKey(Datatable.Inst.dtServant[y.idServant].typeID))
                {
                    int result = ((y.multipleATK + y.multipleHP).CompareTo(x.multipleATK + x.multipleHP));
                    if (result == 0)
                    {
                        return y.iSkillLV.CompareTo(x.iSkillLV);
                    }
                    else if (result > 0)
                    {
                        return result;
                    }
                    else if (result < 0)
                    {
                        return result;
                    }
                    return 0;
                }
                else
                {
                    return 0;
                }
            });

        for (int indexSquad = 0; indexSquad < currentSquads.Count; indexSquad++)
        {
            // Every squad except the one being filled has its servants taken out of the candidate
            // pool.
            if (indexSquad != indexOfCell)
            {
                for (int indexServantInSquad = 0; indexServantInSquad < currentSquads[indexSquad].Length; indexServantInSquad++)
                {
                    int indexServant = tempServants.FindIndex(
                    delegate (LSHandler.Servant obj)
                    {
                        return obj.uidServant == currentSquads[indexSquad][indexServantInSquad];
                    });

                    if (indexServant >= 0 && indexServant < tempServants.Count)
                    {
                        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
                        {
                            // In squad mode only the one matching servant is removed, so other
                            // servants of the same type stay available.
                            tempServants.RemoveAt(indexServant);
                        }
                        else
                        {
                            // In alliance mode every candidate sharing the used servant's typeID
                            // is removed. Candidates with no dtServant entry are removed as well;
                            // if the used id has no servant or table entry, nothing else is
                            // removed.
                            tempServants.RemoveAll(
                                delegate (LSHandler.Servant obj)
                                {
                                    if (!Datatable.Inst.dtServant.ContainsKey(obj.idServant))
                                    {
                                        return true;
                                    }
                                    if (!LSHandler.Inst.servants.ContainsKey(currentSquads[indexSquad][indexServantInSquad]))
                                    {
                                        return false;
                                    }
                                    if (!Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[currentSquads[indexSquad][indexServantInSquad]].idServant))
                                    {
                                        return false;
                                    }
                                    return Datatable.Inst.dtServant[obj.idServant].typeID == Datatable.Inst.dtServant[LSHandler.Inst.servants[currentSquads[indexSquad][indexServantInSquad]].idServant].typeID;
                                });
                        }
                    }
                }
            }
        }

        List<LSHandler.Servant> servantsInAutoSquad = new List<LSHandler.Servant>();

        bool bIsDone = false;
        // Each pass picks a group and removes it from tempServants. The passes repeat while the
        // picked group is fully contained in some other squad, and stop early when tempServants is
        // empty.
        while (!bIsDone)
        {
            if (tempServants.Count <= 0)
            {
                break;
            }
            // When fewer candidates remain than the team size, the group shrinks: with 2 left and
            // a size of 3, only 2 are picked.
            if (tempServants.Count < maxCountTeam)
            {
                maxCountTeam = tempServants.Count;
            }

            servantsInAutoSquad.Clear();
            var tempServantsLocal = new List<LSHandler.Servant>(tempServants);

            while (servantsInAutoSquad.Count < maxCountTeam)
            {
                if (tempServantsLocal.Count <= 0)
                {
                    break;
                }

                // The list is sorted, so index 0 is the strongest remaining candidate; it is also
                // taken out of the shared pool so a later pass won't pick it again.
                servantsInAutoSquad.Add(tempServantsLocal[0]);
                tempServants.Remove(tempServantsLocal[0]);

                // Removes every remaining local candidate of the just-picked servant's type,
                // including that servant itself, which keeps the group free of repeated types.
                tempServantsLocal.RemoveAll(
                    delegate (LSHandler.Servant obj)
                    {
                        if (Datatable.Inst.dtServant.ContainsKey(obj.idServant) && Datatable.Inst.dtServant.ContainsKey(servantsInAutoSquad[servantsInAutoSquad.Count - 1].idServant))
                        {
                            return Datatable.Inst.dtServant[obj.idServant].typeID == Datatable.Inst.dtServant[servantsInAutoSquad[servantsInAutoSquad.Count - 1].idServant].typeID;
                        }
                        return false;
                    });
            }

            for (int indexSquad = 0; indexSquad < currentSquads.Count; indexSquad++)
            {
                if (indexSquad != indexOfCell)
                {
                    List<long> tempSquad = new List<long>(currentSquads[indexSquad]);
                    // A group whose every member already sits in another squad sends the loop
                    // round again; otherwise the pass is marked done.
                    if (servantsInAutoSquad.TrueForAll(
                    delegate (LSHandler.Servant obj)
                    {
                        return tempSquad.Contains(obj.uidServant);
                    }))
                    {
                        bIsDone = false;
                        break;
                    }
                    else
                    {
                        bIsDone = true;
                    }
                }
            }
        }

        // Zeroes every slot in any squad, the target included, that holds a chosen servant, so
        // each chosen servant ends up only in the target squad.
        for (int indexSquad = 0; indexSquad < currentSquads.Count; indexSquad++)
        {
            for (int indexServantInSquad = 0; indexServantInSquad < currentSquads[indexSquad].Length; indexServantInSquad++)
            {
                if (0 <= servantsInAutoSquad.FindIndex(
                delegate (LSHandler.Servant obj)
                {
                    return obj.uidServant == currentSquads[indexSquad][indexServantInSquad];
                }))
                {
                    currentSquads[indexSquad][indexServantInSquad] = 0;
                }
            }
        }

        // Writes the group into slots 0 and up, so the target squad must be at least as long as
        // the group; target slots past the group's size keep their earlier values.
        for (int index = 0; index < servantsInAutoSquad.Count; index++)
        {
            currentSquads[indexOfCell][index] = servantsInAutoSquad[index].uidServant;
        }

        // Rebuilds the rows from the edited arrays and reloads the table so the new team shows.
        CustomInit();
        listTeamTableView.Reload(false, false);
    }

    public void TouchAutoButton(UIButton button)
    {
        // Squad mode uses marker % 1000 as the squad index. Alliance mode splits the marker: 2001
        // means alliance 2, team 1, and that alliance's team list is passed as the squad list.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
        {
            findAutoServants(button.marker%1000, LSUIHandler.Inst.clientData.currentSquads);
        }
        else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            if (button.marker / 1000 > LSUIHandler.Inst.clientData.currentAlliance.Count)
            {
                return;
            }
            findAutoServants(button.marker % 1000, LSUIHandler.Inst.clientData.currentAlliance[button.marker / 1000]);
        }
    }
    void ShowSaveAlert()
    {
        // Drops the keys a thumbnail tap stores for the Servants scene before the scene goes back.
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Team"))
        {
            LSUIHandler.Inst.dicSceneData.Remove("Servants_Team");
        }
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("Servants_Servant"))
        {
            LSUIHandler.Inst.dicSceneData.Remove("Servants_Servant");
        }
        // The kind resets before the comparison, but the comparison reads dataList and
        // allianceList, which CustomInit has already built, so both kinds are still checked.
        LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;


        bool bSquadChage = isChangeTeamData();
        bool servantImageChange = isChangeServantImageData();
        //비교하여 스쿼드 정보가 다를경우 현재 스쿼드에 기존 스쿼드를 복구
        if (bSquadChage || servantImageChange)
        {
            // Confirm saves and goes back through SaveSqaudAndBackScene; cancel empties all three
            // current collections so the edits are dropped, then goes back.
            SSAlertView.ShowConfirmCancelAlertView(UIText.TEAM_ALERT_BACK,
            (UIAlertView alertView) =>
            {
                SaveSqaudAndBackScene();
            },
            (UIAlertView alertView) =>
            {
                LSUIHandler.Inst.clientData.currentAlliance.Clear();
                LSUIHandler.Inst.clientData.currentSquads.Clear();
                LSUIHandler.Inst.clientData.currentSquadsImage.Clear();
                SceneManager.Inst.BackSceneAsync(1);
            });
        }
        else
        {
            // No change, so the scene goes back without asking.
            SceneManager.Inst.BackSceneAsync(1);
        }
    }
    void TouchBackButton(UIButton button)
    {
        ShowSaveAlert();
    }
    void TouchRightButton(UIButton button)
    {
        SaveSqaudAndBackScene();
    }
    void TouchDeleteAllButton(UIButton button)
    {
        // Sets every slot to 0, which marks it empty, the same value findAutoServants writes into
        // vacated slots. Squad mode clears all squads; alliance mode clears every team of every
        // alliance.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
        {
            for (int indexSquad = 0; indexSquad < LSUIHandler.Inst.clientData.currentSquads.Count; indexSquad++)
            {
                for (int indexServantInSquad = 0; indexServantInSquad < LSUIHandler.Inst.clientData.currentSquads[indexSquad].Length; indexServantInSquad++)
                {
                    LSUIHandler.Inst.clientData.currentSquads[indexSquad][indexServantInSquad] = 0;
                }
            }
        }
        else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            for (int indexAlliance = 0; indexAlliance < LSUIHandler.Inst.clientData.currentAlliance.Count; indexAlliance++)
            {
                for(int indexSquad=0; indexSquad<LSUIHandler.Inst.clientData.currentAlliance[indexAlliance].Count; indexSquad++)
                {
                    for (int indexServantInSquad = 0; indexServantInSquad < LSUIHandler.Inst.clientData.currentAlliance[indexAlliance][indexSquad].Length; indexServantInSquad++)
                    {
                        LSUIHandler.Inst.clientData.currentAlliance[indexAlliance][indexSquad][indexServantInSquad] = 0;
                    }
                }
            }
        }
        CustomInit();
        listTeamTableView.Reload(false, false);
    }
    void TouchDeleteSquadButton(UIButton button)
    {
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.SQUAD)
        {
            // Squad mode clears only the squad at marker % 1000, and ignores a marker that is past
            // the end of the list.
            if (LSUIHandler.Inst.clientData.currentSquads.Count <= button.marker % 1000)
            {
                return;
            }
            for (int indexServantInSquad = 0; indexServantInSquad < LSUIHandler.Inst.clientData.currentSquads[button.marker % 1000].Length; indexServantInSquad++)
            {
                LSUIHandler.Inst.clientData.currentSquads[button.marker % 1000][indexServantInSquad] = 0;
            }
        }
        else if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.ALLIANCE)
        {
            // Alliance mode clears every team of the alliance at marker / 1000, and ignores a
            // marker that is past the end of the list.
            if (LSUIHandler.Inst.clientData.currentAlliance.Count <= button.marker / 1000)
            {
                return;
            }
            for (int indexSquad = 0; indexSquad < LSUIHandler.Inst.clientData.currentAlliance[button.marker / 1000].Count; indexSquad++)
            {
                for (int indexServantInSquad = 0; indexServantInSquad < LSUIHandler.Inst.clientData.currentAlliance[button.marker / 1000][indexSquad].Length; indexServantInSquad++)
                {
                    LSUIHandler.Inst.clientData.currentAlliance[button.marker / 1000][indexSquad][indexServantInSquad] = 0;
                }
            }
        }
        // The edited arrays are read back into the rows before the table reloads.
        CustomInit();
        listTeamTableView.Reload(false, false);
    }
    void TouchSwitchButton(UIButton button)
    {
        // Pressing the button for the kind already shown does nothing. Otherwise the marker is
        // cast straight to KindOfTeam, so button markers must equal the enum values, and the
        // lists, tip and titles are rebuilt before the reload.
        if ((int)LSUIHandler.Inst.kindOfTeam != button.marker)
        {
            LSUIHandler.Inst.kindOfTeam = (KindOfTeam)button.marker;
            CustomInit();
            listTeamTableView.Reload(true, true);
        }
    }
}
