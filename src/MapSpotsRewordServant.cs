/*
 * Shows one servant's EXP gain as a level readout and an animated gauge. setReward rebuilds the
 * level the servant had before the reward by subtracting the gained EXP from its total and looking
 * that up in the sorted dtServantEXP thresholds. It then starts updateGauge on a 0.02-second
 * repeat; each tick moves 0.5 EXP into the gauge and levels up when the gauge fills. isAnimation
 * is true while that repeat is scheduled, and setFinish cancels it and jumps to the level and EXP
 * stored on the servant. NextLVLabel's text doubles as the current level counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapSpotsRewordServant : MonoBehaviour
{
	[SerializeField]
	private	ServantThumbnail	ExploredServant;
	[SerializeField]
	private UIImageLabel		PrevLVLabel;	// 캐릭터 이전 수치
	[SerializeField]
	private	UIImageLabel		NextLVLabel;	// 캐릭터 이후 수치
	[SerializeField]
	private	UISlicedImageView	EXPGaugeImage;
	[SerializeField]
	private	Gauge				ServantEXPGauge;	// 캐릭터 EXP게이지
	[SerializeField]
	private UIImageLabel		EXPLabel;	// 캐릭터 EXP라벨
	[SerializeField]
	private UIImageView			MaxImage;

    float gainedEXP;

	public bool isAnimation
	{
		get
		{
			return IsInvoking("updateGauge");
		}
	}

	private long CardID;

	// Use this for initialization
	public void Start ()
	{
		CustomInit();
	}

	/// DATA BINDING
	void CustomInit()
	{
		EXPGaugeImage.backgroundColor	= new Color(1f, 208f / 255f, 74f / 255f, 1f);

		MaxImage.gameObject.SetActive(false);
		EXPLabel.gameObject.SetActive(true);
	}

	// 데이터가 들어올 때 초기화 설정
	public void setReward(LSHandler.Reward reward)
	{
		if(LSHandler.Inst.servants.ContainsKey(long.Parse(reward.values[0])) == true)
		{
			// CardID is kept for updateGauge and setFinish, which read the servant's stored level,
			// EXP, fusion and rarity.
			CardID = long.Parse(reward.values[0]);

			if(Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[long.Parse(reward.values[0])].idServant) == true)
			{
				ExploredServant.setData(LSHandler.Inst.servants[long.Parse(reward.values[0])].idServant,
									 								long.Parse(reward.values[0]) == LSHandler.Inst.user.uidLeader, false);
			}

			int				Prev_LV			= 1;
			int				Now_EXP			= 0;

			gainedEXP	= float.Parse(reward.values[1]);

			if(Datatable.Inst.dtServantEXP.Count > 0)
			{
				// The keys are levels sorted ascending; each entry's EXP is used as the total
				// needed to reach that level.
				List<int>	sortDtMonster	= new List<int>(Datatable.Inst.dtServantEXP.Keys);
				sortDtMonster.Sort(delegate(int x, int y)
				{
					if (x < y) return -1;
					else if (x > y) return 1;
					else return 0;
				});

				// EXP before the reward, e.g. a total of 1200 with 300 gained gives 900.
				Now_EXP			= LSHandler.Inst.servants[long.Parse(reward.values[0])].iEXP - int.Parse(reward.values[1]);

				// With thresholds {1: 0, 2: 500, 3: 1000} and 900, level 3 is the first above it,
				// so Prev_LV is 2. Zero or negative EXP keeps level 1, and EXP at or past the top
				// threshold takes the top level.
				if(Now_EXP > 0 && Now_EXP < Datatable.Inst.dtServantEXP[sortDtMonster[sortDtMonster.Count-1]].EXP)
				{
					foreach(int key in sortDtMonster)
					{
						if (Datatable.Inst.dtServantEXP[key].EXP > Now_EXP)
						{
							Prev_LV = key - 1;

							break;
						}
					}
				}
				else if(Now_EXP >= Datatable.Inst.dtServantEXP[sortDtMonster[sortDtMonster.Count-1]].EXP)
				{
					Prev_LV = sortDtMonster[sortDtMonster.Count - 1];
				}

				PrevLVLabel.text = Prev_LV.ToString();
				NextLVLabel.text = Prev_LV.ToString();

				// The gauge shows progress inside the level: 900 - 500 = 400 out of 1000 - 500 =
				// 500, which the label prints as 80 %. Without a next level or any gain, the gauge
				// is drawn full with the MAX look.
				if(Prev_LV <= sortDtMonster[sortDtMonster.Count - 1] && Datatable.Inst.dtServantEXP.ContainsKey(Prev_LV + 1) && Datatable.Inst.dtServantEXP.ContainsKey(Prev_LV) && gainedEXP > 0)
				{
					ServantEXPGauge.currentValue	= Now_EXP - Datatable.Inst.dtServantEXP[Prev_LV].EXP;
					ServantEXPGauge.maxValue		= Datatable.Inst.dtServantEXP[Prev_LV + 1].EXP - Datatable.Inst.dtServantEXP[Prev_LV].EXP;
				}
				else // 최대 LV이 된 상태 LV = MAX 띄워주면 됨
				{
					ServantEXPGauge.currentValue = 1;
					ServantEXPGauge.maxValue	 = 1;

					setMaxLvUI();
				}

				EXPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} %", ServantEXPGauge.currentValue * 100 / ServantEXPGauge.maxValue);
				
				if(gainedEXP > 0)
				{
					InvokeRepeating("updateGauge", 0f, 0.02f);
				}
			}
		}
	}

	private void updateGauge()
	{
		// Ticks while the object is inactive do nothing, so the animation pauses rather than
		// stops.
		if(this.gameObject.activeInHierarchy == false)
		{
			return;
		}

		float	checkEXP = 0.5f;

		if(gainedEXP <= 0)
		{
			this.CancelInvoke("updateGauge");

			// A full gauge when the gain runs out means the last step reached a new level. The
			// level cap comes from the last dtServantLV row for the servant's rarity and fusion
			// count, and reaching it shows MAX.
			if(ServantEXPGauge.currentValue >= ServantEXPGauge.maxValue)
			{
			    _Datatable.ServantLV tempGetMaterialLevelUp = Datatable.Inst.dtServantLV.FindLast(delegate (_Datatable.ServantLV tempServantLV) { return tempServantLV.Rarity == Datatable.Inst.dtServant[LSHandler.Inst.servants[CardID].idServant].Card_Rarity && LSHandler.Inst.servants[CardID].iFusion == tempServantLV.ReqCard; });
				
				if(tempGetMaterialLevelUp != null)
			    {
			        // 4. 레벨 업 (연출 노출)
			        levelUP(LSHandler.Inst.servants[CardID].iLV == tempGetMaterialLevelUp.LevelMax);

                    if (LSHandler.Inst.servants[CardID].iLV >= tempGetMaterialLevelUp.LevelMax)
				    {
						setMaxLvUI();
					}
			    }
			    else
			    {
			        levelUP(false);
			    }
			}

			EXPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} %", (int)((Mathf.Round(ServantEXPGauge.currentValue) * 100) / ServantEXPGauge.maxValue));
		}
		else
		{
			// With EXP left, a full gauge either starts the next level or, when the table has no
			// level above the label, stops the animation at MAX with the remaining gain unused.
			if(ServantEXPGauge.currentValue < ServantEXPGauge.maxValue)
			{
				ServantEXPGauge.currentValue	+= checkEXP;
				
				gainedEXP						-= checkEXP;
			}
			else if(ServantEXPGauge.currentValue >= ServantEXPGauge.maxValue)
			{
				if(Datatable.Inst.dtServantEXP.ContainsKey(int.Parse(NextLVLabel.text) + 1))
				{
					levelUP(false);
				}
				else
				{
					this.CancelInvoke("updateGauge");

					setMaxLvUI();
				}
			}

			EXPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} %", (int)((ServantEXPGauge.currentValue * 100) / ServantEXPGauge.maxValue));
		}
	}

	public void setFinish()
	{
		this.CancelInvoke("updateGauge");

		// The final state is taken from the servant's stored level and EXP rather than from the
		// animated values.
		NextLVLabel.text = LSHandler.Inst.servants[CardID].iLV.ToString();

		bool setFinishYn = false;

		_Datatable.ServantLV totalGetData = Datatable.Inst.dtServantLV.FindLast(delegate (_Datatable.ServantLV tempServantLV) { return tempServantLV.Rarity == Datatable.Inst.dtServant[LSHandler.Inst.servants[CardID].idServant].Card_Rarity && LSHandler.Inst.servants[CardID].iFusion == tempServantLV.ReqCard; });

		if(totalGetData != null && LSHandler.Inst.servants[CardID].iLV >= totalGetData.LevelMax)
		{
			setFinishYn = true;

			setMaxLvUI();
		}

		// Capped servants and levels without a next table entry get a full 1/1 gauge.
		if(Datatable.Inst.dtServantEXP.ContainsKey(LSHandler.Inst.servants[CardID].iLV) && Datatable.Inst.dtServantEXP.ContainsKey(LSHandler.Inst.servants[CardID].iLV + 1) && setFinishYn == false)
		{
			ServantEXPGauge.maxValue		= Datatable.Inst.dtServantEXP[LSHandler.Inst.servants[CardID].iLV + 1].EXP - Datatable.Inst.dtServantEXP[LSHandler.Inst.servants[CardID].iLV].EXP;

			ServantEXPGauge.currentValue	= LSHandler.Inst.servants[CardID].iEXP - Datatable.Inst.dtServantEXP[LSHandler.Inst.servants[CardID].iLV].EXP;
		}
		else
		{
			ServantEXPGauge.maxValue		= 1;
			ServantEXPGauge.currentValue	= 1;
		}

		EXPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} %", (int)((ServantEXPGauge.currentValue * 100) / ServantEXPGauge.maxValue));
	}

	private void levelUP(bool isMaxLV = false)
	{
		// The label is the level counter: it is incremented and the gauge restarts at 0 with the
		// next level's span, or shows full when isMaxLV is set or the table ends.
		NextLVLabel.text = (int.Parse(NextLVLabel.text) + 1).ToString();

		if(Datatable.Inst.dtServantEXP.ContainsKey(int.Parse(NextLVLabel.text)) && Datatable.Inst.dtServantEXP.ContainsKey(int.Parse(NextLVLabel.text) + 1) && isMaxLV == false)
		{
			ServantEXPGauge.currentValue = 0;

			ServantEXPGauge.maxValue = Datatable.Inst.dtServantEXP[int.Parse(NextLVLabel.text) + 1].EXP - Datatable.Inst.dtServantEXP[int.Parse(NextLVLabel.text)].EXP;
		}
		else
		{
			ServantEXPGauge.currentValue = 1;

			ServantEXPGauge.maxValue = 1;
		}
	}

	private	void	setMaxLvUI()
	{
		// MAX look: a red bar and the MAX image in place of the percent label; CustomInit restores
		// the normal look at Start.
		EXPGaugeImage.backgroundColor = Color.red;

		MaxImage.gameObject.SetActive(true);
		EXPLabel.gameObject.SetActive(false);
	}
}
