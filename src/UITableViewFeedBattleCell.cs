/**
*	@file	UITableViewFeedBattleCell.cs
*	@date	2014/09/05
*	@brief	戦闘ログの記録の1つのCell
*/

using UnityEngine;

/**
*	@brief	戦闘ログの記録を表示するためのTableのCell
*/
public class UITableViewFeedBattleCell : UITableViewFeedCell
{
    [SerializeField]
    private UIImageView backgroundImageView;
    [SerializeField]
    private ServantThumbnail servantThumbnail;
    [SerializeField]
    private EnemyThumbnail enemyThumbnail;
    [SerializeField]
    private UserNameRollingView userNameRollingView;
    [SerializeField]
    private UILabel locationNameLabel;
    [SerializeField]
    private UILabel mpLabel;

    [SerializeField]
    private UIImageLabel levelLabel;

    [SerializeField]
    private GameObject hpObject;
    [SerializeField]
    private Gauge hpGauge;
    [SerializeField]
    private UIImageLabel currentHPLabel;
    [SerializeField]
    private UIImageLabel maxHPLabel;
    [SerializeField]
    private UIImageView hitMarkImageView;

    [SerializeField]
    private UIImageView MultiplePointImageView;
    /// <summary>
    /// Set through an "as" cast, so callers must pass a FeedBattle; other feed types leave it null.
    /// </summary>
    private LSHandler.FeedBattle _feedBattle = null;

    public override void SetData(LSHandler.Feed feed)
    {
        base.SetData(feed);

        _feedBattle = feed as LSHandler.FeedBattle;

        // Cells are reused, so selection is reset for each new feed.
        isSelected = false;

        // A uidFriend of 0 selects the plain background; any other value selects the friend
        // variant.
        if (_feedBattle.uidFriend == 0)
            backgroundImageView.SetTk2dImage("list_vs");
        else
            backgroundImageView.SetTk2dImage("list_friendvs");


        servantThumbnail.setData(_feedBattle.feedOwnerServantID, false, false);

        userNameRollingView.SetData(_feedBattle.feedOwnerServantName, _feedBattle.feedOwnerTrophyItemID);
        locationNameLabel.text = _feedBattle.LocationName;

        hitMarkImageView.gameObject.SetActive(_feedBattle.isEnterFight);

        // Before this state the enemy is hidden: a closed thumbnail, blank MP and level, and no
        // bonus marker. SetHP also hides the HP block in this state.
        if (_feedBattle.iState == (int)ServerFeedState.Before)
        {
            enemyThumbnail.SetCloseMode();
            mpLabel.text = string.Empty;
            levelLabel.text = string.Empty;
            MultiplePointImageView.gameObject.SetActive(false);
        }
        else
        {
            enemyThumbnail.setData(_feedBattle.idEnemy);

            bool isEffect = false;
            // The effect counts only when the player has it and the server time is still below its
            // finish time.
            if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
                LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
            {
                isEffect = true;
            }

            int ManaPoint = Mathf.CeilToInt((float)_feedBattle.costMP);
            if (isEffect)
            {
                // The cost drops by the row's Value fraction and is floored: costMP 10 with Value
                // 0.2 gives 8, and 7 with 0.5 gives Floor(3.5) = 3.
                ManaPoint = Mathf.FloorToInt(ManaPoint - (float)(ManaPoint * Datatable.Inst.dtMateReward[7].Value));
            }

            mpLabel.text = ManaPoint.ToString();
            levelLabel.text = _feedBattle.enemyLevel.ToString();

            // The marker shows when DatatableManager reports a club bonus for the enemy's
            // attribute.
            if (DatatableManager.CheckClubBonusPoint(_feedBattle.enemyAttribute) == true)
            {
                MultiplePointImageView.gameObject.SetActive(true);
            }
            else
            {
                MultiplePointImageView.gameObject.SetActive(false);
            }

        }


        // The HP values are set directly without animation, because the cell has just received new
        // data.
        SetHP(false);
    }

    // UITableViewFeedCell.SetSelected内で呼ばれる
    // ループで呼ばれるため、わざわざ_feedBattle.isEnterFight == trueを実装しない
    protected override void SetActiveSelectedView()
    {
        // The highlight shows only when the cell is selected and the enemy is Irregular or
        // Intruder.
        if (isSelected && _feedBattle != null)
        {
            if (_feedBattle.enemyType == (int)EnemyType.Irregular || _feedBattle.enemyType == (int)EnemyType.Intruder)
            {
                selectedObject.SetActive(true);
            }
            else
            {
                selectedObject.SetActive(false);
            }
        }
        else
        {
            selectedObject.SetActive(false);
        }
    }

    /**
	*	@brief	表示されるタイミングで呼ばれる
	*	再取得したときの処理
	*/

    public void OpenFeed(LSHandler.Feed feed)
    {
        // Reads _feedBattle, so SetData must have run first. Feeds meant for other cells are
        // ignored.
        if (_feedBattle.uidFeed != feed.uidFeed)
            return;

        // Once the enemy image opens, the whole cell is rebuilt from the refreshed feed.
        enemyThumbnail.OpenImage((feed as LSHandler.FeedBattle).idEnemy, () => {
            SetData(feed);
            if (DatatableManager.CheckClubBonusPoint(_feedBattle.enemyAttribute) == true)
            {
                MultiplePointImageView.gameObject.SetActive(true);
            }
        });
    }

    public void UpdateBattle(long uidBattle)
    {
        if (_feedBattle.uidBattle == uidBattle)
        {
            if (LSHandler.Inst.battles.ContainsKey(uidBattle) == true)
            {
                // The battle changed, so the expiry is read again before the HP is animated.
                _expireTime = GetExpireTime();
                SetHP(true);
            }
        }
    }

    private void SetHP(bool isAnimation)
    {
        // Before this state no HP is shown, and the gauge and labels are left unchanged.
        if (_feedBattle.iState == (int)ServerFeedState.Before)
        {
            hpObject.gameObject.SetActive(false);
            return;
        }
        hpObject.gameObject.SetActive(true);

        hpGauge.maxValue = _feedBattle.enemyMaxHP;
        maxHPLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("/ {0}", _feedBattle.enemyMaxHP);

        // Negative HP is shown as 0.
        int currentHP = Mathf.Max(_feedBattle.enemyCurrentHP, 0);


        if (isAnimation == true)
        {
            hpGauge.ChangeCurrentValueAnimation(0.3f, currentHP);

            // The animation starts from the number shown now, so the label must still hold the
            // integer text that an earlier SetHP wrote.
            currentHPLabel.ChangeNumberAnimation(0.3f, int.Parse(currentHPLabel.text), currentHP);
        }
        else
        {
            // Running animations are stopped first so they cannot overwrite the values set below.
            hpGauge.StopAnimation();
            currentHPLabel.StopAllAnimation(true);

            hpGauge.currentValue = currentHP;

            currentHPLabel.text = currentHP.ToString();
        }
    }
}
