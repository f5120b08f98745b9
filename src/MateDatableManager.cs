/*
 * Chooses a mate reaction for a user action in two steps. GetConID turns the action type into a
 * condition id according to the condition row's activation type. GetReactionId then walks the
 * active-condition rows with that id and returns the reaction of the first row whose check passes.
 * Checks compare a current player or event value against a row's min/max in ConActiveCheck.
 * ConActiveCheck reads rows through the static _actionveConIdList that GetReactionId fills, so it
 * depends on that list being built first. Results also go to LSUIHandler: oneTimeFlag from
 * GetConID and MateConListId from GetReactionId.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MateDatableManager : MonoBehaviour {
	/// <summary>
	/// Active-condition row keys for the condition id being evaluated. It is indexed by
	/// ConActiveCheck's index argument.
	/// </summary>
	public static List<int> _actionveConIdList = new List<int>();
	private static List<LSHandler.FondForest> _fondForests = new List<LSHandler.FondForest>();
	private static FondForestType _fondForesteType = FondForestType.Crystal;
	/// <summary>
	/// 메이트 확률 검증
	/// </summary>
	public static int GetConID(int userActionType)
	{
		int conId = 0;

		// An action type missing from the condition table yields 0.
		if (!Datatable.Inst.dtMateCon.ContainsKey(userActionType))
			return conId;

		_Datatable.MateCon dtCon = Datatable.Inst.dtMateCon[userActionType];

		if (Datatable.Inst.dtMateCon.ContainsKey(userActionType))
		{
			switch ((MateActiveType)dtCon.ActiveType)
			{
				case MateActiveType.Random:
					conId = RandomMateConId(dtCon.RandomActiveConId);
					break;
				case MateActiveType.ConRandom:
					conId = RandomMateConId(dtCon.RandomActiveConId);
					break;
				case MateActiveType.ConCertain:
					conId = dtCon.CertainActiveConId;
					break;
				// The certain id is used until it appears in mateOneTimeConList, and a random pick
				// is used after that. This method sets oneTimeFlag but does not add to that list.
				case MateActiveType.ConOneCertain_AfterConRanDom:

					if (LSHandler.Inst.clientData.mateOneTimeConList.Contains(dtCon.CertainActiveConId))
					{
						conId = RandomMateConId(dtCon.RandomActiveConId);
					}
					else
					{
						conId = dtCon.CertainActiveConId;
						LSUIHandler.Inst.oneTimeFlag = true;
					}
					break;
			}
		}
		else
			conId = 0;

		return conId;
	}
   
	private static int RandomMateConId(string strList)
	{
		int value = 0;
		// Strings shorter than two characters are parsed whole, so "7" gives 7 and any non-digit
		// gives 0. Longer strings are split on commas and one entry is picked uniformly, because
		// Random.Range's integer max is exclusive. For example, "3,5,9" returns each value with
		// probability one third, and an unparsable entry returns 0.
		if(strList.Length < 2)
		{
			int.TryParse(strList, out value);
			return value;
		}
		try
		{
			string[] StrArray = strList.Split(',');
			int index = Random.Range(0, StrArray.Length);

			int.TryParse(StrArray[index], out value);

			return value;
		}
		catch
		{
			Debug.LogWarning("Mate RandomCon Err1");
			return 0;
		}
	}
	/// <summary>
	/// 메이트 리액션ID 검증 메소드
	/// </summary>
	public static int GetReactionId(int conId)
	{
		// Resets the matched row id, so it stays 0 unless a checked row passes.
		LSUIHandler.Inst.MateConListId = 0;
		int mateReactionId = 0;
		bool isPass = false;
		_actionveConIdList.Clear();

		foreach(KeyValuePair<int, _Datatable.MateActiveConList> dt in Datatable.Inst.dtMateActiveConList)
		{
			if(dt.Value.ConId == conId)
			{
				_actionveConIdList.Add(dt.Key);
			}
		}
		// Rows are tried in dictionary enumeration order. A row with ActiveCheck 0 returns its
		// reaction at once without setting MateConListId.
		for(int i = 0; i < _actionveConIdList.Count; i++)
		{
			if(Datatable.Inst.dtMateActiveConList[_actionveConIdList[i]].ActiveCheck == 0)
			{
				return Datatable.Inst.dtMateActiveConList[_actionveConIdList[i]].MateReactionID;
			}
			switch((MateConType)Datatable.Inst.dtMateActiveConList[_actionveConIdList[i]].ActiveChecktype)
			{
				// An unrecognised check type leaves isPass false, because any earlier pass would
				// already have exited the loop.
				case MateConType.None:
					isPass = true;
					break;
				case MateConType.Lv:
					isPass = ConActiveCheck(LSHandler.Inst.user.iLV, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.Ap:
					isPass = ConActiveCheck(LSHandler.Inst.user.iAP, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.Mp:
					isPass = ConActiveCheck(LSHandler.Inst.user.iMP, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.FondCombo:
					isPass = ConActiveCheck(Mate.Inst._mateFondForestCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.FondState:
					isPass = ConActiveCheck(GetFondLv(), i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.Explore_AccumulateCount:
					isPass = ConActiveCheck(LSHandler.Inst.clientData.Explore_AccumulateCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.Explore_Spot:
					isPass = ConActiveCheck(LSHandler.Inst.user.idSpot, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.ElectionPeriod:
					isPass = ConActiveCheck(CheckElectionPeriod(), i);
					// A failed election period check records -1, where every other failed check
					// records -2. The code of the last failed row is returned if no row passes,
					// and 0 if there are no rows.
					if (!isPass)
						mateReactionId = -1;
					break;
				case MateConType.Election_AccumulateCount:
					isPass = ConActiveCheck(LSHandler.Inst.clientData.Election_AccumulateCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.AlbumCount:

					int albumCount = 0;
					int servantBookCount = 0;
					List<_Datatable.ServantType> _servantType = new List<_Datatable.ServantType>();
					foreach (KeyValuePair<int, _Datatable.ServantType> servant in Datatable.Inst.dtServantType)
					{
						if (servant.Value.AlbumNum < 0)
						{
							continue;
						}
						_servantType.Add(servant.Value);
					}

					foreach (_Datatable.ServantType _iType in _servantType)
					{
						if (_iType.AlbumNum > 0)
							albumCount++;

						if (Datatable.Inst.dtServant.ContainsKey(_iType.ID))
						{
							var _dtServant = Datatable.Inst.dtServant[_iType.ID];
							ServantBookType _servantBookType = LSHandler.Inst.user.GetCurrentServantStep(_dtServant.ID);
							if (_servantBookType != ServantBookType.None)
								servantBookCount++;
						}
					}

					// The compared value is the number of servant types with a non-negative
					// AlbumNum, a servant row, and a current step other than None.
					isPass = ConActiveCheck(servantBookCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.MileageScore:
					isPass = ConActiveCheck(GetCurrentMileageScore(), i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.SellServant_Accumulate:
					isPass = ConActiveCheck(LSHandler.Inst.clientData.SellServant_AccumulateCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.SequenceAttendance:
					isPass = ConActiveCheck(LSHandler.Inst.user.iLoginSeq, i);
					if (!isPass)
						mateReactionId = -2;
					break;
				case MateConType.ServantChange_Accumulate:
					isPass = ConActiveCheck(LSHandler.Inst.clientData.ServantChange_AccumulateCount, i);
					if (!isPass)
						mateReactionId = -2;
					break;
			}
			if (isPass)
			{
				mateReactionId = Datatable.Inst.dtMateActiveConList[_actionveConIdList[i]].MateReactionID;
				LSUIHandler.Inst.MateConListId = Datatable.Inst.dtMateActiveConList[_actionveConIdList[i]].ID;
				break;
			}
		}
		return mateReactionId;
	}
	
	/// <summary>
	/// 메이트 액션 조건 검증 메소드
	/// </summary>
	public static bool ConActiveCheck(int value , int index)
	{
		int minValue = Datatable.Inst.dtMateActiveConList[_actionveConIdList[index]].ActiveCheckValue_Min;
		int maxValue = Datatable.Inst.dtMateActiveConList[_actionveConIdList[index]].ActiveCheckValue_Max;

		// min 값이 없거나 , min값과 max값이 정상적이지 않은 경우
		if (minValue == 0 && minValue < maxValue)
		{
			if (value <= maxValue)
			{
				return true;
			}
		}
		// max 값이 없거나 , min값과 max값이 정상적이지 않은 경우
		else if (maxValue == 0 && maxValue < minValue)
		{
			if (minValue <= value)
			{
				return true;
			}
		}
		// 해당 값이 minValue와 maxValue 사이에 존재하는 경우
		else if (minValue <= maxValue && minValue <= value && value <= maxValue)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Among fond forests of the Crystal type, returns the level of the one with the smallest key,
	/// or 0 if there are none.
	/// </summary>
	private static int GetFondLv()
	{
		_fondForests.Clear();
		List<long> keys = LSHandler.Inst.fondForests.Keys.ToList();
		keys.Sort();
		for (int i = 0; i < keys.Count; i++)
		{
			LSHandler.FondForest fondForest = LSHandler.Inst.fondForests[keys[i]];

			if (fondForest.iType != (int)_fondForesteType)
				continue;

			_fondForests.Add(fondForest);

		}
		if (_fondForests.Count == 0)
			return 0;
		return _fondForests[0].iFondLevel;
	}

	
	/// <summary>
	/// Fond level after adding addFond, computed against the forest's maximum fond. A null forest
	/// logs a warning and returns 0.
	/// </summary>
	private static int UpdateServantConditionSpriteAnimation(LSHandler.FondForest fondForest, int addFond)
	{
		if (fondForest == null)
		{
			Debug.LogWarning("Mate Con FondLevel error");
			return 0;
		}
		int _fondLevel = DatatableManager.GetFondLevel(fondForest.iFond + addFond, fondForest.iMaxFond);
		return _fondLevel;
	}

	#region 이벤트용 메소드
	
	/// <summary>
	/// 대선 기간인지
	/// </summary>
	public static int CheckElectionPeriod()
	{
		LSHandler.ElectionSchedule condElecSched = LSHandler.Inst.GetFinalElectionSchedule();

		if (condElecSched.start <= LSHandler.Inst.serverTime
		   && LSHandler.Inst.serverTime < condElecSched.finish)
		{
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// 누적된 마일리지 점수 반환
	/// </summary>
	public static int GetCurrentMileageScore()
	{
		if (LSHandler.Inst.GetCurrentMileageSchedule() == null)
		{
			return 0;
		}
		else
		{
			return LSHandler.Inst.clientData.Mileage_AccumulateScore;
		}
	}
	#endregion
}
