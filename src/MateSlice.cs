/*
 * Controls a sliding mate panel that toggles between a peeking position and an open position when
 * touched. Opening fills the buff and item boxes and the quest table through CustomInit, then
 * slides the panel in; closing or hiding stops their timers and slides it out. While open, Update
 * refreshes the reward-item count every frame, gated by _isUpdate. The call button maps the
 * current scene name to an action ID, checks that ID's cooldown in client data and, when ready,
 * asks Mate to load a mate and then rebuild the quest board. _questList holds the quests backing
 * the table and must stay in step with the table's rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MateSlice : MonoBehaviour
{
	[SerializeField]
	private UISlicedImageView mateSliceMainView;

	[SerializeField]
	private BuffBoxManager buffboxManager;

	[SerializeField]
	private BuffBoxManager itemBoxManager;

	[SerializeField]
	private UITableView mateQuestTableView;

	[SerializeField]
	private GameObject mateQuestTableViewCellPrefab;

	[SerializeField]
	private UILabel questStateLabel;

	[SerializeField]
	private UILabel mateCookieCountLabel;

	[SerializeField]
	private UIButton mateCallButton;

	/// <summary>
	/// Snapshot of the current mate quests; the table's cell count and indexes come from this list.
	/// </summary>
	private List<LSHandler.MateQuest> _questList = new List<LSHandler.MateQuest>();

	/// <summary>
	/// True only while the panel is open; gates the per-frame count refresh in Update.
	/// </summary>
	private bool _isUpdate;

	private SliceState _sliceState;

	/// <summary>
	/// Local x positions the panel animates to: peeking, open and fully hidden.
	/// </summary>
	private int ShowOutPosition = -951;

	private int ShowinPosition = -340;

	private int HidePosition = -986;

	/// <summary>
	/// Toggles between the two states; the state is changed before the animation starts.
	/// </summary>
	private void TouchMateSlice(UIButton btn)
	{
		switch (_sliceState)
		{
		case SliceState.ShowOut:
			_sliceState = SliceState.ShowIn;
			ScreenInMateSlice();
			break;
		case SliceState.ShowIn:
			_sliceState = SliceState.ShowOut;
			ScreenOutMateSlice();
			break;
		}
	}

	private void Update()
	{
		if (_isUpdate)
		{
			// Refreshed every frame while open, so counts spent elsewhere show without a reload.
			mateCookieCountLabel.text = LSHandler.Inst.GetItemCount(MateSetting.Inst.MateRewardItemId).ToString();
		}
	}

	/// <summary>
	/// Fills the quest list before wiring the table delegates so the Reload below counts and builds
	/// cells from fresh data.
	/// </summary>
	public void CustomInit()
	{
		_isUpdate = true;
		buffboxManager.BuffBoxSetData();
		itemBoxManager.ItemBoxSetData();
		MakeQuestData();
		mateQuestTableView.makeCellDelegate = MakeCell;
		mateQuestTableView.countOfCellDelegate = CountOfCell;
		mateQuestTableView.selectCellDelegate = SelectCellDelegate;
		mateQuestTableView.Reload(true, false);
	}

	/// <summary>
	/// Maps the scene name to an action ID and checks that action's cooldown; scenes outside the
	/// four names map to None and no check is made.
	/// </summary>
	private void SetCallButton()
	{
		MateSliceOnScene mateSliceOnScene = MateSliceOnScene.None;
		switch (SceneManager.Inst.currentSceneName)
		{
		case "Feed":
			mateSliceOnScene = MateSliceOnScene.Feed;
			break;
		case "FondForest":
			mateSliceOnScene = MateSliceOnScene.FondForest;
			break;
		case "MapSpots":
			mateSliceOnScene = MateSliceOnScene.MapSpots;
			break;
		case "PlayLesson":
			mateSliceOnScene = MateSliceOnScene.PlayLesson;
			break;
		default:
			mateSliceOnScene = MateSliceOnScene.None;
			break;
		}
		switch (mateSliceOnScene)
		{
		case MateSliceOnScene.Feed:
			SetButtonState(2);
			break;
		case MateSliceOnScene.FondForest:
			SetButtonState(5);
			break;
		case MateSliceOnScene.MapSpots:
			SetButtonState(3);
			break;
		case MateSliceOnScene.PlayLesson:
			SetButtonState(4);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns true when no cooldown is stored for the action or the stored time is at or before
	/// the server time.
	/// </summary>
	private bool SetButtonState(int userActionId)
	{
		bool result = false;
		if (LSHandler.Inst.clientData.mateUserActionIdTimeDic.ContainsKey(userActionId))
		{
			if (LSHandler.Inst.clientData.mateUserActionIdTimeDic[userActionId] <= LSHandler.Inst.serverTime)
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject gameObject = null;
		// Reuses a pooled cell by its identifier when one is available and otherwise instantiates
		// the prefab.
		gameObject = tableView.GetCellObjectInReusedPool("QuestCellPrefab");
		if (gameObject == null)
		{
			gameObject = UnityEngine.Object.Instantiate(mateQuestTableViewCellPrefab);
		}
		// The delete delegate lets a cell remove its own quest through RemoveCell.
		gameObject.gameObject.GetComponent<UITableViewMateQuestCell>().SetDeleteCellDelegate(RemoveCell);
		gameObject.gameObject.GetComponent<UITableViewMateQuestCell>().SetData(_questList[index]);
		return gameObject;
	}

	/// <summary>
	/// Removes the first quest whose type matches, removes that row from the table with an
	/// animation and refreshes the quest count label.
	/// </summary>
	private void RemoveCell(int type)
	{
		int questIndex = -1;
		for (int i = 0; i < _questList.Count; i++)
		{
			if (_questList[i].iType == type)
			{
				questIndex = i;
				break;
			}
		}
		if (questIndex != -1)
		{
			_questList.RemoveAt(questIndex);
		}
		mateQuestTableView.RemoveCell(new int[1] { questIndex }, UITableView.UITableAnimationDirection.Bottom);
		// Shows current quests against capacity, which is per-board quests times owned mate
		// servants; e.g. 3 quests with 2 per board and 4 servants formats 3 and 8.
		questStateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MATE_QUEST_STATE, _questList.Count, MateSetting.Inst.MatePerQuestBoard * LSHandler.Inst.mateServants.Count);
	}

	private int CountOfCell(UITableView tableView)
	{
		return _questList.Count;
	}

	private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
	{
	}

	private void MakeQuestData()
	{
		_questList.Clear();
		// Copies the quests in the dictionary's enumeration order; row order follows that order.
		foreach (KeyValuePair<int, LSHandler.MateQuest> mateQuest in LSHandler.Inst.mateQuests)
		{
			_questList.Add(mateQuest.Value);
		}
		questStateLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MATE_QUEST_STATE, _questList.Count, MateSetting.Inst.MatePerQuestBoard * LSHandler.Inst.mateServants.Count);
	}

	/// <summary>
	/// Passed to Mate.LoadMate as the completion callback so the table rebuilds with the new
	/// quests.
	/// </summary>
	private void ReloadQuestBoard()
	{
		LSUIHandler.Inst.availableExploreFinish = true;
		MakeQuestData();
		mateQuestTableView.Reload(true, true);
	}

	private void ScreenInMateSlice()
	{
		// An error while filling the panel is only logged, so the sound and the slide-in still
		// run.
		try
		{
			CustomInit();
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
		}
		SoundManager.Inst.PlayEffect(SoundEffect.MATESLICE_OPEN, false, true);
		mateSliceMainView.ChangePositionAnimation(0.3f, ShowinPosition, mateSliceMainView.transform.localPosition.y);
	}

	private void ScreenOutMateSlice()
	{
		// Stops the per-frame refresh before sliding out.
		_isUpdate = false;
		SoundManager.Inst.PlayEffect(SoundEffect.MATESLICE_CLOSE, false, true);
		mateSliceMainView.ChangePositionAnimation(0.3f, ShowOutPosition, mateSliceMainView.transform.localPosition.y);
		try
		{
			buffboxManager.StopBuffTimeData();
			itemBoxManager.StopItemTimeData();
		}
		catch
		{
			Debug.LogWarning("Hide Mate Slice BuffboxManager Errors");
		}
	}

	/// <summary>
	/// Sets the state to ShowOut so the next touch opens the panel from the hidden position.
	/// </summary>
	public void HideMateSlice()
	{
		_isUpdate = false;
		_sliceState = SliceState.ShowOut;
		mateSliceMainView.ChangePositionAnimation(0.3f, HidePosition, mateSliceMainView.transform.localPosition.y);
		try
		{
			buffboxManager.StopBuffTimeData();
			itemBoxManager.StopItemTimeData();
		}
		catch
		{
			Debug.LogWarning("Hide Mate Slice BuffboxManager Errors");
		}
	}

	public void ShowMateSlice()
	{
		// A zero mate ID leaves the panel where it is.
		int mateIdRandom = Mate.Inst.GetMateIdRandom();
		if (mateIdRandom == 0)
		{
			return;
		}
		_isUpdate = false;
		_sliceState = SliceState.ShowOut;
		mateSliceMainView.ChangePositionAnimation(0.3f, ShowOutPosition, mateSliceMainView.transform.localPosition.y);
	}

	/// <summary>
	/// Plays the call sound for any of the four scenes even when the cooldown check fails and no
	/// mate is loaded.
	/// </summary>
	private void TouchMateCall(UIButton btn)
	{
		int mateIdRandom = Mate.Inst.GetMateIdRandom();
		if (mateIdRandom == 0)
		{
			return;
		}
		MateSliceOnScene mateSliceOnScene = MateSliceOnScene.None;
		switch (SceneManager.Inst.currentSceneName)
		{
		case "Feed":
			mateSliceOnScene = MateSliceOnScene.Feed;
			break;
		case "FondForest":
			mateSliceOnScene = MateSliceOnScene.FondForest;
			break;
		case "MapSpots":
			mateSliceOnScene = MateSliceOnScene.MapSpots;
			break;
		case "PlayLesson":
			mateSliceOnScene = MateSliceOnScene.PlayLesson;
			break;
		default:
			mateSliceOnScene = MateSliceOnScene.None;
			break;
		}
		switch (mateSliceOnScene)
		{
		case MateSliceOnScene.Feed:
			if (CoolTimeCheck(2))
			{
				Mate.Inst.LoadMate(2, mateIdRandom, ReloadQuestBoard);
			}
			SoundManager.Inst.PlayEffect(SoundEffect.MATE_CALL, false, true);
			break;
		case MateSliceOnScene.FondForest:
			if (CoolTimeCheck(5))
			{
				Mate.Inst.LoadMate(5, mateIdRandom, ReloadQuestBoard);
			}
			SoundManager.Inst.PlayEffect(SoundEffect.MATE_CALL, false, true);
			break;
		case MateSliceOnScene.MapSpots:
			if (CoolTimeCheck(3))
			{
				Mate.Inst.LoadMate(3, mateIdRandom, ReloadQuestBoard);
			}
			SoundManager.Inst.PlayEffect(SoundEffect.MATE_CALL, false, true);
			break;
		case MateSliceOnScene.PlayLesson:
			if (CoolTimeCheck(4))
			{
				Mate.Inst.LoadMate(4, mateIdRandom, ReloadQuestBoard);
			}
			SoundManager.Inst.PlayEffect(SoundEffect.MATE_CALL, false, true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Same readiness rule as SetButtonState; when not ready it also shows the remaining wait in an
	/// alert.
	/// </summary>
	private bool CoolTimeCheck(int id)
	{
		bool isReady = false;
		if (LSHandler.Inst.clientData.mateUserActionIdTimeDic.ContainsKey(id))
		{
			if (LSHandler.Inst.clientData.mateUserActionIdTimeDic[id] <= LSHandler.Inst.serverTime)
			{
				isReady = true;
			}
			else
			{
				isReady = false;
			}
		}
		else
		{
			isReady = true;
		}
		if (!isReady)
		{
			// The stored time is read here only on the not-ready path, where the key is known to
			// exist.
			long remainSec = LSHandler.Inst.clientData.mateUserActionIdTimeDic[id] - LSHandler.Inst.serverTime;
			// Divided by 1000 to get seconds; with HOUR_SEC 3600 and MIN_SEC 60, a difference of
			// 3725000 gives 3725 s and shows 01:02:05.
			remainSec /= 1000;
			long hours = remainSec / GameDefine.HOUR_SEC;
			long minutes = remainSec % GameDefine.HOUR_SEC / GameDefine.MIN_SEC;
			long seconds = remainSec % GameDefine.MIN_SEC;
			string text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
			text = LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.MATE_CALL_TIME_LATER), text);
			Debug.LogWarning(text);
			SSAlertView.ShowConfirmAlertView(text);
		}
		return isReady;
	}

	private enum SliceState
	{
		ShowOut = 0,
		ShowIn = 1
	}
}
