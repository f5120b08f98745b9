/*
 * Turns one battle-log turn into display data for a turn panel. The constructor stores both HP
 * values and, based on the turn's type string, fills either attacker data or enemy damage.
 * Attacker data covers up to three servant hits and an optional skill. The text properties then
 * format those numbers for labels.
 */
using UnityEngine;

internal class BattleTurnInformation
{
	public bool userAttack;

	public int userSkillIndex;

	public ServantSkillType skillType;

	public bool isExistServant01;

	public bool isExistServant02;

	public bool isExistServant03;

	public int totalDamage;

	public int damage01;

	public int damage02;

	public int damage03;

	public int skillValue;

	public int reduceValue;

	public int userHP;

	public int enemyHP;

	public string totalDamageText
	{
		get
		{
			return this.totalDamage.ToString();
		}
	}

	public string damage01Text
	{
		get
		{
			// An absent slot yields an empty string, so its label stays blank; the other two slots
			// work the same way.
			return (!this.isExistServant01) ? string.Empty : this.damage01.ToString();
		}
	}

	public string damage02Text
	{
		get
		{
			return (!this.isExistServant02) ? string.Empty : this.damage02.ToString();
		}
	}

	public string damage03Text
	{
		get
		{
			return (!this.isExistServant03) ? string.Empty : this.damage03.ToString();
		}
	}

	public string skillValueText
	{
		get
		{
			// Only positive values get a "+": 5 gives "+5", 0 gives "0" and -3 gives "-3".
			return ((this.skillValue <= 0) ? string.Empty : "+") + this.skillValue.ToString();
		}
	}

	public string reduceValueText
	{
		get
		{
			return this.reduceValue.ToString();
		}
	}

	public BattleTurnInformation(LSHandler.Turn oneTurn, int _userHP, int _enemyHP)
	{
		this.userHP = _userHP;
		this.enemyHP = _enemyHP;
		// Any type other than "atk" or "dmg" leaves every field except the HP values at its
		// default, so userAttack is false and every damage is 0.
		switch (oneTurn.type)
		{
		case "atk":
			this.MakeUserTurnData(oneTurn);
			break;
		case "dmg":
			this.MakeEnemyTurnData(oneTurn);
			break;
		}
	}

	private void MakeUserTurnData(LSHandler.Turn oneTurn)
	{
		this.userAttack = true;
		this.totalDamage = Mathf.Abs(oneTurn.enhp);
		this.isExistServant01 = this.MakeServantData(oneTurn, 0, out this.damage01);
		this.isExistServant02 = this.MakeServantData(oneTurn, 1, out this.damage02);
		this.isExistServant03 = this.MakeServantData(oneTurn, 2, out this.damage03);
		// Stored negated, so a reduce of 30 becomes -30 in reduceValueText.
		this.reduceValue = -oneTurn.reduce;
	}

	private void MakeEnemyTurnData(LSHandler.Turn oneTurn)
	{
		this.userAttack = false;
		this.totalDamage = Mathf.Abs(oneTurn.hp);
		this.reduceValue = -oneTurn.reduce;
	}

	private bool MakeServantData(LSHandler.Turn oneTurn, int index, out int damage)
	{
		// A slot exists only when atks has more than index entries; with two entries, slots 0 and
		// 1 exist and slot 2 reports damage 0.
		bool attacked = oneTurn.atks.Count > index;
		if (attacked)
		{
			damage = oneTurn.atks[index].atk;
			if (Datatable.Inst.dtServantSkill.ContainsKey(oneTurn.atks[index].sid))
			{
				// Each slot whose sid is in the skill table overwrites userSkillIndex and
				// skillType, so the highest such slot wins. ReduceDamage and ChangeAttribute leave
				// skillValue as it was.
				this.userSkillIndex = index;
				int servantSkillEffectDisplayType = DatatableManager.GetServantSkillEffectDisplayType(Datatable.Inst.dtServantSkill[oneTurn.atks[index].sid].Effect_Type);
				switch (servantSkillEffectDisplayType)
				{
				case 1:
					this.skillType = ServantSkillType.AttackUP;
					this.skillValue = oneTurn.atks[index].skl;
					break;
				case 2:
					this.skillType = ServantSkillType.Heal;
					this.skillValue = oneTurn.atks[index].hp;
					break;
				case 3:
					this.skillType = ServantSkillType.ReduceDamage;
					break;
				case 4:
					this.skillType = ServantSkillType.ChangeAttribute;
					break;
				default:
					this.skillType = ServantSkillType.None;
					break;
				}
			}
		}
		else
		{
			damage = 0;
		}
		return attacked;
	}
}
