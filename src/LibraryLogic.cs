/*
 * Drives the library menu: sets up its views, titles the ranking button and routes each menu
 * button to a scene. CustomInit sets views 0 to 4 and adds view 5 in both branches, so only the
 * ranking button's title depends on whether a mileage schedule is current. TouchLibraryButton
 * switches on each button's marker. The Ranking entry either opens the reward scene directly or
 * first requests ranking data.
 */
using UnityEngine;

public class LibraryLogic : LSSceneLogic
{
    [SerializeField]
    private UIButton rankingButton;

    [SerializeField]
    private UIViewContainer viewContainer;

    /// <summary>
    /// Members must keep this order, because each button's marker is compared with their ordinal
    /// values 0 to 5.
    /// </summary>
    private enum MenuButton
    {
        Album,
        CollectMission,
        Story,
        SubStory,
        Election,
        Ranking
    }

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
    }

    private void CustomInit()
    {
        viewContainer.SetViews(0, 1, 2, 3, 4);

        if (LSHandler.Inst.GetCurrentMileageSchedule() != null)
        {
            viewContainer.AddViews(5);
            // With an active schedule, the schedule's name is formatted into the MILEAGE_TITLE
            // text.
            string title = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MILEAGE_TITLE, LSHandler.Inst.GetCurrentMileageSchedule().sName);
            rankingButton.SetTitle(UIControl.UIControlState.Normal, title);
        }
        else
        {
            viewContainer.AddViews(5);
            rankingButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.MILEAGE_MYLASTRANKING));
        }
    }

    private void LoadMileageDataAndLoadRankingScene()
    {
        // The callback hides the loading view first; a null result loads Ranking, and any other
        // result is cast to string and shown as an alert.
        LSHandler.Inst.doMileageRank(-1, 9,
            delegate (object doMileageRankResult)
            {
                SceneManager.Inst.HideLoadingView();
                if (null == doMileageRankResult)
                {
                    SceneManager.Inst.LoadSceneAsync("Ranking");
                }
                else
                {
                    string contents;
                    // The two known result codes map to UI texts, and the empty-my-rank text is
                    // filled with the user's name; any other string is shown unchanged.
                    if (((string)doMileageRankResult) == "MILEAGE_RANK_EMPTY")
                    {
                        contents = DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_RANK);
                    }
                    else if (((string)doMileageRankResult) == "MILEAGE_EMPTY")
                    {
                        contents = string.Format(DatatableManager.GetUIText(UIText.RANKING_ALERT_EMPTY_MYRANK), LSHandler.Inst.user.sName);
                    }
                    else
                    {
                        contents = (string)doMileageRankResult;
                    }

                    SSAlertView.ShowConfirmAlertView(contents);
                }
            });
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync();
    }

    private void TouchLibraryButton(UIButton button)
    {
        switch (button.marker)
        {
            case (int)MenuButton.Album:
                SceneManager.Inst.LoadSceneAsync("Album");
                break;

            case (int)MenuButton.CollectMission:
                SceneManager.Inst.LoadSceneAsync("CollectMission");
                break;

            case (int)MenuButton.Story:
                SceneManager.Inst.LoadSceneAsync("StoryList");
                break;

            case (int)MenuButton.SubStory:
                SceneManager.Inst.LoadSceneAsync("SubStoryList");
                break;

            case (int)MenuButton.Election:
                SceneManager.Inst.LoadSceneAsync("Election");
                break;

            // With a current schedule the reward scene opens at once; otherwise ranking data is
            // fetched before any scene change.
            case (int)MenuButton.Ranking:
                if (LSHandler.Inst.GetCurrentMileageSchedule() != null)
                {
                    SceneManager.Inst.LoadSceneAsync("MileageReward");
                }
                else
                {
                    LoadMileageDataAndLoadRankingScene();
                }
                break;
        }
    }
}
