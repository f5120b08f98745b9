/*
 * Shows the title and remaining time of an active time-limited item effect, with a pulsing
 * highlight. SetEffect resolves the item name from the effect, starts the pulse, and updates the
 * time at once and then every second. When PeriodItemState.UpdateRemainTime returns false, the
 * object hides itself and stops both the timer and the pulse.
 */
using UnityEngine;

public class PeriodItemTitleState : MonoBehaviour {

    [SerializeField]
    private UIView _thisView = null;

    [SerializeField]
    private UIImageView     _effectImageView = null;
    [SerializeField]
    private UILabel         _titleLabel = null;
    [SerializeField]
    private UILabel         _remainTimeLabel = null;
    
    private ItemEffect      _itemEffect;
    public UIView thisView
    {
        get
        {
            return _thisView;       
        }
    }
    
    public void SetEffect(ItemEffect itemEffect)
    {
        _itemEffect = itemEffect;

        var idItem = DatatableManager.GetItemIDByEffect((int)_itemEffect);
        _titleLabel.text = DatatableManager.GetItemName(idItem);
        StartEffectAnimation();
        UpdateRemainTime();
        InvokeRepeating("UpdateRemainTime", 1.0f, 1.0f);
        
    }
    
    void UpdateRemainTime()
    {
        // A missing effect is passed on as null, and UpdateRemainTime's result decides whether the
        // display stays.
        var effect = LSHandler.Inst.effects.ContainsKey((int)_itemEffect) ? LSHandler.Inst.effects[(int)_itemEffect] : null;
        
        if( PeriodItemState.UpdateRemainTime(effect, _remainTimeLabel) == false )
        {
            gameObject.SetActive(false);
            CancelInvoke("UpdateRemainTime");
            StopEffectAnimation();
        }
    }

    void StartEffectAnimation()
    {
        // One pulse fades in over 0.6 s, holds for 0.4 s, fades out over 0.6 s, then waits 0.4 s
        // before repeating: a 2.0 s cycle.
        _effectImageView.ChangeAlphaAnimation(0.6f, 1.0f, UIView.AnimationCurveOption.EaseOut, 
        delegate()
        {
            _effectImageView.PerformEvent(delegate (UIView view) 
            {
                _effectImageView.ChangeAlphaAnimation(0.6f, 0.0f, UIView.AnimationCurveOption.EaseIn,
                delegate()
                {
                    Invoke("StartEffectAnimation", 0.4f);
                }
                );
            }, 0.4f);
        });
    } 
    
    void StopEffectAnimation()
    {
        _effectImageView.StopAllAnimation(true);
        // The pending Invoke must be cancelled too; otherwise a pulse still queued would restart
        // up to 0.4 s later.
        CancelInvoke("StartEffectAnimation");
    }
}
