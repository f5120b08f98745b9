using UnityEngine;

/// <summary>
/// Sits on an animated object; the events of its animation clips carry one of these values to the
/// player script that plays the animation (its FireEvent).
/// </summary>
public class SSAnimationEventer : MonoBehaviour
{
	public enum EventType
	{
		Battle_ChangeTeamServantTexture,
		Battle_EnemyAttack,
		Battle_EnemyAttackDown,
		Battle_EnemyDamageDown_AlpahBlinkEnd,
		Battle_EnemyDamageDown_AlpahBlinkStart,
		Battle_EnemyHPDecrease,
		Battle_Particle_EnemyAttackBuff,
		Battle_Particle_EnemyIdle,
		Battle_Particle_EnemyType,
		Battle_Particle_ServantAttack,
		Battle_Particle_ServantAttackBuff1,
		Battle_Particle_ServantAttackBuff2,
		Battle_Particle_ServantAttackBuff3,
		Battle_Particle_ServantSkillType,
		Battle_PlayEffect_AppearEnemyFace,
		Battle_PlayEffect_AppearServant1,
		Battle_PlayEffect_AppearServant2,
		Battle_PlayEffect_AppearServant3,
		Battle_PlayEffect_AppearServantFace1,
		Battle_PlayEffect_AppearServantFace2,
		Battle_PlayEffect_AppearServantFace3,
		Battle_PlayEffect_Damage,
		Battle_PlayEffect_EnemyAttack,
		Battle_PlayEffect_EnemyDie,
		Battle_PlayEffect_IntroCutOff,
		Battle_PlayEffect_IntroEmblem,
		Battle_PlayEffect_IntroEnemyOut,
		Battle_PlayEffect_IntroEnemyType,
		Battle_PlayEffect_Lose,
		Battle_PlayEffect_Skill,
		Battle_PlayEffect_SkillDamageDown,
		Battle_PlayEffect_SkillHealing,
		Battle_PlayEffect_UserAttack,
		Battle_PlayEffect_UserAttackBuff,
		Battle_PlayEffect_UserDie,
		Battle_PlayEffect_Win,
		Battle_PlayVoice_Attack,
		Battle_PlayVoice_Lose,
		Battle_PlayVoice_Shot,
		Battle_PlayVoice_Skill,
		Battle_PlayVoice_Win,
		Battle_ServantAttack1,
		Battle_ServantAttack2,
		Battle_ServantAttack3,
		Battle_ServantAttackSum,
		Battle_ServantAttackUp1,
		Battle_ServantAttackUp2,
		Battle_ServantAttackUp3,
		Battle_ServantSkillHealSum,
		Battle_ShowHpBar,
		Battle_Skip_Full,
		Battle_UserHPDecrease,
		Battle_UserHPIncrease,
		CardGet_Play_Vibrate,
		CardGet_Play_Voice,
		CardGet_Show_Caption,
		CardGet_Show_StarClass,
		FondForest_Show_Reward,
		Fusion_Show_Result,
		Lesson_Play_GetAnimation,
		Pvp_Reward_CardShow,
		SNS_Show_Brag_Button,
		Shop_CardShop_WhiteOut,
		Shop_Ticket_Update
	}

	// A clip's event on this object, carried to the player script above it.
	private void FireEvent(EventType eventType)
	{
		transform.parent.gameObject.SendMessageUpwards("FireEvent", eventType);
	}

	// A battle clip's event on this animator, carried to the battle above it.
	private void FireAnimationEvent(EventType eventType)
	{
		transform.parent.gameObject.SendMessageUpwards("FireAnimationEvent", eventType);
	}
}
