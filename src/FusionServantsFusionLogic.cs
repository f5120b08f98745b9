using UnityEngine;
using System.Collections.Generic;

public class FusionServantsFusionLogic : LSSceneLogic 
{
	[SerializeField]
	private UITableView materialTableView;
	[SerializeField]
	private GameObject servantsTableVIewCellPrefab;

	[SerializeField]
	private FusionServantsInfo fusionServantInfo;

	[SerializeField]
	private UIButton fusionButton;
	[SerializeField]
	private UIButton selectAllButton;

	[SerializeField]
	private GameObject FusionEmptyMessage;

	[SerializeField]
	private UIButton lockButton;
	[SerializeField]
	private UIImageView lockImage;

	List<LSHandler.Servant> dataList = new List<LSHandler.Servant>();
	HashSet<long> selectedServantSet = new HashSet<long>();

	LSHandler.Servant baseServant;

	int ableMaterialMaxCount = 0;

	ServantFusionPlayer servantFusionPlayer = null;

	#region LSSceneLogic
	protected override void SceneInit() 
	{
		base.SceneInit();

		SceneManager.Inst.SetDefaultBackbuttonDelegate();

		CustomInit();
	}

	public override bool WillHideScene()
	{
		// lock 상태이면 : Lock 모드를 끈다. //
		if (lockButton.isSelected == true)
		{
			ResetLockModeImage(delegate(bool isSuccess)
			{
				// 성공일 경우에만 다른 Scene으로 이동한다. //
				if (isSuccess == true)
				{
					switch (SceneManager.Inst.nextLoadDirection)
					{
						case SceneManager.LoadDirection.Next:
							SceneManager.Inst.LoadSceneAsync(SceneManager.Inst.nextSceneName);
							break;

						case SceneManager.LoadDirection.Back:
							SceneManager.Inst.BackSceneAsync(1, true);
							break;
					}
				}
			});

			// SceneManger에서 Lock 모드를 끄지 못했으므로 : 다른 Scene 이동하지 않도록 한다. //
			return !base.WillHideScene();
		}
		else // 아니면 : Scene 이동 //
		{
			return base.WillHideScene();
		}
	}
	#endregion
	
	#region Commond
	void CustomInit()
	{
		baseServant = LSUIHandler.Inst.fusionBase;

		MakeDataList();
		MakeFusionServantInfo();

		// List가 비어 있으면 //
		FusionEmptyMessage.SetActive(dataList.Count <= 0);

		materialTableView.makeCellDelegate = MakeCell;
		materialTableView.countOfCellDelegate = CountOfCell;
		materialTableView.selectCellDelegate = SelectCellDelegate;

		materialTableView.Reload(true, false);

		selectedServantSet.Clear();

		CalculateMaxCount();
	}

	void MakeDataList()
	{
		dataList.Clear();

		// 서번트 리스트 만들기 //
		foreach(KeyValuePair<long, LSHandler.Servant> KVP in LSHandler.Inst.servants)
		{
			LSHandler.Servant servant = KVP.Value;
			
			// 베이스 서번트와 동일서번트일 경우 제외 //
			if (servant.uidServant == LSUIHandler.Inst.fusionBase.uidServant)
			{
				continue;
			}

			// 리스트에 추가 필터 //
			switch (servant.type)
			{
				case (int)ServantType.Servant:
				case (int)ServantType.Monster:
					if (baseServant.servantTypeID == servant.servantTypeID)
					{
						dataList.Add(servant);
					}
					break;

				case (int)ServantType.EXPJoker:
					dataList.Add(servant);
					break;

				case (int)ServantType.FusionJoker4:
					// 이전 서번트가 4성이고 속성이 같아야 한다. //
					if (baseServant.rarity == 4 && baseServant.attribute == servant.attribute)
					{
						dataList.Add(servant);
					}
					break;

				case (int)ServantType.FusionLesser:
					// 이전 서번트와 성급이 같아야 한다. //
					if (baseServant.rarity == servant.rarity)
					{
						dataList.Add(servant);
					}
					break;

				default:
					break;
			}
		}

		// 서번트 정렬(정렬방식 -> 1. servantId 일치 체크, 2. 소재 Type(4: 성장방식, 2: Monster), 3. idServant, 4. servantNo) //
		dataList.Sort(SortMaterialServant);
	}

