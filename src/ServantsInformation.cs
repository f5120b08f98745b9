/*
 * Fills one servant entry in a list UI: name, level, EXP gauge, HP and attack, fusion count, squad
 * and alliance tags, state badges, and skill text and icon. There are two render paths: one reads
 * a live LSHandler.Servant directly, the other reads a ServantsInfo snapshot kept in _data.
 * AddServantData builds a fusion preview. It copies _data, recomputes level, EXP, stats, fusion
 * and skill level as if the listed material cards were consumed, and renders the copy without
 * changing _data. Tag and badge slots are filled from index 0 upward and leftover slots are
 * hidden, while raid alliance team mode suppresses several of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 서번트 및 동료 정보가 표기되는 단위 UI 입니다.
/// </summary>
public class ServantsInformation : MonoBehaviour {
	#region Components
	[SerializeField]
	private UILabel ServantNameLabel;

	/// <summary>
	/// Badge slots for the exploring and locked states, filled in that order.
	/// </summary>
	[SerializeField]
	private List<UIImageView> StateImageList;

	/// <summary>
	/// Slots for the alliance tag followed by team tags; each render hides any slot it does not
	/// fill.
	/// </summary>
	[SerializeField]
	private List<UIImageView> TagImageList;

	[SerializeField]
	private UIImageView LVImage;

	[SerializeField]
	private UIImageLabel LVLabel;

	[SerializeField]
	private UIImageLabel MAXLVLabel;

	[SerializeField]
	private Gauge EXPGauge;

	[SerializeField]
	private UISlicedImageView EXPGaugeImage;

	[SerializeField]
	private UIImageView MaxImage;

	[SerializeField]
	private UIImageLabel EXPPercentLabel;

	[SerializeField]
	private UIImageLabel ServantFusionTimesLabel;

	[SerializeField]
	private UIImageLabel HPLabel;

	[SerializeField]
	private UIImageLabel AKLabel;

	[SerializeField]
	private UILabel SkillLabel;

    [SerializeField]
    private UIImageView SkillTypeImage;

    [SerializeField]
    private UIImageView raidAllianceIcon;

    [SerializeField]
    private UIImageView raidBuffMultipleIcon;
    #endregion

    /// <summary>
    /// Type ID of the card last rendered through the snapshot path, or 0 when the card is not in
    /// LSHandler.Inst.servants; feeds the raid buff check.
    /// </summary>
    int servantTypeId;
	#region Public Methods
	/// <summary>
	/// Snapshot set by setData or SetData; AddServantData previews on a copy of it and falls back
	/// to re-rendering it.
	/// </summary>
	ServantsInfo _data;

	/// <summary>
	/// Label colors: red marks a stat whose multiplier is above 1.
	/// </summary>
	static Color redColor = Color.red;
	static Color blackColor = Color.black;

	/// <summary>
	/// Replaces the snapshot and renders it through the ServantsInfo path.
	/// </summary>
	public void setData ( ServantsInfo data ) {
		_data = data;
		UpdateData ( _data );
	}

    /// <summary>
    /// Keeps a snapshot for later previews but renders from the live servant object itself.
    /// </summary>
    public void SetData(LSHandler.Servant servant) {
        _data = new ServantsInfo(servant);
        UpdateData(servant);
    }

	public void AddServantData ( List<long> addData ) {

		// With no materials, no snapshot, or a card no longer in the store, the unchanged snapshot
		// is shown again.
		if ( addData.Count <= 0 || _data == null || !LSHandler.Inst.servants.ContainsKey ( _data.cardID ) ) {
			setData ( _data );
			return;
		}

		// Totals start from the stored card's live EXP, fusion and skill level, not from the
		// snapshot.
		LSHandler.Servant origin = LSHandler.Inst.servants [ _data.cardID ];
		int iEXP = origin.iEXP;
		int iFusion = origin.iFusion;
		int iSkillLV = origin.iSkillLV;
		
		for ( int i = 0; i < addData.Count; i++ ) {
			if ( ! LSHandler.Inst.servants.ContainsKey ( addData [ i ] ) ) {
				continue;
			}

			LSHandler.Servant tempServant = LSHandler.Inst.servants [ addData [ i ] ];
			// Material rules: EXPJoker always counts; FusionJoker4 counts only for a rarity 4
			// target of the same attribute; FusionLesser counts only for a target of equal rarity.
			// Any other material must share the target's servantTypeID. Rejected or unknown
			// materials add nothing.
			switch ( tempServant.type ) {
				case (int)ServantType.EXPJoker:
					break;
				case (int)ServantType.FusionJoker4:
					if ( origin.rarity != 4 || origin.attribute != tempServant.attribute ) {
						continue;
					}
					break;
				case (int)ServantType.FusionLesser:
					if ( origin.rarity != tempServant.rarity ) {
						continue;
					}
					break;
				default:
					if ( origin.servantTypeID != tempServant.servantTypeID ) {
						continue;
					}
					break;
			}

			// Each material gives its own EXP plus its base EXP, boosted while the buff is active.
			// E.g. baseServantExp 100 with a table value of 0.5 adds RoundToInt(50) + 100 = 150 on
			// top of its iEXP.
			iEXP += tempServant.iEXP;
			if(CheckFusionExpBuff())
			{				
				iEXP += Mathf.RoundToInt((float)tempServant.baseServantExp * (float)Datatable.Inst.dtMateReward[27].Value) + tempServant.baseServantExp;
			}
			else
			{
				iEXP += tempServant.baseServantExp;
			}
				
			// The preview keeps the highest skill level among the target and accepted materials.
			if ( tempServant.iSkillLV > iSkillLV ) {
				iSkillLV = tempServant.iSkillLV;
			}
			// Fusion counts add up but are capped, e.g. 2 + 3 with maxFusion 4 gives 4; EXPJoker
			// materials never add fusion.
			if ( tempServant.type != (int)ServantType.EXPJoker ) {
				iFusion = Mathf.Min (
					iFusion + tempServant.iFusion,
					origin.maxFusion
				);
			}
		}
		ServantsInfo temp = ServantsInfo.CopyTo(_data);
		// The level from total EXP is capped by the max level for the new fusion count. At the
		// cap, the EXP pair becomes 1/1 so the gauge shows full; otherwise progress is measured
		// from the start of the level.
		temp.maxLV = DatatableManager.GetServantMaxLevel(origin.idServant, iFusion);
		temp.LV = Mathf.Min((int)temp.maxLV, DatatableManager.GetServantLevelByExp(iEXP));
		if( temp.LV == temp.maxLV) {
			temp.maxEXP = temp.currentEXP = 1;
		} else {
			temp.maxEXP = DatatableManager.GetServantRequiredExpByLevel((int)temp.LV);
			temp.currentEXP = iEXP - DatatableManager.GetServantExpByLevel((int)temp.LV);
		}
		temp.currentFusion = iFusion;
		
		// Stats are recomputed for the preview level, then multiplied, with the multiplier forced
		// to 1 in raid alliance mode. E.g. base HP 1200 with hpMultipleValue 2 shows 2400 in red.
		temp.HP = DatatableManager.GetServantHP(temp.ServantID, (int)temp.LV);
		temp.AK = DatatableManager.GetServantATK(temp.ServantID, (int)temp.LV);
        if (LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
        {
            temp.AkMultipleValue = origin.atkMultipleValue; 
            temp.HpMultipleValue = origin.hpMultipleValue;
        }
        else
        {
            temp.AkMultipleValue = 1;
            temp.HpMultipleValue = 1; 
        }
        temp.AK *= temp.AkMultipleValue;
        temp.HP *= temp.HpMultipleValue;
		temp.SkillLV = iSkillLV;
        temp.skillType = DatatableManager.GetServantSkillEffectDisplayTypeByID(origin.servantTypeID);

		UpdateData ( temp );
	}

	/// <summary>
	/// True only when the effect tied to the dtMateReward entry at key 27 is present and the server
	/// time is still before its iFinish.
	/// </summary>
	bool CheckFusionExpBuff() {
		if( LSHandler.Inst.effects.ContainsKey( Datatable.Inst.dtMateReward[27].Effect_ID) 
			&& LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[27].Effect_ID].iFinish ) {
			return true;
		}
		return false;
	}
	#endregion

	#region Private Methods
	//서번트 UI 표기는 출정팀 정보의 서번트 UI 표기 업데이트할때만 사용한다.
	private void UpdateData ( LSHandler.Servant servant ) {
		// Every value comes straight from the live servant, so this path ignores _data.
		ServantNameLabel.text = servant.name;

		LVLabel.text = servant.iLV.ToString ();
		MAXLVLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "/ {0}", servant.maxLevel );
		if ( servant.iLV >= servant.maxLevel ) {
			LVImage.SetTk2dImage ( "list_servantlvmax" );
		} else {
			LVImage.SetTk2dImage ( "list_servantlv" );
		}


		// The gauge shows full with MaxImage at or above the level cap, or when the level's
		// required EXP is negative. Otherwise the percent uses integer division, e.g. 45 * 100 /
		// 150 = 30%.
		if ( servant.iLV >= servant.maxLevel || servant.currentLevelMaxExp < 0 ) {
			EXPGauge.SetValue ( 1, 1 );
			EXPPercentLabel.gameObject.SetActive ( false );
			MaxImage.gameObject.SetActive ( true );
			EXPGaugeImage.backgroundColor = new Color ( 1f, 0f, 0f, 1f );

		} else {
			EXPGauge.SetValue ( servant.currentLevelExp, servant.currentLevelMaxExp );
			EXPPercentLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0}%", servant.currentLevelExp * 100 / servant.currentLevelMaxExp );
			EXPPercentLabel.gameObject.SetActive ( true );
			MaxImage.gameObject.SetActive ( false );
			EXPGaugeImage.backgroundColor = new Color ( 1f, 208f / 255f, 74f / 255f, 1f );
		}

		// Outside raid alliance mode the multiplied stats are shown, in red when the multiplier
		// exceeds 1; in raid alliance mode the plain values are shown in black.
		if(LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
		{
			HPLabel.text = servant.multipleHP.ToString();
			HPLabel.fontColor = servant.hpMultipleValue > 1 ? redColor : blackColor;
		}
		else
		{
			HPLabel.text = servant.hp.ToString();
			HPLabel.fontColor = blackColor;
		}
		
		if(LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
		{
			AKLabel.text = servant.multipleATK.ToString();
			AKLabel.fontColor = servant.atkMultipleValue > 1 ? redColor : blackColor;
		}
		else
		{
			AKLabel.text = servant.atk.ToString();
			AKLabel.fontColor = blackColor;
		}
		
		ServantFusionTimesLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0} / {1}", servant.iFusion, servant.maxFusion );

		// The fusion label background turns red once the count reaches its cap.
		if ( servant.iFusion >= servant.maxFusion ) {
			ServantFusionTimesLabel.backgroundColor = new Color ( 1f, 0f, 0f, 1f );
		} else {
			ServantFusionTimesLabel.backgroundColor = new Color ( 0f, 0f, 0f, 1f );
		}

		// index is the next free tag slot; maxSquadNum limits both scans to the first three
		// groups.
		int index = 0, maxSquadNum = 3;

		// Starts from allianceNumber; when positive, it is replaced by the 1-based number of the
		// last of the first three alliance groups holding the card, and left as is if none does.
		int squadNo = servant.allianceNumber;

		if ( squadNo > 0 ) {
			for ( int w = 0; w < maxSquadNum; w++ ) {
				if ( w >= LSHandler.Inst.clientData.alliance.Count ) {
					break;
				}
				for ( int i = 0; i < LSHandler.Inst.clientData.alliance[ w ].Count; i++ ) {
					if ( i >= LSHandler.Inst.clientData.alliance[ w ].Count ) {
						break;
					}
					for ( int j = 0; j < LSHandler.Inst.clientData.alliance[ w ][ i ].Length; j++ ) {
						if ( j >= LSHandler.Inst.clientData.alliance[ w ][ i ].Length ) {
							break;
						}
						if ( LSHandler.Inst.clientData.alliance[ w ][ i ][ j ] == servant.uidServant ) {
							squadNo = w + 1;
						}
					}
				}
			}
		}
		// The alliance tag, when present, always takes the first slot.
		if ( squadNo > 0 && TagImageList.Count > index ) {
			TagImageList [ index ].gameObject.SetActive ( true );
			TagImageList [ index ].SetTk2dImage ( LSUIHandler.Inst.StringBuilderAppendFormat ( "label_alliance_{0}", squadNo ) );
			index++;
		}

		// One team tag is added per squad among the first three that holds the card; slot entries
		// missing from the servant store are skipped.
		for ( int i = 0; i < maxSquadNum; i++ ) {
			if ( i < LSHandler.Inst.clientData.squads.Count ) {
				for ( int j = 0; j < LSHandler.Inst.clientData.squads [ i ].Length; j++ ) {
					if ( !LSHandler.Inst.servants.ContainsKey ( LSHandler.Inst.clientData.squads [ i ] [ j ] ) ) {
						continue;
					}
					if ( LSHandler.Inst.clientData.squads [ i ] [ j ] == servant.uidServant ) {
						squadNo = i + 1;

						if ( squadNo > 0 && TagImageList.Count > index ) {
							TagImageList [ index ].gameObject.SetActive ( true );
							TagImageList [ index ].SetTk2dImage ( LSUIHandler.Inst.StringBuilderAppendFormat ( "label_icon_{0}", squadNo ) );
							index++;
						}
					}
				}
			}
		}

		for ( int i = index; i < TagImageList.Count; i++ ) {
			TagImageList [ i ].gameObject.SetActive ( false );
		}

		// count is the next free badge slot: exploring comes first, then locked.
		int count = 0;
		if ( servant.isExploring && StateImageList.Count > count ) {
			StateImageList [ count ].gameObject.SetActive ( true );
			StateImageList [ count ].SetTk2dImage ( "label_explore" );
			count++;
		}

		if ( servant.isLock && StateImageList.Count > count ) {
			StateImageList [ count ].gameObject.SetActive ( true );
			StateImageList [ count ].SetTk2dImage ( "label_lock" );
			count++;
		}

		//다음 스테이트로 이미지 초기화 시킨다.
		for ( int i = count; i < StateImageList.Count; i++ ) {
			StateImageList [ i ].gameObject.SetActive ( false );
		}

		// Skill text appears only when the servant has a skill; otherwise the label is cleared.
		if(servant.isExistSkill) {
			SkillLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0}(Lv.{1})", servant.skillName, servant.iSkillLV );
		} else {
			SkillLabel.text = string.Empty;
		}
        // Four skill effect types map to icons; any other value hides the icon.
        switch ((ServantSkillType)servant.skillEffectDisplayType)
        {
            case ServantSkillType.AttackUP:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_attack");
                break;
            case ServantSkillType.Heal:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_heal");
                break;
            case ServantSkillType.ReduceDamage:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_damagedown");
                break;
				case ServantSkillType.ChangeAttribute:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_cgabge");
                break;
            default:
                SkillTypeImage.gameObject.SetActive(false);
                break;
            }
	}

	//아래는 서버데이터로 UI 표기가 이루어진다.
	private void UpdateData ( ServantsInfo data ) {
        // index tracks the next free tag slot and count the next free badge slot.
        int index = 0;
        int maxSquadNum = 3;
        int squadNo = 0;
        int count = 0;
        bool isTrue = true;

		ServantNameLabel.text = data.servantName;
		servantTypeId = LSHandler.Inst.servants.ContainsKey(data.cardID) ? LSHandler.Inst.servants[data.cardID].servantTypeID : 0;
       
        // The raid buff icon is shown only in raid alliance mode for a card that passes
        // checkRaidBuffServant; every other case hides it, and a missing icon reference is
        // skipped.
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE && LSUIHandler.Inst.checkRaidBuffServant(servantTypeId))
        {
            if(raidBuffMultipleIcon != null)
            {
                raidBuffMultipleIcon.gameObject.SetActive(true);
            }
        }
        else if(LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
        {
            if (raidBuffMultipleIcon != null)
            {
                raidBuffMultipleIcon.gameObject.SetActive(false);
            }
        }
        else if (raidBuffMultipleIcon != null)
        {
            raidBuffMultipleIcon.gameObject.SetActive(false);
        }

        LVLabel.text = data.LV.ToString();
		MAXLVLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "/ {0}", data.maxLV );
		if ( data.LV >= data.maxLV ) {
			LVImage.SetTk2dImage ( "list_servantlvmax" );
		} else {
			LVImage.SetTk2dImage ( "list_servantlv" );
		}

		// With the 1/1 pair stored at the level cap the percent reads 100, but the label is hidden
		// there and MaxImage shown instead. Below the cap, 30 of 60 gives 50%.
		EXPGauge.maxValue = data.maxEXP;
		EXPGauge.currentValue = data.currentEXP;
		EXPPercentLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0}%", data.currentEXP * 100 / data.maxEXP );
		EXPPercentLabel.gameObject.SetActive ( data.LV != data.maxLV );
		MaxImage.gameObject.SetActive ( data.LV == data.maxLV );

		if ( data.LV >= data.maxLV ) {
			EXPGaugeImage.backgroundColor = new Color ( 1f, 0f, 0f, 1f );
		} else {
			EXPGaugeImage.backgroundColor = new Color ( 1f, 208f / 255f, 74f / 255f, 1f );
		}

		// In raid alliance mode both stats are always black; elsewhere a multiplier above 1 turns
		// the label red.
		if(LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
			HPLabel.fontColor = data.HpMultipleValue > 1 ? redColor : blackColor;
		else
			HPLabel.fontColor = blackColor;

		// HP and AK texts use the snapshot values as stored, already multiplied where a multiplier
		// applies.
		HPLabel.text = data.HP.ToString();
		AKLabel.text = data.AK.ToString();
		
		
		if(LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
			AKLabel.fontColor = data.AkMultipleValue > 1 ? redColor : blackColor;
		else
			AKLabel.fontColor = blackColor;

		ServantFusionTimesLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0} / {1}", data.currentFusion, data.maxFusion );

		// The fusion label background turns red once currentFusion reaches maxFusion.
		if ( data.currentFusion >= data.maxFusion ) {
			ServantFusionTimesLabel.backgroundColor = new Color ( 1f, 0f, 0f, 1f );
		} else {
			ServantFusionTimesLabel.backgroundColor = new Color ( 0f, 0f, 0f, 1f );
		}

		// All tags are cleared first, so tags from a previous render never remain.
		for ( int i = 0; TagImageList.Count > i; i++ ) {
			TagImageList [ i ].gameObject.SetActive ( false );
		}

        
        /* 연합 정보 표기 */
        squadNo = data.numSquadInAlliance;

        // Raid alliance mode zeroes both values, so neither the alliance tag nor any team tag is
        // drawn.
        if (LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
        {
            squadNo = data.numSquadInAlliance;
            maxSquadNum = 3;
        }
        else
        {
            squadNo = 0;
            maxSquadNum = 0;
        }

        if (squadNo > 0 && TagImageList.Count > index) {
			TagImageList [ index ].gameObject.SetActive ( squadNo > 0 );
			TagImageList [ index ].SetTk2dImage ( LSUIHandler.Inst.StringBuilderAppendFormat ( "label_alliance_{0}", squadNo ) );
			index++;
		}
        /* 연합 정보 표기 END */

        for (int i = 0; i < maxSquadNum; i++)
        {
            // Adds one team tag per squad among the first three that holds this card, skipping
            // slot entries missing from the servant store.
            if (i < LSHandler.Inst.clientData.squads.Count)
            {
                for (int j = 0; j < LSHandler.Inst.clientData.squads[i].Length; j++)
                {
                    if (!LSHandler.Inst.servants.ContainsKey(LSHandler.Inst.clientData.squads[i][j]))
                    {
                        continue;
                    }
                    if (LSHandler.Inst.clientData.squads[i][j] == data.cardID)
                    {
                        squadNo = i + 1;

                        if (squadNo > 0 && TagImageList.Count > index)
                        {
                            TagImageList[index].gameObject.SetActive(true);
                            TagImageList[index].SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("label_icon_{0}", squadNo));
                            index++;

                            if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE)
                            {
                                TagImageList[index].gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        // Hides whatever tag slots were not filled above.
        for (int i = index; i < TagImageList.Count; i++) {
			TagImageList [ i ].gameObject.SetActive ( false );
		}

		// Badges are cleared before the explore and lock badges are placed.
		for ( int i = 0; i < StateImageList.Count; i++ ) {
			StateImageList [ i ].gameObject.SetActive ( false );
		}
		// action이 없으면 exploring 또는 lock 일 때만 표기한다.
       
        if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE)
        {
            // In raid alliance mode this icon follows checkRaidAllianceByCardId; outside it the
            // icon is hidden, and a missing reference is skipped.
            if(raidAllianceIcon != null)
            {
                raidAllianceIcon.gameObject.SetActive(LSHandler.Inst.checkRaidAllianceByCardId(data.cardID));
            }
        }
        else
        {
            if (raidAllianceIcon != null)
            {
                raidAllianceIcon.gameObject.SetActive(false);
            }
		}

		// In raid alliance mode the explore badge is hidden again, but count still advances, so
		// the lock badge lands in the next slot.
		if ( data.isExploring && StateImageList.Count > count ) {
			StateImageList [ count ].gameObject.SetActive ( data.isExploring == isTrue );
			StateImageList [ count ].SetTk2dImage ( "label_explore" );
            
            if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE)
            {
                StateImageList[count].gameObject.SetActive(false);
            }

            count++;
		}

		if ( data.bLock && StateImageList.Count > count ) {
			StateImageList [ count ].gameObject.SetActive ( data.bLock );
			StateImageList [ count ].SetTk2dImage ( "label_lock" );

            if (LSUIHandler.Inst.kindOfTeam == KindOfTeam.RAIDALLIANCE)
            {
                StateImageList[count].gameObject.SetActive(false);
            }

            count++;
		}

		/* 적용한 스킬 표시 */
		SkillLabel.text = string.Empty;
		// The skill name is resolved from the live card's idServant through dtServant.Skill into
		// dtServantSkill; any missing key leaves the label empty. The level comes from
		// data.SkillLV, so a fusion preview shows the merged skill level.
		if ( LSHandler.Inst.servants.ContainsKey(data.cardID) && Datatable.Inst.dtServant.ContainsKey ( LSHandler.Inst.servants[data.cardID].idServant ) 
				&& Datatable.Inst.dtServantSkill.ContainsKey ( Datatable.Inst.dtServant[ LSHandler.Inst.servants [ data.cardID ].idServant ].Skill ) ) {

			SkillLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ( "{0}(Lv.{1})",
				Datatable.Inst.dtServantSkill[ Datatable.Inst.dtServant[ LSHandler.Inst.servants [ data.cardID ].idServant ].Skill ].Name,
				data.SkillLV );
		}

        // Same icon mapping as the live path, keyed by the snapshot's skillType; unmatched values
        // hide the icon.
        switch (data.skillType)
        {
            case (int)ServantSkillType.AttackUP:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_attack");
                break;
            case (int)ServantSkillType.Heal:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_heal");
                break;
            case (int)ServantSkillType.ReduceDamage:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_damagedown");
                break;
			case (int)ServantSkillType.ChangeAttribute:
                SkillTypeImage.gameObject.SetActive(true);
                SkillTypeImage.SetTk2dImage("icon_cgabge");
                break;
            default:
                SkillTypeImage.gameObject.SetActive(false);
                break;
        }
	}
	#endregion
}
