/*
 * Popup that shows a servant's remaining fusion count and max level before and after a fusion.
 * Show looks the servant up by UID and derives the earlier fusion as the current fusion minus
 * count. It gets the earlier max level from DatatableManager and fills both columns. After the
 * popup animation ends, each arrow fades in, followed by its current value. An unknown UID returns
 * early and leaves the view untouched.
 */
using UnityEngine;

public class ServantFusionResultView : MonoBehaviour
{
    [SerializeField] private UIView _thisView;
    [SerializeField] private UIImageLabel _prevRemainFusionLabel;
    [SerializeField] private UIImageLabel _prevMaxLevelLabel;
    [SerializeField] private UIImageView _remainFusionArrowImageView;
    [SerializeField] private UIImageView _maxLevelArrowImageView;
    [SerializeField] private UIImageLabel _currentRemainFusionLabel;
    [SerializeField] private UIImageLabel _currentMaxLevelLabel;

    private long _uidServant;

    public void Show(long uidServant, int count)
    {
        if (!LSHandler.Inst.servants.ContainsKey(uidServant))
            return;

        _uidServant = uidServant;

        int idx_max_fusion = LSHandler.Inst.servants[this._uidServant].maxFusion;
        int idx_cur_fusion = LSHandler.Inst.servants[this._uidServant].iFusion;

        int idx_max_lv = LSHandler.Inst.servants[this._uidServant].maxLevel;

        // Clamped to at least 1: iFusion 3 with count 5 gives 1, not -2. With maxFusion 10,
        // iFusion 4 and count 2, the earlier remaining count shows 8 and the current one shows 6.
        int prevFusion = Mathf.Max(idx_cur_fusion - count, 1);

        // Calculate prev max level
        int prevMaxLevel = DatatableManager.GetServantMaxLevel(LSHandler.Inst.servants[this._uidServant].idServant, prevFusion);

        _prevRemainFusionLabel.text = (idx_max_fusion - prevFusion).ToString();
        _prevMaxLevelLabel.text = prevMaxLevel.ToString();

        _currentRemainFusionLabel.text = (idx_max_fusion - idx_cur_fusion).ToString();
        _currentMaxLevelLabel.text = idx_max_lv.ToString();

        // Arrows and current values start invisible so the fade sequence reveals them after the
        // popup appears.
        _remainFusionArrowImageView.alpha = 0f;
        _maxLevelArrowImageView.alpha = 0f;

        _currentRemainFusionLabel.alpha = 0f;
        _currentMaxLevelLabel.alpha = 0f;

        AnimationEffect.PopupShowAnimation(_thisView, () =>
        {
            _remainFusionArrowImageView.ChangeAlphaAnimation(0.15f, 1f, endOfAniamtionMethod: () =>
            {
                _currentRemainFusionLabel.ChangeAlphaAnimation(0.15f, 1f);
            });

            _maxLevelArrowImageView.ChangeAlphaAnimation(0.15f, 1f, endOfAniamtionMethod: () =>
            {
                _currentMaxLevelLabel.ChangeAlphaAnimation(0.15f, 1f);
            });
        });
    }

    public void Hide()
    {
        // Hides at once, with no animation.
        _thisView.gameObject.SetActive(false);
    }
}
