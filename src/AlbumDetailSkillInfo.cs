/*
 * Fills a skill panel for a servant ID as at level 1. It sets the skill name and a description
 * built from the level-1 effect, then shows the grade-1 skill-up cost found through a four-step
 * fallback lookup. If the servant or its skill is missing, nothing is written and the labels keep
 * whatever they held before.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AlbumDetailSkillInfo : MonoBehaviour {

	#region
	[SerializeField] UILabel SkillNameLabel;
	[SerializeField] UIImageLabel currentLVLabel;
	[SerializeField] UILabel SkillDescriptionLabel;
	[SerializeField] ItemThumbnail itemThumbnail;
	[SerializeField] UIImageLabel GoldLabel;
	[SerializeField] UILabel ItemNameILabel;

	#endregion

	public void setData(int servantID)
	{
		if (Datatable.Inst.dtServant.ContainsKey(servantID) &&
		    Datatable.Inst.dtServantSkill.ContainsKey(Datatable.Inst.dtServant[servantID].Skill)) 
		{
			SkillNameLabel.text = Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Name;

			currentLVLabel.text = "1"; //( 처음 생성 이므로 현재는 1레벨!)

			List<double> skillEffect = new List<double> ();
			skillEffect.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Effect_LV_1);
			skillEffect.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Effect_LV_2);
			skillEffect.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Effect_LV_3);
			skillEffect.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Effect_LV_4);
			skillEffect.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Effect_LV_5);

			// Script is a format string whose {0} receives the level-1 effect times ScriptParamWt.
			// For example, 0.05 × 100 gives 5.
			SkillDescriptionLabel.text = string.Format(
				Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].Script,
				skillEffect [0] * Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[servantID].Skill].ScriptParamWt
				);

			// Cost rows are tried in order: matching attribute and skill, any attribute (-1) with
			// the skill, the attribute with any skill (-1), then both -1.
			_Datatable.SkillUpCost jsCost = Datatable.Inst.dtSkillUpCost.Find (obj
				=> ( obj.Attribute == Datatable.Inst.dtServant[servantID].Attribute &&
				    obj.SkillGrade == 1 && 
				    obj.SkillID == Datatable.Inst.dtServant[servantID].Skill));
			if (jsCost == null)
			{
				jsCost = Datatable.Inst.dtSkillUpCost.Find (obj
					=> ( obj.Attribute == -1 &&
					    obj.SkillGrade == 1 && 
					    obj.SkillID == Datatable.Inst.dtServant[servantID].Skill));
			}

			if(jsCost == null)
			{
				jsCost = Datatable.Inst.dtSkillUpCost.Find (obj
				                                            => ( obj.Attribute == Datatable.Inst.dtServant[servantID].Attribute &&
				    obj.SkillGrade == 1 && 
				    obj.SkillID == -1));
			}

			if (jsCost == null)
			{
				jsCost = Datatable.Inst.dtSkillUpCost.Find (obj
				                                            => ( obj.Attribute == -1 &&
				    obj.SkillGrade == 1 && 
				    obj.SkillID == -1));
			}

			// If no row matches, the item and gold labels keep their earlier values. The item is
			// shown only if it exists in dtItem, but gold is set whenever a row is found.
			if (jsCost != null)
			{
				if ( Datatable.Inst.dtItem.ContainsKey (jsCost.Cost_Item) ) {
					itemThumbnail.SetData (jsCost.Cost_Item);
					ItemNameILabel.text = Datatable.Inst.dtItem [jsCost.Cost_Item].Name;
				}
				GoldLabel.text = jsCost.Cost_Gold.ToString ();

			}
				
		}
	}

}
