/*
 * Builds the map-spots scene for one area. CustomInit resolves the area id stored under "MapSpots"
 * in the shared scene data, loads that area's background and cloud layer, and rebuilds zone
 * objects for the zones the user has reached, reusing pooled objects. It also shows one-time
 * alerts driven by scene-data keys and flags, fills the area list used by the chapter popup, and
 * sets the map title. SceneInit lifts and hides the zones so that ShowAnimation can slide them
 * down and fade them in one after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static _Datatable;
/// <summary>
/// Scene MapSpot Logic
/// </summary>
public class MapSpotsLogic : LSSceneLogic
{
	/// <summary>
	/// 배경 이미지
	/// </summary>
	[SerializeField]
	private UIImageView BackgroundImageView; 

	/// <summary>
	/// 맵 이미지
	/// </summary>
	[SerializeField]
	private UIImageView MapImage;

    /// <summary>
    /// 맵 이미지 위 타이틀 라벨
    /// </summary>
    [SerializeField]
    private UILabel MapTitleLabel;

	/// <summary>
	/// 챕터 팝업을 제어하는 로직
	/// </summary>
	[SerializeField]
	private MapSpotsChapterLogic chapterLogic;

	/// <summary>
	/// 맵
	/// </summary>
	[SerializeField]
	private GameObject CloudMapImage;

    /// <summary>
    /// 버프(different -> synchronize)
    /// </summary>
    [SerializeField]
	private PeriodItemTitleState periodItemTitleState;

    /// <summary>
    /// 존 오브젝트 프리팹
    /// </summary>
    [SerializeField]
    private GameObject MapSpotsZoneObjectPrefab;

	/// <summary>
	/// 맵 스팟 지역에 따라 다른 패널로 표시하는 지역 지도 MapSpotsZoneObject
	/// </summary>
	private List<GameObject> _zoneObjectList = new List<GameObject>();
    /// <summary>
    /// Zone objects taken out of _zoneObjectList wait here, inactive, until makeDataList reuses
    /// them; 5 is only the starting capacity.
    /// </summary>
    private List<GameObject> _zoneObjectPool = new List<GameObject>(5);

    /// <summary>
    /// Ids of opened areas up to the current spot's area; passed by ref to the chapter popup.
    /// </summary>
    private List<int> _titleList = new List<int>();

    [SerializeField]
    MapSpotsExploringState mapSpotsExploreState;
    // Use this for initialization
    protected override void SceneInit()
    {
        base.SceneInit();

        Mate.Inst.mateslice.ShowMateSlice();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
		// CustomInit has to build the zones before they are raised by 100 and made transparent;
		// ShowAnimation then moves each one back down by 100.
		CustomInit();
        foreach (GameObject obj in _zoneObjectList)
        {
            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y + 100f, obj.transform.localPosition.z);
            obj.GetComponent<UIView>().alpha = 0f;
        }
    }

    protected override void ShowAnimation(Action endOfShowAnimation, Action endedShowAnimationEvent)
    {
        periodItemTitleState.thisView.ChangeAlphaAnimation(1f, 1f, UIView.AnimationCurveOption.Linear);
        // Each zone starts after a delay of 0.3 × i / Count seconds, so with 3 zones the delays
        // are 0, 0.1 and 0.2 and the last one always starts before 0.3.
        for (int i = 0; i < _zoneObjectList.Count; ++i)
        {
            GameObject zoneObj = _zoneObjectList[i];
            zoneObj.GetComponent<UIView>().PerformEvent(()=> {
                zoneObj.GetComponent<UIView>().ChangePositionAnimation(0.5f, zoneObj.transform.localPosition.x, zoneObj.transform.localPosition.y - 100f, UIView.AnimationCurveOption.EaseOut);
                zoneObj.GetComponent<UIView>().ChangeAlphaAnimation(0.5f, 1f, UIView.AnimationCurveOption.EaseOut);
            }, 30.000002f / _zoneObjectList.Count / 100f * i);
        }
        // Called right away, without waiting for the staggered zone animations.
        endOfShowAnimation();
    }

    protected override void HideAnimationBeforeLoadNewScene(System.Action endOfHideAnimation)
    {
		Mate.Inst.mateslice.HideMateSlice();
		base.HideAnimationBeforeLoadNewScene(endOfHideAnimation);
    }

    protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
    {
        base.HideAnimationAfterLodeNewScene(() =>
        {
            endOfHideAnimation();
        });
        // The top and bottom bars are hidden only when the next scene is StoryPlayer.
        if(SceneManager.Inst.nextSceneName == "StoryPlayer")
        {
            TopBar.Inst.HideAnimation(false, 0.3f);
            BottomBar.Inst.HideAnimation(false, 0.3f);
        }
    }

    /// <summary>
    /// 스팟 탐색 완료 다시 탐색 가능하게 함.
    /// </summary>
    private void CompleteExplore()
    {
		// Sets the flag that MapSpotsExploringState checks before it finishes an exploration.
		LSUIHandler.Inst.availableExploreFinish = true;
    }

    public void CustomInit()
	{
        // Removing "ListSpots" lets the buttons of MapSpotsExploringState respond again.
        LSUIHandler.Inst.dicSceneData.Remove("ListSpots");
        // MapSpotSetting must run first, because it guarantees the "MapSpots" key that
        // makeDataList and the title code read by direct index.
        MapSpotSetting();
		makeDataList();
		
		//탐색 중 및 탐색 완료시에 알광이 출력
		if(LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpotsToServants"))
		{
			// The start alert appears only when the spot stored under "ListSpotsToServants" is the
			// one now being explored.
			if(LSHandler.Inst.user.idExploreSpot == LSUIHandler.Inst.dicSceneData["ListSpotsToServants"])
			{
  		     	// Shown only when UI text key 703 exists; otherwise the key is kept and the alert
  		     	// is checked again on the next CustomInit.
  		     	if(Datatable.Inst.dtUIText.ContainsKey(703))
				{
					SSAlertView.ShowConfirmAlertView(UIText.MAPSPOTS_EXPLORE_START, (UIAlertView alertview) => {
						// Finishing is blocked until the mate closes through either callback, both
						// of which call CompleteExplore.
						LSUIHandler.Inst.availableExploreFinish = false;
						// 알광이 나오는 애로 수정
						Mate.Inst.LoadMate(MateBase.MateType.CheckExploreOrWebtoon, 0, ()=> {
							CompleteExplore();
						    }, ()=> {
						    CompleteExplore();
							} );
					});
					// Removing the key keeps the alert from repeating on later refreshes.
					LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
				}
			}
		}

        // 해금된 마지막 스팟까지 클리어할 경우 해당 챕터 달성 팝업 출력
        if (LSUIHandler.Inst.needClearAllSpotPopup && Datatable.Inst.dtUIText.ContainsKey(720))
        {
            // The flag is cleared so this popup appears once; the stored spot key is removed as
            // well.
            SSAlertView.ShowConfirmAlertView(UIText.MAPSPOTS_ALL_CLEAR);
            LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
            LSUIHandler.Inst.needClearAllSpotPopup = false;
        }

        _titleList.Clear();

        // Collects every opened area whose id does not exceed the area of the current spot's zone;
        // if the current spot is missing from the spot table, the list stays empty.
        foreach (_Datatable.Area area in Datatable.Inst.dtArea.Values)
        {
            if (Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idSpot) && area.OpenService() > 0 && Datatable.Inst.dtZone[Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID].AreaID >= area.ID)
            {
                _titleList.Add(area.ID);
            }
        }
        // The title changes only when the shown area is in that list and exists in the area table.
        if (_titleList.Contains((int)LSUIHandler.Inst.dicSceneData["MapSpots"]) && Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
        {
            MapTitleLabel.text = (Datatable.Inst.dtArea[(int)LSUIHandler.Inst.dicSceneData["MapSpots"]].Name);
        }
        // This is Unity's object truth test, so the bars and the explore sub-tutorial start only
        // while a TutorialManager instance is alive.
        if (TutorialManager.Inst)
        {
            TopBar.Inst.ShowAnimation();
            BottomBar.Inst.ShowAnimation();
		    TutorialManager.Inst.CheckAndStartSubTutorial(TutorialManager.Sub_Type.Explore);
        }
        periodItemTitleState.SetEffect(ItemEffect.SessonBossEmergencyUp);

        // GameCenter Update.
        try
        {
            // A failing platform achievement call only logs a warning, so screen setup still
            // completes.
            STUserPlatformService.UnlockingExploreAchievement();
        }
        catch
        {
            Debug.LogWarning("game Center Err");
        }
    }

    private void MapSpotSetting()
    {
        // id값 가져와서 세팅하는 곳(id 값 넘겨받지 않으면)
        if (!LSUIHandler.Inst.dicSceneData.ContainsKey("MapSpots"))
        {
            // Without a stored area, the highest opened area id not beyond the explore spot's area
            // is chosen, falling back to the current spot's area: with areas 1 to 3 opened and the
            // spot in area 2, maxId is 2.
            int maxId = 0;
			if(Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idExploreSpot))
			{
                foreach (_Datatable.Area area in Datatable.Inst.dtArea.Values)
                {
                    if (Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idExploreSpot)&&area.OpenService() > 0 && Datatable.Inst.dtZone[Datatable.Inst.dtSpot[LSHandler.Inst.user.idExploreSpot].ZoneID].AreaID >= area.ID)
                    {
                        maxId = Mathf.Max(area.ID, maxId);
                    }
                }
            }
			else
			{
                foreach (_Datatable.Area area in Datatable.Inst.dtArea.Values)
                {
                    if (Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idSpot) && area.OpenService() > 0 && Datatable.Inst.dtZone[Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID].AreaID >= area.ID)
                    {
                        maxId = Mathf.Max(area.ID, maxId);
                    }
                }
            }
                // Stored as 0 when no area matches; the lookups below then find no area and the
                // cloud layer is switched off.
                LSUIHandler.Inst.dicSceneData.Add("MapSpots", maxId);
        }
        // AreaDataTable에서 background 이미지 가져와서 세팅
        if (Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
        {
            // The texture loads through a callback, so the background changes once loading
            // finishes.
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtArea[(int)LSUIHandler.Inst.dicSceneData["MapSpots"]].Image,
                        (Texture obj) =>
                        {
                            BackgroundImageView.image = obj;
                        });
        }
        if (Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
        {
            // The cloud layer is shown only for areas whose CloudEffect is not 0.
            CloudMapImage.SetActive(Datatable.Inst.dtArea[(int)LSUIHandler.Inst.dicSceneData["MapSpots"]].CloudEffect != 0);

        }
        else
        {
            CloudMapImage.SetActive(false);
        }
    }

    /// <summary>
    /// Make Zone Data List
    /// </summary>
    private void makeDataList()
    {
        // null 일 시 그냥 함수 종료
        if (!Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
            return;

        // 지역 이동하는 재미를 위해 스팟 달성 -> 스토리 띄우고 나서 다음 지역으로 넘어가도록?
        if (SceneManager.Inst.beforeSceneName == "StoryPlayer"&& Datatable.Inst.dtZone.ContainsKey(DatatableManager.GetZoneIDBySpot(LSHandler.Inst.user.idSpot))&&Datatable.Inst.dtZone[DatatableManager.GetZoneIDBySpot(LSHandler.Inst.user.idSpot)].AreaID == (int)LSUIHandler.Inst.dicSceneData["MapSpots"] + 1)
        {
            // Coming back from StoryPlayer with the current spot's zone in the next area moves the
            // view forward one area, for example from 2 to 3.
            LSUIHandler.Inst.dicSceneData["MapSpots"] += 1;
        }

        // Objects from the previous build go back to the pool before the zones are rebuilt.
        ClearZoneObjectList();
        // Only zones of the shown area with ids up to the current spot's zone are built: for zones
        // 4, 5 and 6 and a spot in zone 5, objects are made for 4 and 5.
        foreach (int key in Datatable.Inst.dtZone.Keys)
        {
            // Datatable.Inst.dtZone[key].AreaId == LSUIHandler.Inst.dicSceneData["MapSpots"]라는 의미,,, 이전 스팟을 바라봤을 때 또는 지역이 달라졌을 때는 널레퍼런스가 뜸,,,  걍 이전 지역 이미지만 다시 못가게 막는 방식으로 수정~
            if (Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idSpot)&&Datatable.Inst.dtZone[key].AreaID == (int)LSUIHandler.Inst.dicSceneData["MapSpots"] && key <= Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID)
            {
                // 지역  중에서 달성한 스팟의 지역 Zone인 경우의 Zone
                GameObject obj = null;
                // A pooled object is reused when one exists; otherwise a new one is made from the
                // prefab.
                obj = GetZoneObjectInReusedPool();
                if (obj == null)
                {
                    obj = GameObject.Instantiate(MapSpotsZoneObjectPrefab);
                }
                // Parented under the map image, so zone positions are laid out on the map.
                obj.transform.parent = MapImage.transform;
                MapSpotsZoneObject.ZoneObjectDataType data = new MapSpotsZoneObject.ZoneObjectDataType();
                data.zoneID = key;
                obj.GetComponent<MapSpotsZoneObject>().setData(data);
                _zoneObjectList.Add(obj);
            }
        }
    }

    private void TouchBackButton(UIButton button)
    {
        // Goes back one scene.
        SceneManager.Inst.BackSceneAsync(1);
    }

    
    private void ClearZoneObjectList()
    {
        // Objects are deactivated and kept in the pool, not destroyed.
        foreach (GameObject gameObject in _zoneObjectList)
        {
            gameObject.SetActive(false);
            _zoneObjectPool.Add(gameObject);
        }
        _zoneObjectList.Clear();
    }

    private GameObject GetZoneObjectInReusedPool()
    {
        if(_zoneObjectPool.Count == 0)
        {
            return null;
        }
        // Takes the first pooled object and activates it before removing it from the pool.
        GameObject gameObject = _zoneObjectPool[0];
        gameObject.SetActive(true);
        _zoneObjectPool.RemoveAt(0);
        return gameObject;
    }

    private void TouchRightButton(UIButton button)
    {
        // The popup's callback runs CustomInit, which rebuilds the screen for the area it left in
        // scene data.
        chapterLogic.ShowChapterPopUp(ref _titleList, () => {
            CustomInit();
        });
    }
}
