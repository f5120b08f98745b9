// The start's scene table for the battle screens (see Player.Table).
using System.Collections.Generic;
using System.Linq;

public static partial class Player
{
	static Table BattleTable()
	{
		var t = new Table();
		t.logicNames["SelectLesson"] = "LessonSceneSubLogic";
		t.prefabs["MapSpotsLogic.MapSpotsZoneObjectPrefab"] = new[] { "UIView", "MapSpotsZoneObject" };
		t.prefabs["MapSpotsChapterLogic.ChapterCellPrefab"] = new[] { "MapSpotsChapterCell" };
		t.prefabs["MapSpotsChapterLogic.ChapterTitleCellPrefab"] = new[] { "UITableViewTitleCell" };
		t.prefabs["MapSpotsExploringState.mapSpotsLogic"] = new[] { "^" };
		t.prefabs["MapSpotsExploringState.RewordPopUp"] = new[] { "/", "MapSpotsRewordPopUp" };
		t.prefabs["MapSpotsRewordPopUp.BattleLWF"] = new[] { "/" };
		t.prefabs["MapSpotsBattleLWF.RewordPopUp"] = new[] { "=RewordPopUp" };
		t.prefabs["BattleRewardItem.rewardItemView"] = new[] { "UIView" };
		t.prefabs["MapSpotsExploringState.backgroundServantThumbnail"] = new[] { "UIView" };
		t.prefabs["MapSpotsExploringState.foregroundServantThumbnail"] = new[] { "UIView" };
		t.prefabs["ListSpotsLogic.ListSpotsCellPrefab"] = new[] { "UITableViewListSpotsCell" };
		t.prefabs["ServantsLogic.servantsTableVIewCellPrefab"] = new[] { "UITableViewServantsCell" };
		t.prefabs["ServantsLogic.servantPopup"] = new[] { "+" };
		t.prefabs["ServantsPopupLogic.ServantsPopUpTableView"] = new[] { "+" };
		t.prefabs["ServantsPopupLogic.PopUpTitleLabel"] = new[] { "+" };
		t.prefabs["ServantsPopupLogic.PopupBackgroundImageView"] = new[] { "+" };
		t.prefabs["ServantsPopupLogic.ServantPopUpCellPrefab"] = new[] { "UITableViewServantsPopupCell" };
		t.prefabs["ServantsPopupLogic.BuyExploreSlotCellPrefab"] = new[] { "UITableViewBuyExploreSlotCell" };
		t.prefabs["ServantsPopupLogic.ServantPopupBlankCellPrefab"] = new[] { "UITableViewCell" };
		t.prefabs["ReadyForBattleLogic.readyForBattleTeamCellPrefab"] = new[] { "UITableViewReadyForBattleTeamCell" };
		t.prefabs["ReadyForBattleLogic.readyForBattleAllianceCellPrefab"] = new[] { "UITableViewReadyForBattleAllianceCell" };
		t.prefabs["ReadyForBattleLogic.battleReportCellPrefab"] = new[] { "UITableViewBattleReportCell" };
		// The battle's animators carry their clips' events up to the battle: the events that show a
		// value or let the battle go on (the others only play a sound or a particle).
		t.prefabs["ScenarioAnimationPlayer._animatorList"] = new[] { "ScequenceAnimator", "OverlapAnimator", "SSAnimationEventer" };
		// Each clip's event names become handler and event pairs, so "Appear" gives {
		// "FireAnimationEvent", "Battle_ShowHpBar" } and "User" gives sixteen entries. In Unity a
		// clip's events come from the clip asset itself, not from a table like this.
		foreach (var clip in new Dictionary<string, string[]>
		{
			{ "Appear", new[] { "Battle_ShowHpBar" } },
			{ "Change", new[] { "Battle_ChangeTeamServantTexture" } },
			{ "User", new[] { "Battle_ServantAttack1", "Battle_ServantAttack2", "Battle_ServantAttack3", "Battle_ServantAttackUp1", "Battle_ServantAttackUp2", "Battle_ServantAttackUp3", "Battle_ServantAttackSum", "Battle_EnemyHPDecrease" } },
			{ "Enemy", new[] { "Battle_EnemyAttack", "Battle_EnemyAttackDown", "Battle_UserHPDecrease", "Battle_EnemyDamageDown_AlpahBlinkEnd" } },
			{ "SkillDamageDown", new[] { "Battle_EnemyDamageDown_AlpahBlinkStart" } },
			{ "SkillHealing", new[] { "Battle_ServantSkillHealSum", "Battle_UserHPIncrease" } },
			{ "Skip", new[] { "Battle_Skip_Full" } },
		})
			t.prefabs["AnimationClip/" + clip.Key] = clip.Value.SelectMany(e => new[] { "FireAnimationEvent", e }).ToArray();
		t.prefabs["StoryListLogic._storyListCellPrefab"] = new[] { "UITableViewStoryListCell" };
		t.prefabs["StoryListLogic._storyTitleCellPrefab"] = new[] { "UITableViewTitleCell" };
		t.prefabs["StoryListLogic._IntroMovieCellPrefab"] = new[] { "UITableViewIntroMovieCell" };
		t.prefabs["StoryListLogic._voiceEntryListCellPrefab"] = new[] { "UITableViewServantVoiceEntryPopupCell" };
		t.prefabs["SubStoryListLogic._subStoryListCellPrefab"] = new[] { "UITableViewSubStoryListCell" };
		t.prefabs["SubStoryListLogic._collectionListCellPrefab"] = new[] { "UITableViewServantPopupCollectionCell" };
		t.prefabs["SubStoryListLogic._voiceEntryListCellPrefab"] = new[] { "UITableViewServantVoiceEntryPopupCell" };
		t.prefabs["CollectMissionLogic.collectMissionCellPrefab"] = new[] { "UITableViewCollectMissionCell" };
		t.prefabs["AlbumLogic.albumTableViewCellPrefab"] = new[] { "UITableViewAlbumCell" };
		t.prefabs["AlbumLogic.titleTableViewCellPrefab"] = new[] { "UITableViewTitleCell" };
		t.prefabs["Lesson/UIViewContainer._viewList"] = new[] { "UITableViewMenuButtonCell" };
		t.prefabs["LessonSceneSubLogic.subjectLessonCellPrefab"] = new[] { "UITableViewSubjectLessonCell" };
		t.prefabs["LessonPlayer._itemPopupView"] = new[] { "UIView" };
		t.prefabs["PlayLesson/ItemPopupView.mainView"] = new[] { "^" };
		// The lesson's animation sits on the player itself: its clip's event starts the rewards shown.
		t.prefabs["PlayLessonLogic.lessonPlayer"] = new[] { "LessonPlayer", "Animation" };
		t.prefabs["LessonPlayer._lessonAnimation"] = new[] { "=lessonPlayer" };
		t.prefabs["AnimationClip/Lesson_Play01"] = new[] { "FireEvent", "Lesson_Play_GetAnimation" };
		// The forest's result clip shows the servant won (whose card's end lets the forest go on).
		t.prefabs["FondForestResultPlayer._forestAnimation"] = new[] { "SSAnimationEventer" };
		t.prefabs["AnimationClip/Forest"] = new[] { "FireEvent", "FondForest_Show_Reward" };
		t.prefabs["FondForestLogic._bombPopup"] = new[] { "UIView" };
		t.prefabs["FondForestBombPopup._thisView"] = new[] { "^" };
		// The letter game's bar runs between its ends at its speed; its gauges are of a size to hit.
		t.prefabs["FondForestLogic._game"] = new[] { "!_minGameArea=-300", "!_maxGameArea=300", "!_gaugeSize=150", "!_speed=300" };
		t.prefabs["FondForestServantListPopupView.itemTableViewCellPrefab"] = new[] { "UITableViewItemPopupCell" };
		return t;
	}
}
