/*
 * Fills a panel for one owned servant card with its thumbnail, its skill name and a skill
 * description for a given level. It looks up the card in LSHandler, then the servant row, then the
 * skill row, and writes nothing further if any of these lookups fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillUPSkillInfo : MonoBehaviour {
    [SerializeField]
    ServantThumbnail servantThumbnail;

    [SerializeField]
    UILabel SkillNameLabel;

    [SerializeField]
    UILabel SkillDescriptionLabel;

    public void setData(int cardID, int skillLV, int maxSkillLV) {
        if (LSHandler.Inst.servants.ContainsKey (cardID)) {
            // The thumbnail is flagged as the leader when this card's id equals the user's leader
            // uid.
            servantThumbnail.setData (LSHandler.Inst.servants [cardID].idServant, LSHandler.Inst.user.uidLeader == cardID, false);

            if (Datatable.Inst.dtServant.ContainsKey (LSHandler.Inst.servants [cardID].idServant) &&
                Datatable.Inst.dtServantSkill.ContainsKey (Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill)) {
                SkillNameLabel.text = Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant[LSHandler.Inst.servants [cardID].idServant].Skill].Name;
                // The five per-level effects are gathered in order, so level n reads index n - 1.
                List<double> effectValues = new List<double> ();
                effectValues.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Effect_LV_1);
                effectValues.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Effect_LV_2);
                effectValues.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Effect_LV_3);
                effectValues.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Effect_LV_4);
                effectValues.Add (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Effect_LV_5);

                // Levels from 1 up to the smaller of 5 and maxSkillLV are described: at level 3,
                // Effect_LV_3 times ScriptParamWt fills the Script format. Level 0 or below leaves
                // the description unchanged.
                if (skillLV > 0 && skillLV <= effectValues.Count && skillLV <= maxSkillLV) {
                    SkillDescriptionLabel.text = string.Format (Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].Script,
                        effectValues [skillLV - 1] * Datatable.Inst.dtServantSkill [Datatable.Inst.dtServant [LSHandler.Inst.servants [cardID].idServant].Skill].ScriptParamWt);
                } else if (skillLV > maxSkillLV) {
                    SkillDescriptionLabel.text = DatatableManager.GetUIText (UIText.SKILLUP_MAXLV);
                }
            }
        }
    }
}
