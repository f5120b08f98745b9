/*
 * Runs the story playback scene. On init it reads the chosen story text ID from the shared UI
 * handler, wires the back button, stops background music and starts the scenario manager on that
 * ID. After playback starts, it may fetch voice files, passes the story's row to client data, and
 * can flag a clear-all-spots popup when the story sits at the end of the in-service map. Hiding
 * fades the main view and switches off particle systems, and destroying the scene restarts the
 * main music.
 */
using UnityEngine;
using System;

public class StoryPlayerLogic : LSSceneLogic
{
    [SerializeField]
    private UIView mainView;

    [SerializeField]
    private ScenarioManager _scenarioManager;

    /// <summary>
    /// Read once in SceneInit; every later check and the back button closure use this copy rather
    /// than reading the handler again.
    /// </summary>
    int _storyTextID;

    protected override void SceneInit()
    {
        base.SceneInit();

        _storyTextID = LSUIHandler.Inst.storyTextID;

        // While the tutorial story plays, the back button does nothing. Any other story leaves
        // through the scenario manager's BackScene.
        SceneManager.Inst.SetBackButtonDelegate(delegate()
        {
            if (_storyTextID != ConstValue.TutorialStoryID)
            {
                _scenarioManager.BackScene();
            }
        });

        // Music is stopped here and restarted only in DestroyScene, so it stays off for the whole
        // story.
        SoundManager.Inst.StopBGM();

        _scenarioManager.Play(_storyTextID);

        // Play runs first so that RefreshVoiceState in CompletVoiceDown acts on a scenario that
        // has already started. CheckLastStory runs after SetStoryData has been given this story's
        // row, and it reads client data that this call may have changed.
        CheckVoiceDownload();
        CheckAndUpdateStoryChapter();
        CheckLastStory();
    }

    /// <summary>
    /// The top and bottom bars and mainView fade together over 0.3s and 0.5s. The caller's callback
    /// runs only when the mainView fade ends, while particle systems are switched off at once.
    /// </summary>
    protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
    {
        TopBar.Inst.ShowAnimation(false, 0.3f);
        BottomBar.Inst.ShowAnimation(false, 0.3f);

        mainView.ChangeAlphaAnimation(0.5f, 0f, UIView.AnimationCurveOption.EaseOut, delegate () {
            endOfHideAnimation();
        });

        ParticleSystem[] particleSystems = mainView.transform.GetComponentsInChildren<ParticleSystem>();
        if (particleSystems == null)
            return;

        // An empty array simply skips the loop.
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            particleSystems[i].gameObject.SetActive(false);
        }
    }

    public override void DestroyScene()
    {
        base.DestroyScene();

        SoundManager.Inst.PlayBGM(SoundBGM.MAIN, true);
    }

    private void CheckAndUpdateStoryChapter()
    {
        // IDs missing from the story table leave client data unchanged.
        if (!Datatable.Inst.dtStoryText.ContainsKey(_storyTextID))
        {
            return;
        }

        // 가장 늦은 스토리 업데이트
        LSHandler.Inst.clientData.SetStoryData(Datatable.Inst.dtStoryText[_storyTextID]);
    }

    private void CheckLastStory()
    {
        if (!Datatable.Inst.dtStoryText.ContainsKey(_storyTextID))
        {
            return;
        }

        // Continues only when this row's ID equals the client data's storyID and the previous
        // scene was Battle or MapSpots.
        int currentStoryTextID = Datatable.Inst.dtStoryText[_storyTextID].ID;
        if (currentStoryTextID != LSHandler.Inst.clientData.storyID)
        {
            return;
        }

        if (SceneManager.Inst.beforeSceneName != "Battle" && SceneManager.Inst.beforeSceneName != "MapSpots")
        {
            return;
        }

        // 현재 운영중인 마지막 스팟
        _Datatable.Spot onServiceLastSpot = GetOnServiceLastSpot();
        LSHandler.User user = LSHandler.Inst.user;
        // If the last spot has no successor (NextID 0), the user must stand on it with at least
        // one repeat. Otherwise the user must already stand on its successor. Example: last spot
        // 305 with NextID 0, idSpot 305 and iSpotRepeat 1 sets the flag, but iSpotRepeat 0 does
        // not. A null spot never sets it.
        if ((onServiceLastSpot != null && onServiceLastSpot.NextID == 0 && user.idSpot == onServiceLastSpot.ID && user.iSpotRepeat >= 1)
            || (onServiceLastSpot != null && onServiceLastSpot.NextID != 0 && user.idSpot == onServiceLastSpot.NextID))
        {
            LSUIHandler.Inst.needClearAllSpotPopup = true;
        }
    }

    /// <summary>
    /// Finds the end of the playable map in three passes: the highest area ID with OpenService()
    /// above 0, then the highest zone ID in that area with its start spot, then a walk along NextID
    /// links inside that zone.
    /// </summary>
    private _Datatable.Spot GetOnServiceLastSpot()
    {
        // 제일 큰 area를 찾는다.
        int onServiceAreaIndex = 0;
        foreach (_Datatable.Area area in Datatable.Inst.dtArea.Values)
        {
            if (area.OpenService() > 0 && onServiceAreaIndex < area.ID)
            {
                onServiceAreaIndex = area.ID;
            }
        }

        // 제일 큰 Zone을 찾는다.
        int onServiceZoneIndex = 0;
        // Updated together with onServiceZoneIndex, so it always holds the start spot of the
        // highest zone seen so far.
        int lastSpotId = 0;
        foreach (_Datatable.Zone oneZone in Datatable.Inst.dtZone.Values)
        {
            if (oneZone.AreaID != onServiceAreaIndex)
            {
                continue;
            }

            if (onServiceZoneIndex < oneZone.ID)
            {
                onServiceZoneIndex = oneZone.ID;
                lastSpotId = oneZone.StartSpotID;
            }
        }

        // 마지막 스팟을 찾는다
        int lastID = 0;
        int dolID = lastSpotId;
        // The walk ends on a missing ID, on a zone change or at NextID 0. Example: start 10 leads
        // to 11, then 12 with NextID 0, and lastID ends as 12. If spot 11 were in another zone,
        // lastID would stay 10.
        for (; ; )
        {
            if (!Datatable.Inst.dtSpot.ContainsKey(dolID))
            {
                break;
            }

            // Zone이 바뀌면 break
            _Datatable.Spot oneSpot = Datatable.Inst.dtSpot[dolID];
            if (onServiceZoneIndex != oneSpot.ZoneID)
            {
                break;
            }

            // 마지막이면 break
            if (oneSpot.NextID == 0)
            {
                lastID = dolID;
                break;
            }

            lastID = dolID;
            dolID = oneSpot.NextID;
        }

        if (Datatable.Inst.dtSpot.ContainsKey(lastID))
        {
            return Datatable.Inst.dtSpot[lastID];
        }

        return null;
    }

    private void CheckVoiceDownload()
    {
        // Voices are checked only when arriving from Battle.
        if (SceneManager.Inst.beforeSceneName != "Battle")
        {
            return;
        }

        DownloadManager.Inst.CheckStoryVoiceResourceAndDownload(_storyTextID, CompletVoiceDown);
    }

    public void CompletVoiceDown(string path)
    {
        // A null or empty path leaves the scenario's voice state as it is.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        _scenarioManager.RefreshVoiceState();
    }
}
