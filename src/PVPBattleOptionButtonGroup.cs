/*
 * Runs the speed and pause buttons of a PVP battle. Start restores fast mode from client data and
 * pause from the battle logic. Fast mode is saved to client data on every change. The active
 * control is drawn at full scale and an inactive one at 0.8.
 */
using UnityEngine;

public class PVPBattleOptionButtonGroup : MonoBehaviour
{
	[SerializeField]
	private GameObject m_SpeedGourp;

	[SerializeField]
	private STButton m_FastButton;

	[SerializeField]
	private STButton m_NormalButton;

	[SerializeField]
	private STButton m_PauseButon;

	private bool m_bPause;

	private void Start()
	{
		SetFastMode(LSHandler.Inst.clientData.PVP_Fast_Mode);
		SetPause(LSSceneLogicSingle<BattlePVPLogic>.mThis.IsPause);
	}

	private void SetPause(bool IsPause)
	{
		// Full scale when paused, 0.8 while running.
		m_PauseButon.transform.localScale = Vector3.one * ((!IsPause) ? 0.8f : 1f);
		LSSceneLogicSingle<BattlePVPLogic>.mThis.IsPause = IsPause;
	}

	private void SetFastMode(bool fastMode)
	{
		m_SpeedGourp.transform.localScale = Vector3.one * ((!fastMode) ? 0.8f : 1f);
		// Only the button for the current mode is visible; tapping it switches to the other mode.
		m_FastButton.gameObject.SetActive(fastMode);
		m_NormalButton.gameObject.SetActive(!fastMode);
		LSHandler.Inst.clientData.PVP_Fast_Mode = fastMode;
		// Saves on every call, including the one in Start.
		LSHandler.Inst.doClientDataSet(null);
	}

	public void OnClick_FastButton()
	{
		SetFastMode(false);
	}

	public void OnClick_NormalButton()
	{
		SetFastMode(true);
	}

	public void OnClick_PauseButton()
	{
		bool IsPause = !LSSceneLogicSingle<BattlePVPLogic>.mThis.IsPause;
		SetPause(IsPause);
	}
}
