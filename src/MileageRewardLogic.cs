/*
 * Builds the mileage reward scene, showing event info, the user's progress and a table of all
 * rewards listed from the highest id down. CustomInit picks the mileage id from the current
 * schedule, or from the saved scene data when returning by Back. It counts the rewards the user's
 * score has reached and turns that count into a row index (nextIndex), which marks the progress
 * row and sets the initial scroll. When leaving forward, the id is saved so that coming back
 * restores it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MileageRewardLogic : LSSceneLogic
{
	/// <summary>
	/// Key under which idMileage is saved in the shared scene data between a forward exit and a
	/// later Back return.
	/// </summary>
	private const string dicSceneKey = "MileageReward";
	[SerializeField]
	private UILabel subTitleLabel;
	[SerializeField]
	private UITableView rewardTableView;
	[SerializeField]
	private GameObject rewardCellPrefab;
	[SerializeField]
	private MileageInformation mileageInformation;
	[SerializeField]
	private MyMileageInformation myMileageInformation;

	private int idMileage = 0;
	private List<int> idList = new List<int>();
	private int nextIndex = 0;

	protected override void SceneInit()
	{
		base.SceneInit ();

		SceneManager.Inst.SetDefaultBackbuttonDelegate ();
		Mate.Inst.LoadMate(LSHandler.MateLocation.Mileage);

		CustomInit ();
	}

	private void CustomInit()
	{
		// SortedList keeps reward ids in ascending order; Add throws ArgumentException if an id
		// repeats.
		var sortedDictionary = new SortedList<int, int>();
		foreach (var d in Datatable.Inst.dtMileageRwd.Values)
		{
			sortedDictionary.Add(d.ID, d.AccPoint);
		}

		if(LSHandler.Inst.GetCurrentMileageSchedule() != null)
		{
			idMileage = LSHandler.Inst.GetCurrentMileageSchedule().idMileage;

			string subTitle = LSUIHandler.Inst.StringBuilderAppendFormat(UIText.MILEAGE_TITLE, LSHandler.Inst.GetCurrentMileageSchedule().sName);
			subTitleLabel.text = subTitle;
		}
		else
		{
			// With no current schedule, only a Back return restores the saved id; otherwise
			// idMileage stays 0.
			if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Back) //사전에 변수가 저장됨;
			{
				if (LSUIHandler.Inst.dicSceneData.ContainsKey(dicSceneKey))
				{
					idMileage = (int)LSUIHandler.Inst.dicSceneData[dicSceneKey];
				}
			}
		}
	
		// 마일리지 정보
		LSHandler.Mileage Mileage = null;
		if(LSHandler.Inst.mileages.ContainsKey(idMileage))
		{
			Mileage = LSHandler.Inst.mileages[idMileage];
		}

		// 초기 위치에 리스트 이동하기 위해
		nextIndex = 0;

		// A missing mileage record counts as score 0.
		long rewardScore = (Mileage != null) ? Mileage.iRewardScore : 0L;
		foreach (int id in sortedDictionary.Keys)
		{
			idList.Add (id);
			if (rewardScore >= sortedDictionary[id])
			{
				nextIndex++;
			}
		}

		// The reached count becomes a row index in the reversed table; for example, 5 rewards with
		// 2 reached give 5-2-1 = 2, and row 2 shows idList[2].
		nextIndex = idList.Count - nextIndex - 1;

		mileageInformation.SetData(idMileage);
		// When every reward is reached nextIndex is -1, so 0 is passed instead of a reward id.
		myMileageInformation.SetData(idMileage, (nextIndex < 0) ? 0 : idList[idList.Count - nextIndex - 1]);

		rewardTableView.makeCellDelegate = MakeCell;
		rewardTableView.countOfCellDelegate = CountOfCell;
	}

	protected override void ShowAnimation (System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// Reload and scroll run only after the show animation ends; the offset stops one row above
		// nextIndex.
		base.ShowAnimation (endOfShowAnimation, delegate () {
			rewardTableView.Reload(false, true);
			rewardTableView.SetContentOffset(nextIndex-1);
		});
	}

	protected override void HideAnimationBeforeLoadNewScene (System.Action endOfHideAnimation)
	{

		// The old entry is removed first so that Add never meets an existing key, and the id is
		// stored only when moving forward.
		if (LSUIHandler.Inst.dicSceneData.ContainsKey(dicSceneKey))
		{
			LSUIHandler.Inst.dicSceneData.Remove(dicSceneKey);
		}

		if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
		{
			LSUIHandler.Inst.dicSceneData.Add(dicSceneKey, idMileage);
		}

		endOfHideAnimation ();
	}

	// Callback
	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync();
	}

	private void TouchRankingButton(UIButton button)
	{
		SceneManager.Inst.ShowLoadingView (0.3f);
		// A null result means success; a string result is an error code or message.
		LSHandler.Inst.doMileageRank (-1, 9, delegate(object doMileageRankResult) {
			SceneManager.Inst.HideLoadingView();

			if (doMileageRankResult == null)
			{
				SceneManager.Inst.LoadSceneAsync("Ranking");
			}
			else
			{
				string alertText = "";
				if ((string)doMileageRankResult == "MILEAGE_RANK_EMPTY")
				{
					alertText = DatatableManager.GetUIText (UIText.RANKING_ALERT_EMPTY_RANK);
				}
				else if ((string)doMileageRankResult == "MILEAGE_EMPTY")
				{
					alertText = string.Format(DatatableManager.GetUIText (UIText.RANKING_ALERT_EMPTY_MYRANK), LSHandler.Inst.user.sName);
				}
				else
				{
					// Any other string is shown as-is.
					alertText = (string)doMileageRankResult;
				}
				SSAlertView.ShowConfirmAlertView(alertText);
			}
		});
	}

	private GameObject MakeCell(UITableView tableView, int index)
	{
		GameObject obj = tableView.GetCellObjectInReusedPool("MileageRewardCell");

		if (obj == null)
		{
			obj = GameObject.Instantiate (rewardCellPrefab) as GameObject;
		}

		// Rows are reversed: row 0 shows the last idList entry, which is the highest id.
		_Datatable.MileageRwd dtMileageReward = Datatable.Inst.dtMileageRwd [idList[idList.Count-index-1]];
		// The second argument is the row's offset from the nextIndex row: 0 for that row, negative
		// above it and positive below it.
		obj.GetComponent<UITableViewMileageRewardCell> ().SetData (dtMileageReward, index - nextIndex);

		return obj;
	}

	private int CountOfCell(UITableView tableView)
	{
		return idList.Count;
	}
}
