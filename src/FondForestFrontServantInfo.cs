/*
 * Shows a servant's ATK or HP multiplier icon, rarity stars and voice icon, and ResetServantInfo
 * hides the whole panel.
 */
using UnityEngine;

public class FondForestFrontServantInfo : MonoBehaviour
{
    [SerializeField] private UIImageView _ratioIconImageView;
    [SerializeField] private UIImageView _rarityImageView;
    [SerializeField] private UIImageView _voiceIconImageView;

    public void ResetServantInfo()
    {
        gameObject.SetActive(false);
    }

    public void SetServantInfo(int idServant)
    {
        gameObject.SetActive(true);

        SetRatioIcon(idServant);
        SetRarity(idServant);
        SetVoiceIcon(idServant);
    }

    /// <summary>
    /// ATK takes precedence over HP: ATK 2 shows "icon_2x"; ATK 1 with HP 3 shows "icon_3y"; if
    /// neither is above 1, the icon is hidden.
    /// </summary>
    private void SetRatioIcon(int idServant)
    {
        var atkRatio = LSHandler.Inst.GetServantATKMultiple(idServant);
        if (atkRatio > 1)
        {
            _ratioIconImageView.gameObject.SetActive(true);
            _ratioIconImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("icon_{0}x", atkRatio));
            return;
        }
        var hpRatio = LSHandler.Inst.GetServantHPMultiple(idServant);
        if (hpRatio > 1)
        {
            _ratioIconImageView.gameObject.SetActive(true);
            _ratioIconImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("icon_{0}y", hpRatio));
            return;
        }
        _ratioIconImageView.gameObject.SetActive(false);
    }

    private void SetRarity(int idServant)
    {
        var rarity = DatatableManager.GetServantRarityByID(idServant);
        // The sprite name is "star" followed by the rarity, so rarity 4 uses "star4".
        _rarityImageView.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("star{0}", rarity));
    }

    private void SetVoiceIcon(int idServant)
    {
        // The voice icon is shown only when the servant has a voice of type Get.
        var isVoice = DatatableManager.GetIsServantVoiceByID(idServant, VoiceType.Get);
        _voiceIconImageView.gameObject.SetActive(isVoice);
    }
}
