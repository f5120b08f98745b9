/// <summary>
/// Collects prefab paths as string constants built from private folder prefixes, so callers share
/// one spelling of each path.
/// </summary>
public class PrefabPath
{
    // prefab 폴더 밑에 있는 경로 put에 붙여 쓰는 root 폴더 경로
    private const string PrefabRootPath = "prefab";

    // prefab 폴더 밑에 있는 ui 폴더
    private const string UIPath = "prefab/ui";

    // UI 폴더에 있는 것들
    public const string UI_UserInformation = UIPath + "/UserInformation";

    // prefab 폴더 밑에 있는 Tutorial 폴더
    private const string TutorialPath = "prefab/tutorial";

    // Tutorial 폴더에 있는 것들
    public const string Tutorial_BgImage = TutorialPath + "/TutorialBackgroundImage";
    /// <summary>
    /// The three default background constants differ only by their "Center" and "Center2" suffixes,
    /// and each names a separate prefab.
    /// </summary>
    public const string Tutorial_DefaultBg = TutorialPath + "/TutorialDefaultBg";
    public const string Tutorial_DefaultBgCenter = TutorialPath + "/TutorialDefaultBgCenter";
    public const string Tutorial_DefaultBgCenter2 = TutorialPath + "/TutorialDefaultBgCenter2";
    public const string Tutorial_TextSkipImage = TutorialPath + "/TutorialTextSkipImage";
    public const string Tutorial_ArrowImage = TutorialPath + "/TutorialArrow";
    public const string Tutorial_ServantSelect = TutorialPath + "/TutorialServantSelect";
    public const string Tutorial_ItemPopup = TutorialPath + "/TutorialItemPopup";
    public const string Tutorial_BottomTipImage = TutorialPath + "/TutorialBottomTipImage";
    public const string Tutorial_BoxBlingImage = TutorialPath + "/TutorialBoxBlingImage";
    public const string Tutorial_BoxBlingImageEtc1 = TutorialPath + "/TutorialBoxBlingImageEtc1";
    public const string Tutorial_BoxBlingImageEtc2 = TutorialPath + "/TutorialBoxBlingImageEtc2";
    /// <summary>
    /// Resolves to "prefab/tutorial/NarrationDialogBoxSet", without the "Tutorial" prefix that the
    /// other entries in this folder carry.
    /// </summary>
    public const string Tutorial_NarrationDialogBox = TutorialPath + "/NarrationDialogBoxSet";
    public const string Tutorial_OnlyDialogBox = TutorialPath + "/TutorialOnlyDialogBoxSet";

    // prefab 폴더 밑에 있는 Animation 폴더
    private const string AnimationPath = "prefab/animation";

    // Animation 폴더에 있는 것들
    public const string ServantCardGetPlayer = AnimationPath + "/CardSummonPlayer";
    /// <summary>
    /// Rarity N maps to StarClass0N; for example ServantRarity3Player is
    /// "prefab/animation/StarClass03", so a new rarity needs a matching StarClass prefab name.
    /// </summary>
    public const string ServantRarity1Player = AnimationPath + "/StarClass01";
    public const string ServantRarity2Player = AnimationPath + "/StarClass02";
    public const string ServantRarity3Player = AnimationPath + "/StarClass03";
    public const string ServantRarity4Player = AnimationPath + "/StarClass04";
    public const string ServantRarity5Player = AnimationPath + "/StarClass05";
    public const string ServantCardShopPlayer = AnimationPath + "/ServantCardShopPlayer";
    public const string ServantShopTicketPlayer = AnimationPath + "/ServantShopTicketPlayer";
    public const string ServantFusionPlayer = AnimationPath + "/ServantFusionPlayer";
    public const string ServantMakeupPlayer = AnimationPath + "/ServantMakeupPlayer";
    /// <summary>
    /// The asset name "MakeupOpen_eff01" follows the "_eff01" naming of the effect constants below
    /// rather than the "Player" naming around it.
    /// </summary>
    public const string ServantMakeupOpening = AnimationPath + "/MakeupOpen_eff01";
    public const string ServantChangePlayer = AnimationPath + "/ServantChangePlayer";
    /// <summary>
    /// The constant name and the asset name differ: FondForestResultPlayer points at
    /// "ForestPlayer", so search for assets by the path value, not the constant name.
    /// </summary>
    public const string FondForestResultPlayer = AnimationPath + "/ForestPlayer";
    public const string EnemyAppearPlayer = AnimationPath + "/EnemyAppearPlayer";
    public const string RewardPlayer = AnimationPath + "/RewardPlayer";

    public const string ExplorationComplete = AnimationPath + "/Exploration_eff01";
    public const string LevelUp = AnimationPath + "/Levelup_eff01";
    public const string LessonComplete = AnimationPath + "/LessonComplete_eff01";

    /// <summary>
    /// Code names and asset names differ here too ("AltarCallback" against "Altar_CallBack01",
    /// "AltarGreat" against "Altar_CallGreat01"), so look assets up by these values.
    /// </summary>
    public const string AltarCallback = AnimationPath + "/Altar_CallBack01";
    public const string AltarGreat = AnimationPath + "/Altar_CallGreat01";
    public const string AltarSummonStone = AnimationPath + "/Altar_SummonStoneBlast01";

    /// <summary>
    /// EtherSummonStone points at "EtherSummon", not at an asset with "Stone" in its name.
    /// </summary>
    public const string EtherSummonStone = AnimationPath + "/EtherSummon";
    public const string RaidBossSummonRecipe = AnimationPath + "/RaidBoss_SummonRecipeBlast01";
}
