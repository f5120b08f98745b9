/*
 * Shows a timed item effect's thumbnail and a countdown label that refreshes once a second until
 * the effect reports it is no longer enabled. SetPeriodItemState looks up the effect by id in
 * LSHandler's effect table. The instance UpdateRemainTime passes it to the static formatter and
 * stops the repeating call when the formatter returns false.
 */
using UnityEngine;




public class PeriodItemState : MonoBehaviour
{
    [SerializeField]
    private GameObject _thisGameObject;
    
    [SerializeField]
    public ItemThumbnail itemThumbnail;
    
    [SerializeField]
    private UILabel _remainTimeLabel;

    LSHandler.Effect    _effect;



    public static bool UpdateRemainTime(LSHandler.Effect effect, UILabel remainTimeLabel)
    {
        if (remainTimeLabel == null)
        {
            return false;
        }
        if (effect == null)
        {
            remainTimeLabel.text = "00:00:00";
            return false;
        }
        
        string remainTimeChar   = string.Empty;
        // Whole days take precedence over the clock format. For example, 2 days shows "2" followed
        // by the days text, while 0 days with hour 5, minute 7 and second 3 shows "05:07:03".
        // Hours are not wrapped, but minutes and seconds are taken modulo 60.
        if (effect.iRemainDay > 0)
        {
            remainTimeChar      = effect.iRemainDay.ToString() + DatatableManager.GetUIText(UIText.USER_INFO_PERIOD_ITEM_DAYS);
        } else
        {
            remainTimeChar      = string.Format("{0:00}:{1:00}:{2:00}", effect.iRemainHour, effect.iRemainMinute % 60, effect.iRemainSecond % 60);
        }
        remainTimeLabel.text    = remainTimeChar;

        return effect.isEnable;
    }
    
    public void SetPeriodItemState(int idEffect)
    {
            // An unknown id leaves the object unchanged and starts no timer.
            if (!LSHandler.Inst.effects.ContainsKey(idEffect))
            {
                return;
            }
            
            _thisGameObject.SetActive(true);
            
            // Thumbnail
            _effect             = LSHandler.Inst.effects[idEffect];
            itemThumbnail.SetData((int)_effect.idItem);
            itemThumbnail.itemButton.marker = _effect.idItem;

            // Remain Time Timer        
            UpdateRemainTime();
            InvokeRepeating("UpdateRemainTime", 1, 1);
    }
    // Period Item 목록
    // ---------------------
    void UpdateRemainTime()
    {
        if (!UpdateRemainTime(_effect, _remainTimeLabel))
        {
            CancelInvoke("UpdateRemainTime");
        }
    }    
}
