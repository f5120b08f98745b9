/*
 * Holds the inspector-assigned PVP special skill buttons and hands one out by list position, along
 * with a tween animator reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class PvpButtonCanvas : MonoSingle<PvpButtonCanvas>
{
	[SerializeField]
	List<PvpSpecialSkillButton> m_PvpButtons;

	[SerializeField]
	public TweenUIAnimator m_TweenAnimator;

	public PvpSpecialSkillButton GetIndexButton(int index) { return m_PvpButtons[index]; }
}
