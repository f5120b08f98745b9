/*
 * Fills one enemy entry of a battle feed with its level, name, MP cost, HP gauge, rarity, type,
 * attribute, art and a countdown to expiry. SetData must run first, because it stores the feed
 * record that UpdateBattle, SetHP, SetAllianceMP and SetTeamMP all read. SetData also starts a
 * once-per-second InvokeRepeating of UpdateTimeLabel, which reads _expireTime. The MP label holds
 * whatever the last call to SetData, SetAllianceMP or SetTeamMP wrote, and each of them applies
 * the same time-limited discount from entry 7 of dtMateReward. Whether the optional arrow
 * animation view is assigned decides both when the ended-battle color is used and which
 * placeholder the timer shows.
 */
using UnityEngine;
using System.Linq;

public class EnemyInformation : MonoBehaviour {
    [SerializeField] private UIImageLabel levelImageLabel = null;
    [SerializeField] private UIImageLabel leftTimeImageLabel = null;
    [SerializeField] private UIImageLabel mpLabel = null;
    [SerializeField] private UILabel nameLabel = null;
    [SerializeField] private UIImageView rarityImageView = null;
    [SerializeField] private UIImageView battleImage = null;
    [SerializeField] private UIImageView enemyTypeImageView = null;
    [SerializeField] private UIImageView enemyAttributeImageView = null;
    [SerializeField] private Gauge hpGauge = null;
    [SerializeField] private UIImageLabel currentHPImageLabel = null;
    [SerializeField] private UIImageLabel maxHPImageLabel = null;
    [SerializeField] private UISpriteAnimationImageView mpLabelArrowSpriteAnimationImageView = null;

    /// <summary>
    /// True only when the enemy type is Exceptional and the battle id is already present in
    /// LSHandler.Inst.battles. SetData sets it.
    /// </summary>
    public bool isEnableBattleReport;

    /// <summary>
    /// Feed record held from SetData. Every other method dereferences it, so none of them may be
    /// called before SetData.
    /// </summary>
    private LSHandler.FeedBattle _feedBattle;
    private Color _endBattleColor = new Color(1, 0, 0, 1f);
    private Color _normalBattleColor = new Color(1, 1, 1, 1f);

    /// <summary>
    /// Expiry timestamp in the same units as LSHandler.Inst.serverTime. UpdateTimeLabel divides the
    /// difference by 1000 before splitting it with the GameDefine second constants, and zero means
    /// there is nothing to count down.
    /// </summary>
    private long _expireTime;

