/*
 * Drives the exploring panel of the map-spots screen. It derives a wait, exploring or explored
 * state from the user's explore spot and end time, and runs a once-a-second countdown that also
 * prices instant completion in crystals. It finishes or cancels the exploration through LSHandler
 * requests, then plays an effect, opens the reward popup and rebuilds this panel and MapSpotsLogic
 * through CustomInit. Two stacked servant thumbnails cross-fade through the sorted explore uids
 * every two seconds or on tap. Button taps are ignored while scene data holds "ListSpots", which
 * MapSpotsLogic.CustomInit removes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 맵스팟 탐색중 화면 로직
/// </summary>
public class MapSpotsExploringState : MonoBehaviour
{

	/// <summary>
	/// 탐색 상태를 나타내는 enum값
	/// </summary>
	public enum ExploreState
	{
		WAIT,
		EXPLORING,
		EXPLORED
	}

	/// <summary>
	/// 맵스팟 상태 부모 MapSpotsLogic
	/// </summary>
	[SerializeField]
	private MapSpotsLogic mapSpotsLogic;

	/// <summary>
	/// 탐색 시신 썸네일(뒤)
	/// </summary>
	[SerializeField]
	private ServantThumbnail backgroundServantThumbnail;

	/// <summary>
	/// 탐색 시신 썸네일(앞)
	/// </summary>
	[SerializeField]
	private ServantThumbnail foregroundServantThumbnail;

	/// <summary>
	/// Delay in seconds between thumbnail cross-fades, used by every Invoke of
	/// ChangeServantThumbnail.
	/// </summary>
	private float servantThumbnailRepeatTime = 2f;
	/// <summary>
	/// Set while a cross-fade runs so that a tap or a pending Invoke cannot start a second one on
	/// top of it.
	/// </summary>
	private bool isServantThumbnailAnimation;
	/// <summary>
	/// Index into uidExplores of the servant currently shown on the background thumbnail.
	/// </summary>
	private int servantThumbnailIndex;
	/// <summary>
	/// Keys of LSHandler.Inst.explores sorted ascending; the thumbnail rotation walks this list in
	/// order.
	/// </summary>
	private List<long> uidExplores = new List<long>();

	/// <summary>
	/// Index after servantThumbnailIndex, wrapping to 0: with 3 uids, index 2 gives 0, and with a
	/// single uid the result is always 0.
	/// </summary>
	private int nextServantThumbnailIndex
	{
		get =>
			uidExplores.Count > (servantThumbnailIndex + 1) ? servantThumbnailIndex + 1 : 0;
	}

	/// <summary>
	/// 스팟 정보
	/// </summary>
	[SerializeField]
	private MapSpotsSpotThumbnail spotThumbnail;

	/// <summary>
	/// 탐색 종료 시간 라벨
	/// </summary>
	[SerializeField]
	private UIImageLabel ExploringEndTimeLabel;

	/// <summary>
	/// 즉시 탐색 완료하기 버튼
	/// </summary>
	[SerializeField]
	private UIButton PayButton;

	/// <summary>
	/// 탐색 완료하기,취소 버튼
	/// </summary>
	[SerializeField]
	private UIButton CancelButton;

	/// <summary>
	/// 보석 개수 라벨
	/// </summary>
	[SerializeField]
	private UIImageLabel PayCountLabel;

	/// <summary>
	/// 보상 팝업
	/// </summary>
	[SerializeField]
	private UIView RewordPopUp;

	/// <summary>
	/// 탐색 오브젝트
	/// </summary>
	[SerializeField]
	private GameObject exploring;

	/// <summary>
	/// 완료시 보여지는 이펙트 오브젝트
	/// </summary>
	[SerializeField]
	private GameObject explorationCompleteEffectObject;

	/// <summary>
	/// 탐색 버프 효과
	/// </summary>
	[SerializeField]
	private UIView periodItemTitleState;

	/// <summary>
	/// 완료시 보여지는 이펙트
	/// </summary>
	private GameObject explorationCompleteEffect;

	// Use this for initialization
	void Start()
    {
        // The buff view is faded in after CustomInit has set up the panel.
        CustomInit();
		periodItemTitleState.ChangeAlphaAnimation(1f, 1f, UIView.AnimationCurveOption.Linear, null, null, 1);
	}

    /// <summary>
    /// 스팟 정보 초기화
    /// </summary>
    private void CustomInit()
	{
        // Rewards are cleared on every refresh; finishExplore fills them again from LSHandler
        // after a successful finish.
        LSUIHandler.Inst.rewards.Clear();

		// With no matching explore spot in the spot table, the panel hides itself and the
		// exploring object and forgets the thumbnail uids, so nothing below runs.
		if (!Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idExploreSpot))
		{
            //탐색스팟이 목록에 없음 -> 탐색중 오브젝트 비활성화
            gameObject.SetActive(false);
            exploring.gameObject.SetActive(false);
			uidExplores.Clear();
            return;
		}

		//탐색중,탐색대기중에 오브젝트 처리
		//탐색대기중
		exploring.SetActive(LSHandler.Inst.user.isExploringAndNotComplete);

		//스팟정보 처리
		spotThumbnail.setData(LSHandler.Inst.user.idExploreSpot);

		//시신 썸네일 처리
		if (LSHandler.Inst.explores.Count > 0)
		{
			// Tapping the background thumbnail starts a cross-fade at once instead of waiting for
			// the timer.
			backgroundServantThumbnail.SetTouchDelegate(TouchServantThumbanil);
			// Sorting the keys keeps the rotation order the same across refreshes.
			uidExplores = LSHandler.Inst.explores.Keys.ToList();
			uidExplores.Sort();
			servantThumbnailIndex = 0;
			SetServantThumbnail();
			// ChangeServantThumbnail cancels all pending calls of itself before scheduling the
			// next one, so repeated CustomInit runs do not pile up rotations.
			Invoke("ChangeServantThumbnail", servantThumbnailRepeatTime);
		}
		else
		{
			backgroundServantThumbnail.SetTouchDelegate(null);
		}

		//탐색완료하기,취소 버튼 처리
		setButton(getExploreState());
		// CustomInit runs again after cancel and finish, so stopping first keeps a second
		// repeating UpdateTime from being added to one already running.
		stopTimer();

		//튜토리얼 state가 아닐 때만 탐색 라벨 기능을 실행함
		if (TutorialManager.Inst.GetValidTutorialSubStep(TutorialManager.Sub_Type.Explore) < 0)
		{
			if (getExploreState() == ExploreState.EXPLORING)
			{
				// The countdown ticks immediately and then every second until stopTimer cancels
				// it.
				InvokeRepeating("UpdateTime", 0f, 1f);
			}
			else if (getExploreState() == ExploreState.EXPLORED)
			{
				// If the flag is already set the exploration is finished right away; otherwise it
				// finishes only when GetMateIdRandom returns 0, and that branch sets the flag
				// itself.
				if (LSUIHandler.Inst.availableExploreFinish == true)
				{
                    //set label "0"
					setExploringEndTimeLabel(0);
					finishExplore();
					SetNewUserBuff();
				}
				else if(Mate.Inst.GetMateIdRandom() == 0)
				{
					LSUIHandler.Inst.availableExploreFinish = true;

                    //set label "0"
					setExploringEndTimeLabel(0);
					finishExplore();
					SetNewUserBuff();
				}
			}
		}

		//버프 컨트롤
		SetNewUserBuff();
	}

	/// <summary>
	/// 상황에 따라 돌아갈 버프를 알아서 지정한다.
	/// </summary>
	private void SetNewUserBuff()
	{
		// WAIT and EXPLORED slide the buff view to y 127 over 0.2 seconds; EXPLORING waits one
		// second and then moves it to y 228 with zero duration.
		switch (getExploreState())
		{
			case ExploreState.WAIT:
				periodItemTitleState.ChangePositionAnimation(0.2f, 0f, 127f, UIView.AnimationCurveOption.Linear);
				break;
			case ExploreState.EXPLORING:
				Invoke("SetNewBuffToUpSidePosition", 1f);
				break;
			case ExploreState.EXPLORED:
				periodItemTitleState.ChangePositionAnimation(0.2f, 0f, 127f, UIView.AnimationCurveOption.Linear);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// 버프 창을 현재 위치로 올린다.
	/// </summary>
	private void SetNewBuffToUpSidePosition()
	{
		periodItemTitleState.ChangePositionAnimation(0f, 0f, 228f, UIView.AnimationCurveOption.Linear);
	}

	/// <summary>
	/// 탐색완료시간까지 남은 시간 구하기
	/// </summary>
	/// <returns></returns>
	private long getTime()
	{
		// The gap to the end time is divided by 1000 and one is added, so a gap of 1500 gives 2
		// and 999 gives 1; only a negative gap gives 0.
		long curTime = LSHandler.Inst.serverTime;
		long resultTime = LSHandler.Inst.user.iExploreEnd - curTime;

		if (resultTime < 0)
		{
			return 0;
		}
		return resultTime / 1000 + 1;
	}

	/// <summary>
	/// 타이머 루프
	/// </summary>
	void UpdateTime()
	{
		// At zero this follows the same flag-or-GetMateIdRandom gating as CustomInit; when neither
		// holds, the timer keeps running and tries again on the next tick.
		long remainTime = getTime();
		if (remainTime <= 0)
		{
			if(LSUIHandler.Inst.availableExploreFinish == true)
			{
				stopTimer();
				setButton(getExploreState());
				remainTime = 0;
				setExploringEndTimeLabel(remainTime);
				finishExplore();
			}
			else if(Mate.Inst.GetMateIdRandom() == 0)
			{
				LSUIHandler.Inst.availableExploreFinish = true;

				stopTimer();
				setButton(getExploreState());
				remainTime = 0;
				setExploringEndTimeLabel(remainTime);
				finishExplore();
				SetNewUserBuff();
			}
		}
		// Runs on every tick, the finishing one included, so the label always shows the latest
		// value.
		setExploringEndTimeLabel(remainTime);
		int crystalCount = 0;
		// The price rounds the remaining time up to whole pay units: with 130 seconds left, a
		// 60-second unit and 5 crystals per unit, ceil(2.17) is 3 and the price is 15.
		crystalCount = (int)Mathf.Ceil(remainTime / (float)GameSetting.Inst.ExplorePayUnitSec) * GameSetting.Inst.ExplorePayUnitCrystal;
		PayCountLabel.text = crystalCount.ToString();
		// Red text when the user holds fewer crystals than the price, white otherwise.
		if (crystalCount > LSHandler.Inst.user.iCrystal)
		{
			PayCountLabel.fontColor = new Color(1f, 0f, 0f);
		}
		else
		{
			PayCountLabel.fontColor = new Color(1f, 1f, 1f);
		}
	}

	/// <summary>
	/// 탐색 상태를 구해서 리턴시킴
	/// </summary>
	/// <returns></returns>
	private ExploreState getExploreState()
	{
		// A spot id of 0 means no exploration; otherwise the state becomes EXPLORED as soon as the
		// end time is not after the server time.
		if(LSHandler.Inst.user.idExploreSpot == 0)
			return ExploreState.WAIT;
		if(LSHandler.Inst.user.iExploreEnd - LSHandler.Inst.serverTime <= 0)
			return ExploreState.EXPLORED;

		return ExploreState.EXPLORING;
	}

    /// <summary>
    /// 탐색 완료까지 남은 시간 라벨에 표시(시:분:초)
    /// </summary>
    /// <param name="iTime"></param>
	private void setExploringEndTimeLabel(long iTime)
    {
		// Red at zero or below, dark brown while time remains.
		if(iTime <= 0)
        {
			ExploringEndTimeLabel.fontColor = new Color(1f, 0f, 0f);

		}
        else
        {
			ExploringEndTimeLabel.fontColor = new Color(0.1882353f, 0.09411765f, 0.05490196f);
		}
		// If HOUR_SEC is 3600 and MIN_SEC is 60, an input of 3725 splits into 1, 2 and 5 and is
		// shown as "001:02:05".
		long iHour = iTime / GameDefine.HOUR_SEC;
		long iMin = ((iTime % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC);
		long iSec = iTime % GameDefine.MIN_SEC;

        string strTime = String.Format("{0:000}:{1:00}:{2:00}", iHour, iMin, iSec);
        ExploringEndTimeLabel.text = strTime;
    }

	/// <summary>
	/// 탐색 상태에 따라 완료하기,취소 버튼 이미지 설정
	/// </summary>
	/// <param name="exploreState"></param>
	private void setButton(ExploreState exploreState)
	{
		// Only EXPLORED turns the button red; WAIT and EXPLORING both use the default sprite.
		if (exploreState == ExploreState.WAIT)
		{
			CancelButton.SetSpriteName(UIControl.UIControlState.Normal, "button_default");
		}
		else if (exploreState == ExploreState.EXPLORING)
		{
			CancelButton.SetSpriteName(UIControl.UIControlState.Normal, "button_default");
		}
		else if (exploreState == ExploreState.EXPLORED)
		{
			CancelButton.SetSpriteName(UIControl.UIControlState.Normal, "button_red");
		}
	}

	/// <summary>
	/// 완료하기 클릭, 취소하기 클릭 처리
	/// </summary>
	/// <param name="button"></param>
	private void TouchCompleteAndCancelButton(UIButton button)
	{
		// Ignored while scene data holds "ListSpots"; MapSpotsLogic.CustomInit removes that key.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpots"))
			return;
		// The countdown stops before the switch, so it also stops in WAIT, where nothing else
		// happens.
		stopTimer(); 
		ExploreState state = getExploreState();
		switch (state)
		{
			case ExploreState.WAIT:
				break;
			case ExploreState.EXPLORING: 
				//"탐색을 취소하시겠습니까?" 출력 후 doExploreCancel() 호출, 완료후 상태 업데이트
				SSAlertView.ShowConfirmCancelAlertView(UIText.MAPSPOTS_CANCEL_MESSAGE,
										   (UIAlertView alertView)=> {
											   SceneManager.Inst.ShowLoadingView(0.3f);
                                               // The cancel callback gets null on success and an
                                               // error message string otherwise.
                                               LSHandler.Inst.doExploreCancel((object obj) =>
											   {
                                                   SceneManager.Inst.HideLoadingView();
												   if(obj == null)
												   {
                                                        // On success the parent scene and this panel are
                                                        // rebuilt, the accumulated explore count is reset to
                                                        // 0 and the client data is saved with an empty
                                                        // callback.
                                                        mapSpotsLogic.CustomInit();
                                                        CustomInit();
                                                        SetNewUserBuff();
                                                        LSHandler.Inst.clientData.Explore_AccumulateCount = 0;
                                                        LSHandler.Inst.doClientDataSet(
                                                            (object callback) =>
                                                            {
                                                            }
                                                        );
                                                    }
                                                    else
                                                    {
                                                        SSAlertView.ShowConfirmAlertView((string)obj);
                                                    }
											   });
										   });
				break;
			// Uses the same flag-or-GetMateIdRandom gating as CustomInit and UpdateTime before
			// finishing.
			case ExploreState.EXPLORED: 
				//탐색 완료하기
				if(LSUIHandler.Inst.availableExploreFinish == true)
				{
					finishExplore();
					SetNewUserBuff();
				}
				else if(Mate.Inst.GetMateIdRandom() == 0)
				{
					LSUIHandler.Inst.availableExploreFinish = true;
					stopTimer();
					setButton(getExploreState());

					//set label "0"
					setExploringEndTimeLabel(0);
					finishExplore();
					SetNewUserBuff();
				}

				break;
		}
	}

	/// <summary>
	/// 즉시 완료하기
	/// 유료로 바로 완료
	/// </summary>
	private void TouchPayButton(UIButton button)
	{
		if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpots"))
			return;
		// The price is parsed back from the label that UpdateTime last wrote, so it reflects the
		// most recent tick.
		int requestCrystal = int.Parse(PayCountLabel.text);
		// An affordable price asks for confirmation and then finishes with isPay true; otherwise
		// the user is offered the CrystalCharge scene.
		if (requestCrystal <= LSHandler.Inst.user.iCrystal)
		{
			//일단 메시지로 SSAlertView 사용해서 보여줌
			SSAlertView.ShowConfirmCancelAlertView(
				LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MAPSPOTS_USE_CRYSTAL, requestCrystal),
				(UIAlertView alertView) =>
				{
					stopTimer();
					finishExplore(true);
				});
		}
		else
		{
			SSAlertView.ShowConfirmCancelAlertView(UIText.MAPSPOTS_MOVE_SHOP,
				(UIAlertView alertView) =>
				{
					SceneManager.Inst.LoadSceneAsync("CrystalCharge");
				});

		}

	}

	/// <summary>
	/// 탐색 완료때 효과음과 함께 효과 자연스럽게 시작한뒤 리워드 팝업 보여줌
	/// </summary>
	/// <param name="isPay">유료로 바로 완료하는지 여부</param>
	private void finishExplore(bool isPay = false)
	{
		// Both ids are read before the request, so the reward popup receives the values as they
		// stood when finishing began.
		SceneManager.Inst.ShowLoadingView(0.3f);
        int idExploreSpot = LSHandler.Inst.user.idExploreSpot;
        int idSpot = LSHandler.Inst.user.idSpot;
		LSHandler.Inst.doExploreDone(isPay, (object obj) =>
        {
            // A null obj means success: rewards are copied into a new list for the UI, the effect
            // coroutine starts, and the accumulated explore count is incremented and saved. Any
            // other obj is shown as an error string.
            if (obj == null)
             {
				LSUIHandler.Inst.rewards = new List<LSHandler.Reward>(LSHandler.Inst.rewards);
                StartCoroutine(PlayExplorationCompleteEffect(idSpot, idExploreSpot));
                LSHandler.Inst.clientData.Explore_AccumulateCount++;
                LSHandler.Inst.doClientDataSet(
                (object callback) =>
                {
                }
                );
            }
            else
                     {
                         SSAlertView.ShowConfirmAlertView((string)obj);
                     }
            // The loading view is hidden in both outcomes.
            SceneManager.Inst.HideLoadingView();
        });
	}

    /// <summary>
    /// 완료시 효과 객체 생성
    /// </summary>
    private void MakeExplorationCompleteEffect()
	{
        // The effect object is created once and reused by later completions.
        if (explorationCompleteEffect != null)
			return;
		explorationCompleteEffect = GameObject.Instantiate(Resources.Load<GameObject>("prefab/animation/Exploration_eff01"));
        // Assigning transform.parent keeps the world position, so the prefab's local x and y are
        // saved first and restored under the holder with z set to 0.
        var pos = explorationCompleteEffect.transform.localPosition;
        explorationCompleteEffect.transform.parent = explorationCompleteEffectObject.transform;
        explorationCompleteEffect.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		explorationCompleteEffect.gameObject.SetActive(false);
    }

    private IEnumerator PlayExplorationCompleteEffect(int idSpot, int idExploreSpot)
	{
        MakeExplorationCompleteEffect();
		//탐색 complete사운드 재생
		SoundManager.Inst.PlayEffect(SoundEffect.N_EXPLORE_COMPLETE, isLoop: false);
		// Turning the effect off and then on restarts it even if it was left active.
		explorationCompleteEffect.gameObject.SetActive(false);
        explorationCompleteEffect.gameObject.SetActive(true);
        // The effect plays for 2.5 seconds before it is hidden and the reward popup is shown.
        yield return new WaitForSeconds(2.5f);

		explorationCompleteEffect.gameObject.SetActive(false);
        AnimationEffect.PopupShowAnimation(RewordPopUp, () =>
        {
            // After the popup's show animation, the popup is filled with the captured ids, and
            // then both panels are rebuilt.
            RewordPopUp.GetComponentInChildren<MapSpotsRewordPopUp>().CustomInit(idSpot, idExploreSpot);
            mapSpotsLogic.CustomInit();
            CustomInit();
            SetNewUserBuff();
        });
    }


    /// <summary>
    /// 서번트 썸네일을 다음 서번트로 바꾸는 애니메이션
    /// </summary>
	private void ChangeServantThumbnail()
	{
		if (isServantThumbnailAnimation)
			return;
		UIView backgroundServantThumbnailView = backgroundServantThumbnail.GetComponent<UIView>();
		UIView foregroundServantThumbnailView = foregroundServantThumbnail.GetComponent<UIView>();
		// With fewer than two uids there is nothing to rotate, so it only checks again after the
		// repeat time.
		if (uidExplores == null || uidExplores.Count < 2)
		{
			CancelInvoke("ChangeServantThumbnail");
			Invoke("ChangeServantThumbnail", servantThumbnailRepeatTime);
			return;
		}
		// Cancelling here keeps a tap-started rotation from leaving a second call queued.
		CancelInvoke("ChangeServantThumbnail");
		isServantThumbnailAnimation = true;
		// The background fades to 0.5 while the foreground fades to 1 over 0.5 seconds. On
		// completion the alphas reset, the index advances and the pair is reloaded, so the newly
		// current servant sits on the background and the next rotation is scheduled.
		backgroundServantThumbnailView.ChangeAlphaAnimation(0.5f, 0.5f, UIView.AnimationCurveOption.Linear);
		foregroundServantThumbnailView.ChangeAlphaAnimation(0.5f, 1f, UIView.AnimationCurveOption.Linear, () => {
			backgroundServantThumbnailView.StopAllAnimation();
			backgroundServantThumbnailView.alpha = 1f;
			foregroundServantThumbnailView.alpha = 0f;
			servantThumbnailIndex = nextServantThumbnailIndex;
			SetServantThumbnail();
			isServantThumbnailAnimation = false;
			Invoke("ChangeServantThumbnail", servantThumbnailRepeatTime);
		});
	}

	/// <summary>
	/// 서번트 애니메이션 초기 세팅
	/// </summary>
	private void SetServantThumbnail()
	{
		// Requires a non-empty uidExplores, which CustomInit guarantees by calling this only when
		// Count > 0; if either explore entry is gone, the thumbnails stay as they were.
		if (!LSHandler.Inst.explores.ContainsKey(uidExplores[servantThumbnailIndex]) || !LSHandler.Inst.explores.ContainsKey(uidExplores[nextServantThumbnailIndex]))
			return;
		long uidServant = LSHandler.Inst.explores[uidExplores[servantThumbnailIndex]].uidServant;
		long uidServant2 = LSHandler.Inst.explores[uidExplores[nextServantThumbnailIndex]].uidServant;
		SetServantThumbnail(backgroundServantThumbnail, uidServant);
		// When both entries name the same servant, the foreground keeps its previous data.
		if (uidServant != uidServant2)
		{
			SetServantThumbnail(foregroundServantThumbnail, uidServant2);
		}

		foregroundServantThumbnail.GetComponent<UIView>().alpha = 1f;
		foregroundServantThumbnail.GetComponent<UIView>().alpha = 0f;
	}

	private void SetServantThumbnail(ServantThumbnail servantThmbnail, long uidServant)
	{
		// A servant uid missing from LSHandler shows id 0 with no leader mark.
		if (LSHandler.Inst.servants.ContainsKey(uidServant))
		{
			LSHandler.Servant servant = LSHandler.Inst.servants[uidServant];
			servantThmbnail.setData(servant.idServant, servant.isLeader, false);
		}
		else
		{
			servantThmbnail.setData(0, false, false);
		}
	}

	/// <summary>
	/// 시신 썸네일 클릭 이벤트
	/// </summary>
	/// <param name="servantThumbnail"></param>
	private void TouchServantThumbanil(ServantThumbnail servantThumbnail)
	{
		ChangeServantThumbnail();
	}

	/// <summary>
	/// 타이머 도는 것 멈춤
	/// </summary>
	public void stopTimer()
	{
		// IsInvoking is checked first, so calling this with no countdown running does nothing.
		if (IsInvoking("UpdateTime"))
		{
			CancelInvoke("UpdateTime");
		}
	}
}
