/*
 * Fills the skill panel for one owned servant: skill name, current and max level, and a
 * description built from the table's format string and the current level's effect value. It also
 * shows the item and gold from the skill-up cost row whose grade equals the current level. That
 * row is searched in up to four passes, where -1 in the table acts as a wildcard for attribute or
 * skill id. Labels are written only when lookups succeed, so a failed lookup leaves the previous
 * values in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServantDetailSkillInfo : MonoBehaviour {
    [SerializeField]
    private UILabel SkillNameLabel;
    [SerializeField]
    private UIImageLabel currentLVLabel;
    [SerializeField]
    private UIImageLabel maxLVLabel;
    [SerializeField]
    private UILabel SkillDescriptionLabel;
    [SerializeField]
    private ItemThumbnail itemThumbnail;
    [SerializeField]
    private UIImageLabel GoldLabel;
    [SerializeField]
    private UILabel ItemNameILabel;
    

    /// <summary>
    /// cardID is a key of the owned servants map. The servant's table row and its skill row must
    /// both exist, or nothing changes.
    /// </summary>
    public void setData(long cardID)
    {
        if (LSHandler.Inst.servants.ContainsKey(cardID) && Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[cardID].idServant))
        {
            if (Datatable.Inst.dtServantSkill.ContainsKey(Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill))
            {
                SkillNameLabel.text = Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Name;
                currentLVLabel.text = LSHandler.Inst.servants[cardID].iSkillLV.ToString();
                maxLVLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("/ {0}", Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].MaxSkillLevel);

                // Holds the five per-level effect values, indexed by level - 1, so iSkillLV must
                // be 1 to 5 or the list index throws.
                List<double> SkillEffectLv = new List<double>();

                SkillEffectLv.Add(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Effect_LV_1);
                SkillEffectLv.Add(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Effect_LV_2);
                SkillEffectLv.Add(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Effect_LV_3);
                SkillEffectLv.Add(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Effect_LV_4);
                SkillEffectLv.Add(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Effect_LV_5);

                // Example: level 3 with Effect_LV_3 of 0.2 and ScriptParamWt of 100 passes 20 as
                // the format argument.
                SkillDescriptionLabel.text = string.Format(Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].Script, SkillEffectLv[LSHandler.Inst.servants[cardID].iSkillLV - 1] * Datatable.Inst.dtServantSkill[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill].ScriptParamWt);
                
                // The most specific match comes first, with attribute and skill id both exact;
                // every pass also requires SkillGrade to equal the current level, and Find returns
                // the first match or null.
                _Datatable.SkillUpCost data = Datatable.Inst.dtSkillUpCost.Find(
                    delegate(_Datatable.SkillUpCost obj)
                    {
                        return obj.Attribute == Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Attribute && obj.SkillGrade == LSHandler.Inst.servants[cardID].iSkillLV && obj.SkillID == Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill;
                    });

                if (data == null)
                {
                    // First fallback: any attribute (-1) with the exact skill.
                    data = Datatable.Inst.dtSkillUpCost.Find(
                        delegate(_Datatable.SkillUpCost obj)
                        {
                            return obj.Attribute == -1 && obj.SkillGrade == LSHandler.Inst.servants[cardID].iSkillLV && obj.SkillID == Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Skill;
                        });
                }

                if (data == null)
                {
                    // Second fallback: the exact attribute with any skill (-1).
                    data = Datatable.Inst.dtSkillUpCost.Find(
                        delegate(_Datatable.SkillUpCost obj)
                        {
                            return obj.Attribute == Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Attribute && obj.SkillGrade == LSHandler.Inst.servants[cardID].iSkillLV && obj.SkillID == -1;
                        });
                }

                if (data == null)
                {
                    // Last fallback: both fields are wildcards.
                    data = Datatable.Inst.dtSkillUpCost.Find(
                        delegate(_Datatable.SkillUpCost obj)
                        {
                            return obj.Attribute == -1 && obj.SkillGrade == LSHandler.Inst.servants[cardID].iSkillLV && obj.SkillID == -1;
                        });
                }

                if (data != null)
                {
                    // Gold is shown even when the item id is missing from the item table; in that
                    // case the item thumbnail and name keep their old values.
                    if (Datatable.Inst.dtItem.ContainsKey(data.Cost_Item))
                    {
                        itemThumbnail.SetData(data.Cost_Item);
                        ItemNameILabel.text = Datatable.Inst.dtItem[data.Cost_Item].Name;
                    }
                    GoldLabel.text = data.Cost_Gold.ToString();
                }
            }

            
        }
    }
}