    public void SetData(LSHandler.FeedBattle feedBattle) {
        _feedBattle = feedBattle;
        this.isEnableBattleReport = _feedBattle.enemyType == (int)EnemyType.Exceptional && LSHandler.Inst.battles.ContainsKey(_feedBattle.uidBattle);

        levelImageLabel.text = _feedBattle.enemyLevel.ToString();

        bool enableHuntingReward = false;

        // The discount applies only while an effect with the Effect_ID of dtMateReward[7] exists
        // and server time is still before its iFinish.
        if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
            LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
            enableHuntingReward = true;

        var createMp = Mathf.CeilToInt(_feedBattle.costMP);

        // Rounds the cost up, subtracts the discount share, then rounds down. For example, costMP
        // 12.3 gives 13, and with Value 0.2 that is 13 - 2.6 = 10.4, shown as 10.
        if (enableHuntingReward)
            createMp = Mathf.FloorToInt(createMp - (float)(createMp * Datatable.Inst.dtMateReward[7].Value));

        mpLabel.text = createMp.ToString();

        nameLabel.text = _feedBattle.enemyName;

        // Sets the gauge and HP label directly. This also leaves a plain integer in
        // currentHPImageLabel, which SetHP(true) later parses as its animation start.
        SetHP(false);

        _expireTime = _feedBattle.iExpire;

        // The red ended color needs both an ended battle in LSHandler.Inst.battles and an assigned
        // arrow view. In every other case the timer is white.
        if ((LSHandler.Inst.battles.ContainsKey(_feedBattle.uidBattle) && LSHandler.Inst.battles[_feedBattle.uidBattle].isEnd) &&
            mpLabelArrowSpriteAnimationImageView != null) {
            leftTimeImageLabel.fontColor = _endBattleColor;
        }
        else {
            leftTimeImageLabel.fontColor = _normalBattleColor;
        }

        // Runs UpdateTimeLabel at once and then every second.
        InvokeRepeating("UpdateTimeLabel", 0.0f, 1.0f);

        rarityImageView.SetTk2dImage(string.Format("star{0}", _feedBattle.enemyRarity));

        enemyAttributeImageView.SetTk2dImage(string.Format("attribute_{0}", _feedBattle.enemyAttribute));

        // RaidBoss enemies get no type sprite here, so the view keeps whatever image it already
        // had.
        if (_feedBattle.enemyType != (int)EnemyType.RaidBoss) {
            enemyTypeImageView.SetTk2dImage(string.Format("battle_{0}", _feedBattle.enemyType));
        }

        // The arrow stays hidden until SetAllianceMP shows it for more than one alliance line.
        if (mpLabelArrowSpriteAnimationImageView != null) {
            mpLabelArrowSpriteAnimationImageView.gameObject.SetActive(false);
        }

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_feedBattle.idEnemyServant, ServantImageType.Battle), (obj) => { battleImage.image = obj; });
    }

    /// <summary>
    /// When uidBattle matches the stored record, refreshes the expiry, the timer color and an
    /// animated HP change, then returns true. For any other id it changes nothing and returns
    /// false.
    /// </summary>
    public bool UpdateBattle(long uidBattle) {
        if (_feedBattle.uidBattle == uidBattle) {
            _expireTime = (long)_feedBattle.iExpire;
            if ((LSHandler.Inst.battles.ContainsKey(_feedBattle.uidBattle) && LSHandler.Inst.battles[_feedBattle.uidBattle].isEnd)) {
                if (mpLabelArrowSpriteAnimationImageView != null) {
                    leftTimeImageLabel.fontColor = _endBattleColor;
                }
                else {
                    leftTimeImageLabel.fontColor = _normalBattleColor;
                }
            }
            else {
                leftTimeImageLabel.fontColor = _normalBattleColor;
            }

            SetHP(true);

            return true;
        }

        return false;
    }

    private void UpdateTimeLabel() {
        // A zero expiry shows a placeholder instead of a countdown. Which placeholder appears
        // depends on whether the arrow view is assigned.
        if (_expireTime == 0) {
            if (mpLabelArrowSpriteAnimationImageView != null)
            { leftTimeImageLabel.text = "n"; }
            else
            { leftTimeImageLabel.text = "00:00:00"; }
            return;
        }

        // A time past expiry clamps to zero. With HOUR_SEC 3600 and MIN_SEC 60, a difference of
        // 3,723,000 becomes 3723 seconds, split into 1 hour, 2 minutes and 3 seconds.
        var remainingTime = (long)Mathf.Max(0f, _expireTime - LSHandler.Inst.serverTime) / 1000;

        long hour = (remainingTime) / GameDefine.HOUR_SEC;
        long minute = (remainingTime % GameDefine.HOUR_SEC) / GameDefine.MIN_SEC;
        // Hours are not wrapped at 24, so a long span shows as, for example, 30:00:00.
        long second = (remainingTime) % GameDefine.MIN_SEC;

        leftTimeImageLabel.text = string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
    }

    private void SetHP(bool isAnimation) {
        hpGauge.maxValue = _feedBattle.enemyMaxHP;
        maxHPImageLabel.text = string.Format("/ {0}", _feedBattle.enemyMaxHP);
        // Negative HP is shown as 0.
        int currentHP = Mathf.Max(_feedBattle.enemyCurrentHP, 0);

        if (isAnimation) {
            hpGauge.ChangeCurrentValueAnimation(0.3f, currentHP, false);
            // Animates from the number currently in the label, which must parse as an int. That
            // means SetHP(false) from SetData has to have run first.
            currentHPImageLabel.ChangeNumberAnimation(0.3f, int.Parse(currentHPImageLabel.text), currentHP);
        }
        else {
            hpGauge.currentValue = currentHP;
            currentHPImageLabel.text = currentHP.ToString();
        }
    }

    /// <summary>
    /// Multiplies the base cost by the factor for the current alliance line count (BattleCostMPx1,
    /// x2 or x3), then applies the same discount as SetData. A count other than 1 to 3 leaves the
    /// MP label as it was.
    /// </summary>
    public void SetAllianceMP() {
        switch (LSUIHandler.Inst.CountAllianceLine())
        {
            case 1:
            {
                var enableHuntingReward = false;
                if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
                    LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
                    enableHuntingReward = true;

                var createMp = Mathf.CeilToInt(_feedBattle.costMP*GameSetting.Inst.BattleCostMPx1);

                if (enableHuntingReward)
                    createMp = Mathf.FloorToInt(createMp -
                                                (float)(createMp*Datatable.Inst.dtMateReward[7].Value));

                mpLabel.text = createMp.ToString();
                break;
            }
            case 2:
            {
                var enableHuntingReward = false;
                if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
                    LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
                    enableHuntingReward = true;
                    
                // For example, costMP 10 with a BattleCostMPx2 of 1.5 gives 15, and a discount
                // Value of 0.2 makes it Floor(15 - 3) = 12.
                var createMp = Mathf.CeilToInt(_feedBattle.costMP*GameSetting.Inst.BattleCostMPx2);

                if (enableHuntingReward)
                    createMp = Mathf.FloorToInt(createMp -
                                                (float)(createMp*Datatable.Inst.dtMateReward[7].Value));

                mpLabel.text = createMp.ToString();
                break;
            }
            case 3:
            {
                var enableHuntingReward = false;
                if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) &&
                    LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
                    enableHuntingReward = true;

                var createMp = Mathf.CeilToInt(_feedBattle.costMP*GameSetting.Inst.BattleCostMPx3);

                if (enableHuntingReward)
                    createMp = Mathf.FloorToInt(createMp -
                                                (float)(createMp*Datatable.Inst.dtMateReward[7].Value));

                mpLabel.text = createMp.ToString();
                break;
            }
        }

        if (mpLabelArrowSpriteAnimationImageView != null) {
            // The arrow appears only when more than one alliance line is counted.
            mpLabelArrowSpriteAnimationImageView.gameObject.SetActive(LSUIHandler.Inst.CountAllianceLine() > 1);
        }
    }

    /// <summary>
    /// Always uses the single-line factor BattleCostMPx1 and hides the arrow. This gives the same
    /// result as SetAllianceMP with one line.
    /// </summary>
    public void SetTeamMP() {
        var enableHuntingReward = false;
        if (LSHandler.Inst.effects.ContainsKey(Datatable.Inst.dtMateReward[7].Effect_ID) && 
            LSHandler.Inst.serverTime < LSHandler.Inst.effects[Datatable.Inst.dtMateReward[7].Effect_ID].iFinish)
            enableHuntingReward = true;

        var createMp = Mathf.CeilToInt(_feedBattle.costMP * GameSetting.Inst.BattleCostMPx1);

        if (enableHuntingReward)
            createMp = Mathf.FloorToInt(createMp - 
                (float)(createMp * Datatable.Inst.dtMateReward[7].Value));

        mpLabel.text = createMp.ToString();

        if (mpLabelArrowSpriteAnimationImageView != null) {
            mpLabelArrowSpriteAnimationImageView.gameObject.SetActive(false);
        }
    }
}
