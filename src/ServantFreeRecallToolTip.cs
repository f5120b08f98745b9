/*
 * Switches the free-summon tooltip between a "free now" label and a countdown, and formats the
 * remaining time.
 */
using UnityEngine;

public class ServantFreeRecallToolTip : MonoBehaviour
{
    [SerializeField]
    private UILabel m_FreeEnableText;
    [SerializeField]
    private UILabel m_NextFreeeEnable;
    [SerializeField]
    private UIImageLabel m_RemainTime;
    public void SetFreeEnable(bool _freeEnable)
    {
        m_FreeEnableText.gameObject.SetActive(_freeEnable);
        m_NextFreeeEnable.gameObject.SetActive(!_freeEnable);
        m_RemainTime.gameObject.SetActive(!_freeEnable);
    }

    public void SetRemainSec(long remainSec)
    {
        // 60 seconds or more shows hours, minutes and seconds, so 3725 shows as "01 : 02 : 05".
        // Below 60, the bare number of seconds is shown.
        if (remainSec >= 60) m_RemainTime.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0:00} : {1:00} : {2:00}", remainSec / 3600, remainSec / 60 % 60, remainSec % 60);
        else m_RemainTime.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0}", remainSec);
    }
}
