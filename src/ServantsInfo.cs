/*
 * Builds a flat, display-ready snapshot of one servant card. The constructor copies raw values
 * from an LSHandler.Servant and fills name, attribute and rarity from Datatable. It derives the
 * level cap, fusion cap and in-level EXP progress from the level tables, then scans the client's
 * current squads and alliances for the card's placement. CopyTo duplicates every field into a new
 * instance.
 */
using System;

public class ServantsInfo {
	public enum CellType {
		Servant,
		Blank,
		BuyExploreSlot,
		SellServant
	}

	public int ServantID;
	public long cardID;
	public string servantName;
	public long LV;
	public long maxLV;
	public long maxEXP;
	public long currentEXP;
	public long HP;
	public int HpMultipleValue;
	public long AK;
	public int AkMultipleValue;
	public long SkillLV;
	public long Card_Rarity;
	public int Attribute;
	public long currentFusion;
	public long maxFusion;
	public bool isSelecting;
	public bool isExploring;
	public int numTeam;
	public int numAlliance;
	public int numSquadInAlliance;
	public bool bLock;
	public CellType cellType;
	public int skillType;

	public ServantsInfo () {
	}

	public ServantsInfo ( LSHandler.Servant card ) {
		ServantID = card.idServant;
		cardID = card.uidServant;

		servantName = Datatable.Inst.dtServant[ ServantID ].Name;

        // In raid alliance team mode the plain hp and atk are stored with multipliers fixed at 1.
        // Otherwise the already multiplied values and their multipliers are kept, and the UI uses
        // the multipliers to tint the stat labels.
        if (LSUIHandler.Inst.kindOfTeam != KindOfTeam.RAIDALLIANCE)
        {
            HP = card.multipleHP;
            HpMultipleValue = card.hpMultipleValue;
            AK = card.multipleATK;
            AkMultipleValue = card.atkMultipleValue;
        }
        else
        {
            HP = card.hp;
            HpMultipleValue = 1;
            AK = card.atk;
            AkMultipleValue = 1;
        }

        SkillLV = card.iSkillLV;
		Attribute = Datatable.Inst.dtServant[ ServantID ].Attribute;
		Card_Rarity = Datatable.Inst.dtServant[ ServantID ].Card_Rarity;

		// FindLast takes the last ServantLV row that matches both this rarity and the card's
		// current fusion count. Its LevelMax becomes the level cap; with no matching row, the
		// current level is used as the cap.
		_Datatable.ServantLV data = Datatable.Inst.dtServantLV.FindLast(delegate( _Datatable.ServantLV obj ) {
			return Card_Rarity == obj.Rarity && card.iFusion == obj.ReqCard;
		} );

		LV = card.iLV;

		if ( data != null ) {
			maxLV = data.LevelMax;
		} else {
			maxLV = LV;
		}

		currentFusion = card.iFusion;

		/*
			 * 서번트 타입 - MAX Fusion
			 *  - (펫: Type.3) 융합 안되는 펫
			 */
		if ( Datatable.Inst.dtServantType[ Datatable.Inst.dtServant[ ServantID ].typeID ].Type != (int)ServantType.EXPJoker ) {
			// For any type other than EXPJoker, the fusion cap is the ReqCard of the last
			// ServantLV row with this rarity, so table order decides it. EXPJoker cards get a
			// fixed cap of 1.
			_Datatable.ServantLV data2 = Datatable.Inst.dtServantLV.FindLast (
				 delegate( _Datatable.ServantLV obj ) {
					 return Card_Rarity == obj.Rarity;
				 }
			 );
			if ( data2 != null ) {
				maxFusion = data2.ReqCard;
			} else {
				maxFusion = currentFusion;
			}
		} else {
			maxFusion = 1;
		}

		// EXP rows hold running totals, so progress is measured inside the current level. E.g.
		// level 5 = 100, level 6 = 160, card EXP 130 gives maxEXP 60 and currentEXP 30. At the
		// cap, or with a missing row, both become 1, which renders as a full gauge.
		if ( Datatable.Inst.dtServantEXP.ContainsKey( card.iLV )
				&& Datatable.Inst.dtServantEXP.ContainsKey( card.iLV + 1 )
				&& LV != maxLV ) {
			maxEXP = Datatable.Inst.dtServantEXP[ card.iLV + 1 ].EXP - Datatable.Inst.dtServantEXP[ card.iLV ].EXP;
			currentEXP = card.iEXP - Datatable.Inst.dtServantEXP[ card.iLV ].EXP;
		} else {
			maxEXP = 1;
			currentEXP = 1;
		}
		if ( card.isExploring ) {
			isExploring = true;
		}

		// numTeam ends as the 1-based index of the last squad holding the card, or 0. The break
		// leaves only the inner foreach, so later squads still overwrite it.
		numTeam = 0;
		for ( int i = 0; i < LSUIHandler.Inst.clientData.currentSquads.Count; i++ ) {
			foreach ( var item in LSUIHandler.Inst.clientData.currentSquads[ i ] ) {
				if ( item == card.uidServant ) {
					numTeam = i + 1;
					break;
				}
			}
		}

		// Same scan over alliance, then squad, then slot. The break only leaves the slot loop, so
		// the last matching alliance and squad win; both are 1-based, and 0 means not placed.
		numAlliance = 0;
		numSquadInAlliance = 0;
		for ( int i = 0; i < LSUIHandler.Inst.clientData.currentAlliance.Count; i++ ) {
			for ( int j = 0; j < LSUIHandler.Inst.clientData.currentAlliance[ i ].Count; j++ ) {
				for ( int k = 0; k < LSUIHandler.Inst.clientData.currentAlliance[ i ][ j ].Length; k++ ) {

					if ( LSUIHandler.Inst.clientData.currentAlliance[ i ][ j ][ k ] == card.uidServant ) {
						numAlliance = i + 1;
						numSquadInAlliance = j + 1;
						break;
					}
				}
			}
		}

		bLock = LSHandler.Inst.isLockingServant( cardID );

        skillType = DatatableManager.GetServantSkillEffectDisplayTypeByID(ServantID);
	}

