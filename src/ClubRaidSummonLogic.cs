/*
 * Scene logic for summoning a club raid boss with a summon stone chosen in another scene. On init
 * it reads the selected stone from LSUIHandler.Inst.raidBossSummon and uses the data tables to
 * decide whether it maps to a fixed raid, which shows that raid's servant, or a random one. It
 * then labels the level buttons, requests the guild raid feed and refreshes the stone thumbnail
 * and count. The stone button opens the MyItem scene to pick another stone, and the boss-list
 * button opens the popup in fixed or random mode. The summon button sends the item and the
 * selected raid level, plays the summon animation and goes back one scene after it ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ClubRaidSummonLogic : LSSceneLogic {

    // ============= serialize =============

    [SerializeField]
    private AltarPlayer _altarPlayer;

    [SerializeField]
    private ItemThumbnail _summonStoneThumbnail;

    [SerializeField]
    private GameObject _summonStoneCoverViewObject;

    // ============= serialize =============

    private STParticleController _summonStoneEffect;

    private bool _isPlaying {
        get {
            return false;
        }
    }

    protected override void SceneInit() {
        base.SceneInit();
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
    }

    private void CustomInit() {
        _summonStoneThumbnail.touchButtonDelegate = TouchSummonStoneButton;
        _summonStoneCoverViewObject.SetActive(LSUIHandler.Inst.raidBossSummon.isEffect);
        // The stone item's Value is used as a raid list key. When that key exists the boss is
        // fixed, and the chain item to raid list to enemy to servant gives the thumbnail;
        // otherwise the boss is random.
        if (Datatable.Inst.dtRaidList.ContainsKey((int)Datatable.Inst.dtItem[LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem].Value)) {
            raidBossThumbnail.SetFixRaidSummonData((int)Datatable.Inst.dtEnemy[Datatable.Inst.dtRaidList[(int)Datatable.Inst.dtItem[LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem].Value].EnemyID].ServantID);
            randomSummonFlag = false;
        } else {
            raidBossThumbnail.SetRandomRaidSummonData(true);
            randomSummonFlag = true;
        }
        SetSelectRaidBossButton();

        // The feed request runs alongside the rest of init, and only a failure is shown, as a
        // server error alert.
        LSHandler.Inst.doGuildRaidFeed((noobj) => {
            if(noobj == null) {
                // 성공?!
            } else {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(noobj as string));
            }
        });
        Refresh();
    }

    private void SetBossThumbnail(bool flag = true) {
    }

    private void SetSelectRaidBossButton() {
        for(int i=0; i<lvButtonList.Count; i++) {
            // Button i shows the RaidLV of dtRaid row i + 1; TouchLvButton maps a button's marker
            // to a row by adding defaultRaidId (1).
            lvButtonList[i].SetTitle(UIControl.UIControlState.Selected, LSUIHandler.Inst.StringBuilderAppendFormat(UIText.CLUB_RAID_BOSS_LV_TEXT, Datatable.Inst.dtRaid[i + 1].RaidLV.ToString()));
            lvButtonList[i].SetTitle(UIControl.UIControlState.Normal, LSUIHandler.Inst.StringBuilderAppendFormat(UIText.CLUB_RAID_BOSS_LV_TEXT, Datatable.Inst.dtRaid[i+1].RaidLV.ToString()));
        }
    }

    private void TouchSummonStoneButton(UIButton button) {
        if (_isPlaying) {
            return;
        }

        // Copies the owned items and keeps only summon recipes with a positive count; if none are
        // left, an alert is shown instead of leaving the scene.
        List<LSHandler.Item> items = new List<LSHandler.Item>(LSHandler.Inst.items.Values);
        items = items.FindAll(item => (DatatableManager.GetItemType(item.idItem) == (int)ItemType.RaidBossSummonRecipe && item.iCount > 0));
        if(items.Count == 0) {
            SSAlertView.ShowConfirmAlertView(UIText.CLUB_RAID_SUMMON_STONE_AMOUNT_ZERO);
            return;
        }
        LSUIHandler.Inst.itemData.myItemType = LSUIHandler.ItemData.MyItemType.SelectRaidBossSummon;
        SceneManager.Inst.LoadSceneAsync("MyItem");
    }

    private void Refresh() {
        SetSummonStoneItem(LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem);
    }

    private void SetSummonStoneItem(int idItem) {
        // An id of 0 always disables summoning, but a zero count disables it only outside the
        // tutorial. The thumbnail is set in both branches.
        if (idItem == 0 ||(LSHandler.Inst.GetItemCount(idItem) == 0 && !TutorialManager.isProgress)) {
            summonButton.isDisabled = true;
            // item 교체
            _summonStoneThumbnail.SetData(idItem);
            itemCountImageLabel.text = "0";
            return;
        }
        summonButton.isDisabled = false;
        // item 교체
        _summonStoneThumbnail.SetData(idItem);
        itemCountImageLabel.text = LSHandler.Inst.GetItemCount(idItem).ToString();

    }

    private void HideSummonStoneCoverView() {
        _summonStoneCoverViewObject.SetActive(false);
    }

    protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent) {
        PlaySummonStone();
        // An empty callback is passed in place of endedShowAnimationEvent, so the caller's event
        // is not forwarded.
        base.ShowAnimation(endOfShowAnimation, () => { });
    }


    // 소환석 연출
    private void PlaySummonStone() {
        // The flag is cleared first so that a later ShowAnimation does not replay the blast. The
        // cover is hidden 0.1 s after the blast spawns.
        if (LSUIHandler.Inst.raidBossSummon.isEffect) {
            LSUIHandler.Inst.raidBossSummon.isEffect = false;
            Invoke("MakeSummonStoneEffect", 1f);
            Invoke("HideSummonStoneCoverView", 1.1f);
        }
    }

    private void MakeSummonStoneEffect() {
        // Only one blast instance is kept, so later calls return without spawning another.
        if (_summonStoneEffect != null) {
            return;
        }

        _summonStoneEffect = Instantiate(Resources.Load<STParticleController>("prefab/animation/RaidBoss_SummonRecipeBlast01"));
        // The guide's local position is read and then applied under the stone thumbnail, so the
        // effect sits where the guide sits relative to its own parent.
        Vector3 localPosition = effectGuideObject.transform.localPosition;
        _summonStoneEffect.transform.parent = _summonStoneThumbnail.transform;
        _summonStoneEffect.transform.localPosition = localPosition;
        _summonStoneEffect.gameObject.SetActive(false);
        _summonStoneEffect.Play(() => { });
    }

    private void TouchBackButton(UIButton button) {
        if (_isPlaying) {
            return;
        }

        SceneManager.Inst.BackSceneAsync(1);
    }

    // ============= ============= ============= ============= =============

    private bool randomSummonFlag = true;
    [SerializeField] private List<UIButton> lvButtonList;

    [SerializeField] private RaidBossSummonBossListPopupView raidBossSummonBossListPopupView;
    [SerializeField] private GameObject itemTableViewCellPrefab;

    private int defaultRaidId = 1;
    private int currentSelectLvId = 1;

    [SerializeField] private RaidBossThumbnail raidBossThumbnail;
    [SerializeField] private GameObject effectGuideObject;
    [SerializeField] private UIImageLabel itemCountImageLabel;
    [SerializeField] private UnityEngine.Animation raidSummonAnimation;
    [SerializeField] private UIButton summonButton;

    private void TouchLvButton(UIButton button) {
        ChangeButton(button.marker);
        // For example, marker 2 selects dtRaid row 3, and that row's RaidLV is the level sent on
        // summon.
        currentSelectLvId = button.marker + defaultRaidId;
    }

    
    private void endSummon() {
        Invoke("delayedEndSummon", 1f);
    }

    private void delayedEndSummon() {
        SceneManager.Inst.BackSceneAsync(1);
    }

    public void ChangeButton(int marker) {
        for(int i=0; i<lvButtonList.Count; i++) {
            if (i == marker) {
                lvButtonList[i].isSelected = true;
            } else {
                lvButtonList[i].isSelected = false;
            }
        }
        SetBossThumbnail(true);
    }

    private void TouchShowBossList(UIButton button) {
        if (randomSummonFlag) {
            raidBossSummonBossListPopupView.Show(false);
        } else { 
            raidBossSummonBossListPopupView.ShowFixBoss((int)Datatable.Inst.dtEnemy[Datatable.Inst.dtRaidList[(int)Datatable.Inst.dtItem[LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem].Value].EnemyID].ServantID);
        }
    }

    /// <summary>
    /// Blocks leaving the scene while the summon animation is still playing.
    /// </summary>
    public override bool WillHideScene() {
        if (raidSummonAnimation.isPlaying) {
            return false;
        }
        return true;
    }

    private void TouchSummonButton(UIButton button) {
        if (summonButton.isDisabled)
            return;

        // The stone's Value is also the id sent to the server, and negative values are clamped to
        // 0.
        int itemID = (int)Datatable.Inst.dtItem[LSUIHandler.Inst.raidBossSummon.idRaidBossSummonItem].Value;
        if (itemID < 0) {
            itemID = 0;
        }
        SceneManager.Inst.ShowLoadingView(0.3f);
        LSHandler.Inst.doGuildRaidSummon( itemID, Datatable.Inst.dtRaid[currentSelectLvId].RaidLV, (doSummonResult) => {
            SceneManager.Inst.HideLoadingView();
            if (doSummonResult == null) {

                // Turning the object off and on again resets it before the enemy id and end
                // callback are set. endSummon waits 1 s and then goes back one scene.
                raidSummonAnimation.gameObject.SetActive(false);
                raidSummonAnimation.gameObject.SetActive(true);
                raidSummonAnimation.GetComponent<RaidSummonPlayer>().SetIdEnemy(LSHandler.Inst._raid.idEnemy);
                raidSummonAnimation.GetComponent<RaidSummonPlayer>().SetHideDelegate(endSummon);
                SoundManager.Inst.PlayEffect(SoundEffect.N_SUMMON_RAIDBOSS);
                raidSummonAnimation.Play("Summon");

            } else {
                SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(doSummonResult as string));
            }
        });
    }

    private void TouchRewardInfo() {
        SSAlertView.ShowConfirmAlertView(UIText.CLUB_RAID_SUMMON_REWARD_INFO);
    }
}
