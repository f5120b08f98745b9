/*
 * Sets up and handles the buttons of a home-screen election popup. SetButton runs first: it stores
 * the popup and candidate ids and, for a Meet popup, works out whether the player has already
 * voted. It then shows either the vote/go-vote and close pair or a lone confirm button, writing a
 * ButtonType into each button's marker. TouchElectionPopupButton reads that marker back and, using
 * the stored vote state, may request the election reward. It then records the popup id under the
 * current server day, saves client data, hides the popup and may load the Election scene.
 */
using UnityEngine;


public class ElectionPopupButtonController : MonoBehaviour
{
    /// <summary>
    /// These values are stored as ints in UIButton.marker and cast back in
    /// TouchElectionPopupButton, so the numbers must stay stable between the two.
    /// </summary>
    public enum ButtonType
    {
        GoVote  = 0,
        Vote    = 1,
        Close   = 2,
        Confirm = 3,
    };

    [SerializeField]
    UIButton voteAndGoVoteButton;
    [SerializeField]
    UIButton closeButton;
    [SerializeField]
    UIButton confirmButton;
    [SerializeField]
    HomeElectionPopup homeElectionPopup;
    [SerializeField]
    ItemPopupView itemPopupView;

    /// <summary>
    /// Only the Meet branch of SetButton changes this; other popup types keep the last value, which
    /// starts as Yet.
    /// </summary>
    HomeElectionPopup.VoteState _voteState = HomeElectionPopup.VoteState.Yet;
    /// <summary>
    /// The ids saved here feed the reward request and the client data write made when a button is
    /// touched.
    /// </summary>
    int _popupId;
    int _candidateId;

    /// <summary>
    /// This must run before any touch, since the ids and markers come from here; an unlisted popup
    /// type leaves visibility and markers as they were.
    /// </summary>
    public void SetButton(HomeElectionPopup.PopUpType popupType, int popupId, int candidateId)
    {
        _popupId    = popupId;
        _candidateId = candidateId;

        switch (popupType)
        {
            case HomeElectionPopup.PopUpType.Start:
            case HomeElectionPopup.PopUpType.Middle:
            case HomeElectionPopup.PopUpType.ImminentDeadline:
            {

                SetTwoButton();

                voteAndGoVoteButton.label.text  = DatatableManager.GetUIText(UIText.ELECTION_POPUP_BUTTON_GO_VOTE);
                voteAndGoVoteButton.marker      = (int)ButtonType.GoVote;
            }
            break;
            case HomeElectionPopup.PopUpType.Meet:
            {
                bool bTryVote           = false;

                // The player counts as voted when an election popup row of this type for the
                // current election has its key in client election data, and some current-election
                // reward has iReward equal to that row's CandidateID. Example: row 5 with
                // CandidateID 3, electionData holding 5 and a reward with iReward 3 sets bTryVote.
                foreach (int key in Datatable.Inst.dtElectionPopup.Keys)
                {
                    if (Datatable.Inst.dtElectionPopup[key].PopupType == (int)popupType &&
                        Datatable.Inst.dtElectionPopup[key].ElectionID == GameSetting.Inst.Election)
                    {
                        if (LSHandler.Inst.clientData.electionData.ContainsValue(key))
                        {
                            foreach (var value in LSHandler.Inst.electionRewards)
                            {
                                if (value.Value.idElection == GameSetting.Inst.Election &&
                                    value.Value.iReward == Datatable.Inst.dtElectionPopup[key].CandidateID)
                                {
                                    bTryVote = true;
                                }
                            }
                        }
                    }
                }

                if (bTryVote)
                {
                    _voteState = HomeElectionPopup.VoteState.Already;
                }
                else
                {
                    _voteState = HomeElectionPopup.VoteState.Yet;
                }

                SetTwoButton();

                // Yet shows Vote; Already shows GoVote, which skips the reward request and only
                // saves and opens the Election scene.
                if (_voteState == HomeElectionPopup.VoteState.Yet)
                {
                    voteAndGoVoteButton.label.text  = DatatableManager.GetUIText(UIText.ELECTION_POPUP_BUTTON_VOTE);
                    voteAndGoVoteButton.marker      = (int)ButtonType.Vote;
                }
                else if(_voteState == HomeElectionPopup.VoteState.Already)
                {
                    voteAndGoVoteButton.label.text  = DatatableManager.GetUIText(UIText.ELECTION_POPUP_BUTTON_GO_VOTE);
                    voteAndGoVoteButton.marker      = (int)ButtonType.GoVote;
                }
            }
            break;
            case HomeElectionPopup.PopUpType.Result:
            {
                // Result hides both pair buttons and shows confirm alone, without going through
                // SetTwoButton.
                voteAndGoVoteButton.gameObject.SetActive(false);
                closeButton.gameObject.SetActive(false);
                confirmButton.gameObject.SetActive(true);

                confirmButton.marker            = (int)ButtonType.Confirm;
            }
            break;
            default:
            break;
        }
    }