	/// <summary>
	/// Copies field by field into a new instance; a null argument yields a default-constructed
	/// ServantsInfo rather than null.
	/// </summary>
	public static ServantsInfo CopyTo ( ServantsInfo servantsInfo ) {
		ServantsInfo result = new ServantsInfo ();
		if ( servantsInfo != null ) {
			result.ServantID = servantsInfo.ServantID;
			result.cardID = servantsInfo.cardID;
			result.servantName = servantsInfo.servantName;
			result.LV = servantsInfo.LV;
			result.maxLV = servantsInfo.maxLV;
			result.maxEXP = servantsInfo.maxEXP;
			result.currentEXP = servantsInfo.currentEXP;
			result.HP = servantsInfo.HP;
			result.HpMultipleValue = servantsInfo.HpMultipleValue;
			result.AK = servantsInfo.AK;
			result.AkMultipleValue = servantsInfo.AkMultipleValue;
			result.SkillLV = servantsInfo.SkillLV;
			result.Card_Rarity = servantsInfo.Card_Rarity;
			result.Attribute = servantsInfo.Attribute;
			result.currentFusion = servantsInfo.currentFusion;
			result.maxFusion = servantsInfo.maxFusion;
			result.isSelecting = servantsInfo.isSelecting;
			result.isExploring = servantsInfo.isExploring;
			result.numTeam = servantsInfo.numTeam;
			result.numAlliance = servantsInfo.numAlliance;
			result.numSquadInAlliance = servantsInfo.numSquadInAlliance;
			result.bLock = servantsInfo.bLock;
			result.cellType = servantsInfo.cellType;
            result.skillType = servantsInfo.skillType;
		}
		return result;
	}
}
