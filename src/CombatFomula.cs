/*
 * Computes PvP combat numbers from actor stats and skill rows. Physical damage first rolls against
 * a hit chance, then subtracts the target's defense, reduced by penetration, from the skill's flat
 * attack plus the caster's scaled attack. Magical damage does the same subtraction with no roll.
 * Healing uses the magical attack part alone. Any result that lands is at least 1.
 */
using UnityEngine;
using static _Datatable;

public static class CombatFomula
{
	//명중률 Formula

	private static double Ph_Hit_Rate_Final(PVPActor caster, PVPActor target, PvPServantSkill _skill)
	{
		// Base chance plus caster hit minus target dodge plus the skill bonus, clamped to 0..0.99;
		// e.g. 0.8 + (0.1 − 0.05) + 0 gives 0.85.
		double hitRateFinal;
		hitRateFinal = PvPSetting.Inst.Ph_Hit_Rate_Base + (caster.Hit_Rate - target.Dg_Rate) + _skill.Skill_C_Hit_Rate;
		hitRateFinal = Mathf.Clamp((float)hitRateFinal, 0, 0.99f);
		return hitRateFinal;
	}
	
	private	static int Ph_Base_Damage(PVPActor caster, PvPServantSkill _skill)
	{
		int damage = _skill.Ph_Skill_Atk + (int)((float)caster.Ph_Atk * _skill.Ph_Atk_Coeff);
		damage = Mathf.Max(1, damage);
		return damage;
	}

	private static int Ph_Base_Damage_Reduction(PVPActor target, PvPServantSkill _skill)
	{
		// Penetration scales defense down; e.g. defense 80 with 0.25 gives 60. A penetration above
		// 1 would go negative, so it is clamped to 0.
		int damageReduction = (int)((float)target.Ph_Def * (1 - _skill.Ph_Pen));
		damageReduction = Mathf.Max(0, damageReduction); 
		return damageReduction;

	}
	
	//물리 피해 Formula
	public static int Physical_Damge(PVPActor caster, PVPActor target, PvPServantSkill _skill)
	{
		int damage = 0;
		// A miss returns 0, the only way this method yields less than 1. On a hit, e.g. skill 10 +
		// 100 × 1.5 = 160, minus a reduction of 60, gives 100.
		float hitRateFinal = (float)Ph_Hit_Rate_Final(caster, target, _skill);
		// have to dodge or not
		if (Random.value <= hitRateFinal)
		{
			damage = Ph_Base_Damage(caster, _skill) - Ph_Base_Damage_Reduction(target, _skill);
			damage = Mathf.Max(1, damage);
		}
		return damage;
	}
	
	private static int Mg_Base_Damage(PVPActor caster, PvPServantSkill _skill)
	{
		int damage = _skill.Mg_Skill_Atk + (int)((float)caster.Mg_Atk * _skill.Mg_Atk_Coeff);
		damage = Mathf.Max(1, damage);
		return damage;
	}

	private static int Mg_Base_Damage_Reduction(PVPActor target, PvPServantSkill _skill)
	{
		int damageReduction = (int)((float)target.Mg_Def * (1 - _skill.Mg_Pen));
		damageReduction = Mathf.Max(0, damageReduction);
		return damageReduction;
	}
	// 마법 피해 Formula
	public static int Magical_Damge(PVPActor caster, PVPActor target, PvPServantSkill _skill)
	{
		int damage = 0;
		damage = Mg_Base_Damage(caster, _skill) - Mg_Base_Damage_Reduction(target, _skill);
		damage = Mathf.Max(1, damage); 
		return damage;
	}

	//치유량 Formula
	public static int Heal_Damage(PVPActor caster, PvPServantSkill _skill)
	{
		int damage = _skill.Mg_Skill_Atk + (int)((float)caster.Mg_Atk * _skill.Mg_Atk_Coeff);
		damage = Mathf.Max(1, damage);
		return damage;
	}
}