    /// <summary>
    /// Shows vote and close and hides confirm; the caller sets the vote button's label and marker
    /// afterwards.
    /// </summary>
    void SetTwoButton()
    {
        confirmButton.gameObject.SetActive(false);

        voteAndGoVoteButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        closeButton.marker              = (int)ButtonType.Close;
    }

    /// <summary>
    /// Dispatches on the marker that SetButton wrote; the vote state decides what GoVote does.
    /// </summary>
    void TouchElectionPopupButton(UIButton button)
    {
        switch ((ButtonType)button.marker)
        {
            case ButtonType.GoVote:
            {
                // Not yet voted: the reward is requested first, and the Election scene loads 0.2 s
                // after the reward popup's hide animation ends.
                if (_voteState == HomeElectionPopup.VoteState.Yet)
                {
                    SceneManager.Inst.ShowLoadingView(0.3f);

                    LSHandler.Inst.doElectionReward(_popupId, _candidateId, delegate (object obj)    {

                        SceneManager.Inst.HideLoadingView();

                        // A null result counts as success; any other result is cast to a string
                        // and used as a server error key.
                        if (obj == null)
                        {

                            itemPopupView.endOfHideItemPopupViewAnimationDelegate   = (() =>
                            {
                                Invoke("GoElection", 0.2f);
                            });

                            itemPopupView.Show(LSHandler.Inst.rewards, DatatableManager.GetUIText(UIText.ELECTION_REWARD_POPUP_REWARD), false, true);

                            homeElectionPopup.Hide();

                            // electionData is keyed by the server day of the month, so each day
                            // holds one popup id and any earlier entry for that day is
                            // overwritten.
                            LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day]  = _popupId;

                            LSHandler.Inst.doClientDataSet(delegate (object callBack)
                            {
                                if (callBack != null)
                                {
                                    SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callBack));
                                }
                            });
                        }
                        else
                        {
                            SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj));
                        }
                    });
                }
                else if (_voteState == HomeElectionPopup.VoteState.Already)
                {
                    // Already voted: no reward request is made, and the scene load waits for the
                    // save callback whatever its result.
                    LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day]  = _popupId;

                    LSHandler.Inst.doClientDataSet(delegate (object call) {
                        homeElectionPopup.Hide();
                        Invoke("GoElection", 0.2f);
                    });
                }
            }
            break;
            case ButtonType.Vote:
            {
                SceneManager.Inst.ShowLoadingView(0.3f);

                LSHandler.Inst.doElectionReward(_popupId, _candidateId, delegate (object obj) {

                    SceneManager.Inst.HideLoadingView();

                    if (obj == null)
                    {
                        // The empty delegate replaces any earlier handler, so closing the reward
                        // popup after a Vote does not load the Election scene.
                        itemPopupView.endOfHideItemPopupViewAnimationDelegate   = (() =>
                        {
                        });

                        itemPopupView.Show(LSHandler.Inst.rewards, DatatableManager.GetUIText(UIText.ELECTION_REWARD_POPUP_REWARD), false, true);

                        homeElectionPopup.Hide();

                        SSAlertView.ShowConfirmAlertView(DatatableManager.GetUIText(UIText.ELECTION_VOTE_MASSAGE));

                        LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day]  = _popupId;

                        LSHandler.Inst.doClientDataSet(delegate (object callBack)
                        {
                            if (callBack != null)
                            {
                                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)callBack));
                            }
                        });
                    }
                    else
                    {
                        SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)obj));
                    }
                });
            }
            break;
            case ButtonType.Close:
            case ButtonType.Confirm:
            {
                // Close and Confirm only record today's popup id, then hide the popup once the
                // save callback runs.
                LSHandler.Inst.clientData.electionData[LSHandler.Inst.GetServerDateTime().Day]  = _popupId; 

                LSHandler.Inst.doClientDataSet(delegate (object call) {
                    homeElectionPopup.Hide();
                });
            }
            break;
        }
    }

    void GoElection()
    {
        // Invoke calls this by its name as a string, so renaming the method means updating those
        // Invoke arguments.
        SceneManager.Inst.LoadSceneAsync("Election");
    }
}
