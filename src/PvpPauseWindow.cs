/*
 * Pause popup that starts hidden after the base Awake. Resume hides it and unpauses the PVP
 * battle. Give-up asks for confirmation first; on OK it unpauses, ends the battle as GiveUp, and
 * hides the window.
 */
using UnityEngine;

public class PvpPauseWindow : MonoSingle<PvpPauseWindow>
{
    protected override void Awake()
    {
        base.Awake();
        this.gameObject.SetActive(false);        
    }

    public void OnClick_Resume()
    {
        this.gameObject.SetActive(false);
        LSSceneLogicSingle<BattlePVPLogic>.mThis.IsPause = false;
    }

    public void OnClick_Giveup()
    {
        string confirmMsg = DatatableManager.GetUIText(UIText.PVP_GIVE_UP_CONFIRM);
        PVPConfirmWindow.Show_OK_CANCEL(confirmMsg, () =>
        {
            LSSceneLogicSingle<BattlePVPLogic>.mThis.IsPause = false;

            LSSceneLogicSingle<BattlePVPLogic>.mThis.SetBattleEnd(BattlePVPLogic.BattleEndType.GiveUp);
            this.gameObject.SetActive(false);
        });
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }
}