	void MakeFusionServantInfo()
	{
		fusionServantInfo.SetData(baseServant);
	}

	void CalculateMaxCount()
	{
		ableMaterialMaxCount = 0;
		for (int i = 0; i < dataList.Count; i++)
		{
			// 선택 가능한 서번트인지 계산한다. //
			if (IsAbleMaterial(dataList[i]) == true)
			{
				ableMaterialMaxCount++;
			}
		}
	}

	int SortMaterialServant(LSHandler.Servant servant1, LSHandler.Servant servant2)
	{
		// 1. 같은 서번트 체크
		if (servant1.servantTypeID != servant2.servantTypeID)
		{
			if (baseServant.servantTypeID == servant1.servantTypeID)
			{
				return -1;
			}
			else if (baseServant.servantTypeID == servant2.servantTypeID)
			{
				return 1;
			}
		}

		int sortValue = 0;
		
		// 2. type -> type이 높은 게 위에 있어야 한다. //
		sortValue = servant2.type.CompareTo(servant1.type);
		if (sortValue != 0)
		{
			return sortValue;
		}
		
		// 3. idServant 17100101 이런 순
		sortValue = servant2.idServant.CompareTo(servant1.idServant);
		if (sortValue != 0)
		{
			return sortValue;
		}
		
		// 4. 내가 소유하고 있는 엘리멘트 넘버(uidServant)
		sortValue = servant2.uidServant.CompareTo(servant1.uidServant);

		return sortValue;
	}
	#endregion

	#region Lock Mode
	void SetLockModeImage()
	{
		lockButton.isSelected = true;
		lockImage.ChangeAlphaAnimation(0.3f, 0.9f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
	}

	// 잠금 서번트를 클릭할 경우 서버로 업데이트해야 한다. // isSuccess(성공여부), endDelegate(끝났을 때 부르는 함수) //
	void ResetLockModeImage(System.Action<bool> endDelegate)
	{
		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doClientDataLockingServantSet(delegate(object doClientDataLockingServantResult)
	    {
			SceneManager.Inst.HideLoadingView();
			
			// 성공일 경우 //
			if (doClientDataLockingServantResult == null)
			{
				lockButton.isSelected = false;
				lockImage.ChangeAlphaAnimation(0.3f, 0f, UIView.AnimationCurveOption.EaseOut, null, null, 1);
			}
			else // 실패일 경우 //
			{
				SSAlertView.ShowConfirmAlertView(doClientDataLockingServantResult as string);
			}
			
			// 특정 시점에서 할 함수가 있으면 실행한다. //
			if (endDelegate != null)
			{
				endDelegate((doClientDataLockingServantResult == null));
			}
		});
	}
	#endregion

	bool IsAbleMaterial(LSHandler.Servant servant)
	{
		return !servant.isLeader &&
		!servant.isExploring &&
		!servant.isLock;
	}

	#region TableView Delegate
	GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject cellObject = null;
		
		cellObject = tableView.GetCellObjectInReusedPool("ServantsCell");
		
		if (cellObject == null)
		{
			cellObject = Instantiate(servantsTableVIewCellPrefab) as GameObject;
		}
		
		LSHandler.Servant servant = dataList[index];

		UITableViewServantsCell servantsCell = cellObject.GetComponent<UITableViewServantsCell>();
		servantsCell.SetData(servant);
		servantsCell.SetSelected(selectedServantSet.Contains(servant.uidServant));

		return cellObject;
	}

	int CountOfCell(UITableView tableView)
	{
		return dataList.Count;
	}

	void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
		// 상세 정보가 띄워져 있을 경우 //
		if(LSUIHandler.Inst.dicSceneData.ContainsKey("ServantDetail") == true)
		{
			return;
		}

		if (lockButton.isSelected == true)
		{
			SelectCellLockMode(index, cell);
		}
		else
		{
			SelectCellNormalMode(index, cell);
		}

