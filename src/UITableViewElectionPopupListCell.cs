/*
 * Fills one election candidate row in a popup list, either without ranking (SetData) or with a
 * rank star and vote total (SetDataIncludeRank). The election type and popup stage decide whether
 * the servant and first reward are shown or hidden behind a placeholder name, thumbnail 0 and
 * question marks. Both setters rebuild rewardList from the candidate's two victory rewards,
 * whatever is displayed. The reward list button then opens itemPopupView with that list, unless
 * the stored popup type and election type form one of three blocked pairs. Reward entries are
 * built by MakeRewardData, which maps a reward type string to the value layout
 * LSHandler.MakeReward expects.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITableViewElectionPopupListCell : UITableViewCell
{
    [SerializeField]
    private ServantThumbnail servantThumbnail;
    [SerializeField]
    private UIImageLabel rankImageLabel;
    [SerializeField]
    private UIImageView rankStarImageView;
    [SerializeField]
    private UIImageView servantQuestionMark;
    [SerializeField]
    private UIImageView itemQuestionMark;
    [SerializeField]
    private RewardThumbnail rewardThumbnail;
    [SerializeField]
    private UILabel servantNameLabel;
    [SerializeField]
    private UILabel electionVoteCount;
    [SerializeField]
    private UIButton rewardListButton;
    [SerializeField]
    private UILabel voteTitle;

    // Prefab
    [HideInInspector]
    public ItemPopupView itemPopupView;

    // field
    private HomeElectionPopup.ElectionData _electionData;
    private List<LSHandler.Reward> rewardList = new List<LSHandler.Reward>();

    /// <summary>
    /// Suffixed with the candidate index, so index 2 loads the image "votestar2".
    /// </summary>
    private const string voteImageName = "votestar";

    private HomeElectionPopup.ElectionType _electionType;
    private HomeElectionPopup.PopUpType _popupType;

    /// <summary>
    /// Fills a row without ranking, using the election type and popup stage saved from this call.
    /// </summary>
    public void SetData(HomeElectionPopup.ElectionData electionStructData, int candidatateIndex, HomeElectionPopup.ElectionType electionType,HomeElectionPopup.PopUpType popupType)
    {
        _electionData = electionStructData;

        SetPublicData(candidatateIndex);

        // Display ranks start at 1, so candidate index 0 shows "1".
        rankImageLabel.text = (candidatateIndex + 1).ToString();
        rankStarImageView.gameObject.SetActive(false);



        _electionType = electionType;
        _popupType = popupType;

        servantNameLabel.text = DatatableManager.GetServant(_electionData.servantId).Name;

        // A Classic row reveals the first victory reward. A Default row passes an empty type, so
        // MakeRewardData falls to its default case, and a question mark covers the item.
        if (_electionType == HomeElectionPopup.ElectionType.Classic)
        {
            servantThumbnail.setOnlyServantData(_electionData.servantId);
            LSHandler.Reward reward = MakeRewardData(string.Empty
                      , _electionData.electionCandidateData.VictoryRwd_0_Type
                      , new[] {
					_electionData.electionCandidateData.VictoryRwd_0_Value,
					_electionData.electionCandidateData.VictoryRwd_0_Qt.ToString()
				});
            rewardThumbnail.SetData(reward);
            itemQuestionMark.gameObject.SetActive(false);
        }
        else if (_electionType == HomeElectionPopup.ElectionType.Default)
        {
            servantThumbnail.setOnlyServantData(_electionData.servantId);
            LSHandler.Reward reward = MakeRewardData(string.Empty, string.Empty, string.Empty, string.Empty);
            rewardThumbnail.SetData(reward);
            itemQuestionMark.gameObject.SetActive(true);
        }

        // reward list 버튼
        rewardListButton.marker = candidatateIndex;

        // Vote count and its title are hidden in this mode.
        electionVoteCount.gameObject.SetActive(false);
        voteTitle.gameObject.SetActive(false);

        // The list is cleared before each fill, so a reused cell does not keep rewards from its
        // previous candidate.
        rewardList.Clear();

        LSHandler.Reward empty_reward = MakeRewardData(string.Empty
          , electionStructData.electionCandidateData.VictoryRwd_0_Type
          , new[] {
					electionStructData.electionCandidateData.VictoryRwd_0_Value,
					electionStructData.electionCandidateData.VictoryRwd_0_Qt.ToString()
				});

        // Both victory rewards are added in order 0 then 1, whether or not the row itself shows
        // reward 0.
        rewardList.Add(empty_reward);

        empty_reward = MakeRewardData(string.Empty
          , electionStructData.electionCandidateData.VictoryRwd_1_Type
          , new[] {
					electionStructData.electionCandidateData.VictoryRwd_1_Value,
					electionStructData.electionCandidateData.VictoryRwd_1_Qt.ToString()
				});

        rewardList.Add(empty_reward);


    }


    /// <summary>
    /// Classic rows always hide the candidate. Default rows hide only in the Middle stage and
    /// otherwise show the servant and reward 0. rankDataList must hold an entry at
    /// candidatateIndex, which is read at the end for the vote total.
    /// </summary>
    public void SetDataIncludeRank(HomeElectionPopup.ElectionData electionStructData, int candidatateIndex, List<CandidateData> rankDataList, HomeElectionPopup.ElectionType electionType, HomeElectionPopup.PopUpType popupType)
    {
        _electionData = electionStructData;
        rankStarImageView.gameObject.SetActive(true);
        _electionType = electionType;
        _popupType = popupType;

        rankStarImageView.SetTk2dImage(voteImageName + candidatateIndex);

        if (_electionType == HomeElectionPopup.ElectionType.Classic)
        {
            // HideCandidate from the current election row is used as a format string, with the
            // 1-based index filled in, so index 0 gives its "1" form.
            servantNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtElection[GameSetting.Inst.Election].HideCandidate, (candidatateIndex + 1).ToString());
            servantThumbnail.setOnlyServantData(0);

            LSHandler.Reward reward = MakeRewardData(string.Empty, string.Empty, string.Empty, string.Empty);
            rewardThumbnail.SetData(reward);
            itemQuestionMark.gameObject.SetActive(true);
            servantQuestionMark.gameObject.SetActive(true);

        }
        else if (_electionType == HomeElectionPopup.ElectionType.Default)
        {
            if (_popupType == HomeElectionPopup.PopUpType.Middle)
            {
                servantNameLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(Datatable.Inst.dtElection[GameSetting.Inst.Election].HideCandidate, (candidatateIndex + 1).ToString());
                servantThumbnail.setOnlyServantData(0);
                servantQuestionMark.gameObject.SetActive(true);
            }
            else
            {
                servantNameLabel.text = DatatableManager.GetServant(_electionData.servantId).Name;
                servantThumbnail.setOnlyServantData(_electionData.servantId);
                servantQuestionMark.gameObject.SetActive(false);
            }

            LSHandler.Reward reward = MakeRewardData(string.Empty
                , _electionData.electionCandidateData.VictoryRwd_0_Type
                , new[] {
					_electionData.electionCandidateData.VictoryRwd_0_Value,
					_electionData.electionCandidateData.VictoryRwd_0_Qt.ToString()
				});
            rewardThumbnail.SetData(reward);
            itemQuestionMark.gameObject.SetActive(false);

        }

        // Assigns the same value that was stored at the start of this method.
        _electionData = electionStructData;

        // reward list 버튼
        rewardListButton.marker = candidatateIndex;

        rankImageLabel.text = (candidatateIndex + 1).ToString();

        rewardList.Clear();

        LSHandler.Reward empty_reward = MakeRewardData(string.Empty
          , electionStructData.electionCandidateData.VictoryRwd_0_Type
          , new[] {
					electionStructData.electionCandidateData.VictoryRwd_0_Value,
					electionStructData.electionCandidateData.VictoryRwd_0_Qt.ToString()
				});

        rewardList.Add(empty_reward);

        empty_reward = MakeRewardData(string.Empty
          , electionStructData.electionCandidateData.VictoryRwd_1_Type
          , new[] {
					electionStructData.electionCandidateData.VictoryRwd_1_Value,
					electionStructData.electionCandidateData.VictoryRwd_1_Qt.ToString()
				});

        rewardList.Add(empty_reward);

        // The "#,##0" format groups thousands, so a total of 12345 shows as "12,345" under an
        // invariant culture.
        electionVoteCount.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", rankDataList[candidatateIndex].iTotalVote.ToString("#,##0"));
    }

    public void SetPrivateVoteData()
    {
    }

    public void SetPublicData(int candidatateIndex)
    {
    }

    /// <summary>
    /// Item rewards pass both values, id and quantity. Ticket, Gold, Crystal and Servant pass only
    /// values[1], the quantity. For example, ("", "Gold", {"x", "500"}) yields a Gold reward with
    /// "500".
    /// </summary>
    private LSHandler.Reward MakeRewardData(string category = null, string type = null, params string[] values)
    {
        switch (type)
        {
            case "Item":
                return LSHandler.MakeReward(null, "Item", new[] { values[0], values[1] });
                case "Ticket": return LSHandler.MakeReward(null, "Ticket", new[] { values[1] });
                case "Gold": return LSHandler.MakeReward(null, "Gold", new[] { values[1] });
                case "Crystal": return LSHandler.MakeReward(null, "Crystal", new[] { values[1] });
                case "Servant": return LSHandler.MakeReward(null, "Servant", new[] { values[1] });
                // An empty, null or unknown type gives a reward with a null type and one empty
                // value, which is what the hidden-reward rows display.
                default: return LSHandler.MakeReward(null, null, new[] { string.Empty });
            }
        }

    //이벤트 핸들러 함수 목록
    private void TouchRewardListButton(UIButton btn)
    {

        // The list stays closed for Default at Start and for Classic at Middle or
        // ImminentDeadline. Every other pair opens the two-reward list.
        if(_popupType == HomeElectionPopup.PopUpType.Start && _electionType == HomeElectionPopup.ElectionType.Default)
        {
            return;
        }

        if (_popupType == HomeElectionPopup.PopUpType.Middle && _electionType == HomeElectionPopup.ElectionType.Classic)
        {
            return;
        }

        if (_popupType == HomeElectionPopup.PopUpType.ImminentDeadline && _electionType == HomeElectionPopup.ElectionType.Classic)
        {
            return;
        }

        itemPopupView.Show(rewardList, DatatableManager.GetUIText(UIText.ELECTION_REWARD_POPUP_REWARD_LIST), false, true);
    }
}