		// 합성 가능 여부 체크
		RefreshFusionState();
	}

	void SelectCellLockMode(int index, UITableViewCell cell)
	{
		LSHandler.Inst.LockAndUnlockServant(dataList[index].uidServant);

		// 셀 갱신 //
		cell.GetComponent<UITableViewServantsCell>().SetData(dataList[index]);
		cell.GetComponent<UITableViewServantsCell>().SetSelected(false); // 잠금 모드에서는 무조건 Select를 해제해야 한다. //

		selectedServantSet.Remove(dataList[index].uidServant);

		// 계산 //
		CalculateMaxCount();
	}

	void SelectCellNormalMode(int index, UITableViewCell cell)
	{
		LSHandler.Servant servant = dataList[index];

		// Leader 서번트등 선택 불가능한 서번트에 대한 처리.
		if (servant.isLeader)
		{
			// Leader 서번트 세팅으로 이동할지 사용자에게 팝업을 물어본다.
			SSAlertView.ShowConfirmCancelAlertView(UIText.FUSION_SERVANTS_SELECT_LEADER, delegate(UIAlertView alertView)
			   {
				// 단장정보 화면으로 이동한다.
				SceneManager.Inst.LoadSceneAsync("UserInformation");
			}, null);
		}

		if (IsAbleMaterial(servant) == false)
		{
			return;
		}

		// Set에 있으면 //
		if (selectedServantSet.Remove(servant.uidServant) == false)
		{
			// Set에 없으면 //
			selectedServantSet.Add(servant.uidServant);
		}
		
		// 체크 UI 갱신
		cell.GetComponent<UITableViewServantsCell>().SetSelected(selectedServantSet.Contains(servant.uidServant));
	}

	// 선택 변경 시 갱신해야 하는 것들을 갱신한다. //
	void RefreshFusionState()
	{
		// 모두 체크가 되어있으면 '모두 해제'로 보여준다. //
		if ((selectedServantSet.Count > 0) &&
			(selectedServantSet.Count >= ableMaterialMaxCount))
		{
			selectAllButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.FUSION_SERVANTS_DESELECT_ALL));
		}
		else
		{
			selectAllButton.SetTitle(UIControl.UIControlState.Normal, DatatableManager.GetUIText(UIText.FUSION_SERVANTS_SELECT_ALL));
		}

		// 선택된 서번트 카드가 없을 경우 합성을 비활성화 시킨다.
		fusionButton.isDisabled = (selectedServantSet.Count <= 0);
		
		// 합성 정보 갱신
		fusionServantInfo.AddData(selectedServantSet);
	}

	#endregion

	#region Play
	void MakeServantFusionPlayer()
	{
		if (servantFusionPlayer != null)
		{
			return;
		}

		// 기본 LoadRequest //
		servantFusionPlayer = Instantiate(Resources.Load<ServantFusionPlayer>("prefab/animation/ServantFusionPlayer")) as ServantFusionPlayer;

		// _guideObject의 Z 보다 작은 값으로 가져온다. //
		Vector3 originalLocalPosition = servantFusionPlayer.transform.localPosition;
		
		servantFusionPlayer.transform.parent = _guideObject.transform;
		servantFusionPlayer.transform.localPosition = new Vector3(originalLocalPosition.x, originalLocalPosition.y, -1100);

		servantFusionPlayer.SetHideDelegate(HideFusionPlayer);
		servantFusionPlayer.gameObject.SetActive(false);
	}

	void PlayServantFusionPlayer(long uidBaseServant, int idMaterialServant, List<LSHandler.Reward> rewards)
	{
		// 서번트 융합 타입과 성장시킨 레벨 구하기, 레벨만큼 올리기 //
		int fusionType = 0;
		int levelCount = 0;
		
		for (int i = 0; i < rewards.Count; i++)
		{
			if (LSHandler.isCorrectReward(rewards[i], null, "ServantFusion", new int[] { 0, 1 }) == true)
			{
				int.TryParse(rewards[i].values[1], out fusionType);
			}
			else if (LSHandler.isCorrectReward(rewards[i], null, "ServantArousal", new int[] { 0, 1 }) == true)
			{
				int.TryParse(rewards[i].values[1], out levelCount);
			}
		}

		MakeServantFusionPlayer();
		servantFusionPlayer.Play(uidBaseServant, idMaterialServant, fusionType, levelCount);
		SceneManager.Inst.SetBackButtonDelegate(BackButtonDelegate);
	}

	// backbuton 처리를 스킵으로 처리한다. //
	void BackButtonDelegate()
	{
		// Play용 오브젝트 생성이 코루틴으로 진행됨에 따라..,
		// Play용 오브젝트 생성이 되기전까진 Play와 Skip 둘다 처리를 하지 않도록 막는다.
		if (servantFusionPlayer == null)
		{
			return;
		}
		
		servantFusionPlayer.Skip();
	}

	void HideFusionPlayer()
	{
		LSUIHandler.Inst.fusionEndMateFlag = true;
		SceneManager.Inst.BackSceneAsync(1, true);
	}
	#endregion

	#region TouchEvent
	void TouchFusionButton(UIButton button)
	{
		// Lock 모드에서는 동작하지 않음 //
		if (lockButton.isSelected == true)
		{
			return;
		}

		// 서번트가 존재하지 않을때 //
		if (LSHandler.Inst.servants.ContainsKey(baseServant.uidServant) == false)
		{
			return;
		}

		// 선택된 서번트가 없으면 리턴 //
		if (selectedServantSet.Count <= 0)
		{
			return;
		}

		// 합성할 서번트 중 리스트에 없는 서번트가 있으면 합성 없이 리턴 (ex. 서버 서번트 리스트 갱신 타이밍이 달라서 갱신이 안된 서번트 보여지는 경우 처리) //
		// 합성할 서번트 중 리더 서번트가 있을 때도 리턴 //
		foreach (long servantID in selectedServantSet)
		{
			if (false == LSHandler.Inst.servants.ContainsKey(servantID))
			{
				return;
			}

			if (LSHandler.Inst.servants[servantID].isLeader)
			{
				SSAlertView.ShowConfirmAlertView(UIText.FUSION_SERVANTS_SELECT_LEADER);
				return;
			}
		}

		// 합성 요청 진행 //
		int idMaterialServant = LSHandler.Inst.servants[System.Linq.Enumerable.First(selectedServantSet)].idServant;

		SceneManager.Inst.ShowLoadingView(0.3f);
		LSHandler.Inst.doFusion(baseServant.uidServant, System.Linq.Enumerable.ToArray(selectedServantSet), delegate(object doFusionResult) {

			SceneManager.Inst.HideLoadingView();

			if (doFusionResult == null)
			{
				PlayServantFusionPlayer(baseServant.uidServant, idMaterialServant, new List<LSHandler.Reward>(LSHandler.Inst.rewards));
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(doFusionResult as string);
			}
		});
	}

	void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}

	void TouchSelectAllButton(UIButton button)
	{
		// Lock 모드에서는 동작하지 않음 //
		if (lockButton.isSelected == true)
		{
			return;
		}
		
		if (selectedServantSet.Count >= ableMaterialMaxCount)
		{
			selectedServantSet.Clear();
		}
		else
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				if (IsAbleMaterial(dataList[i]) == true)
				{
					selectedServantSet.Add(dataList[i].uidServant);
				}
			}
		}

		// 체크 UI 갱신
		materialTableView.Reload(false, false);
		
		RefreshFusionState();
	}
	
	void TouchHelpButton(UIButton button)
	{
		// 튜토리얼 매니저가 있으면, 튜토리얼을 재생한다. //
		if (TutorialManager.Inst != null)
		{
			TutorialManager.Inst.StartSubTutorial(TutorialManager.Sub_Type.ServantFusion, 0);
		}
	}

	void TouchLockButton(UIButton button)
	{
		if (lockButton.isSelected == true)
		{
			ResetLockModeImage(null);
		}
		else
		{
			SetLockModeImage();
		}
	}
	#endregion
}
