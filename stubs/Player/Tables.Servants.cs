// The start's scene table for the servants screens (see Player.Table).
public static partial class Player
{
	static Table ServantsTable()
	{
		var t = new Table();
		// The fusion entry of the dorm menu (HomeDormMenu) is the base servant pick (jobs.md 2);
		// the menu sits on Home, as its name says.
		t.logicNames["FusionServants"] = "FusionServantsSelectLogic";
		t.objects["Home"] = new[] { "HomeDormMenu" };
		// The brag popup animates its own view (PopupManager.ShowSNSPopup); a container view, since
		// a plain UIView on the root would keep the placeholder from filling its UIView fields.
		t.prefabs["prefab/ui/SNSPopup"] = new[] { "UIViewContainer" };
		// The ether summon's animation sits on the player itself: its clip's event shows the draw.
		t.prefabs["prefab/animation/EtherSummon"] = new[] { "EtherSummonPlayer", "Animation" };
		t.prefabs["EtherSummonPlayer._cardGetAnimation"] = new[] { "^" };
		// The card get's clip (shared with the ether summon, which its voice event hides) shows the
		// stars and the brag button; the other players' clips show a fusion's result and the brag button.
		t.prefabs["AnimationClip/CardSummon01"] = new[] { "FireEvent", "CardGet_Show_StarClass", "FireEvent", "SNS_Show_Brag_Button", "FireEvent", "CardGet_Play_Voice" };
		t.prefabs["AnimationClip/Fusion01"] = new[] { "FireEvent", "Fusion_Show_Result" };
		t.prefabs["AnimationClip/Change01"] = new[] { "FireEvent", "SNS_Show_Brag_Button" };
		t.prefabs["AnimationClip/Makeup01"] = new[] { "FireEvent", "SNS_Show_Brag_Button" };
		// The players' animated objects carry their clips' events up to them.
		foreach (string animation in new[] { "ServantCardGetPlayer._cardGetAnimation", "ServantFusionPlayer._servantFusionAnimation", "ServantChangePlayer._servantChangeAnimation", "ServantMakeupPlayer._makeUpAnimation" })
			t.prefabs[animation] = new[] { "SSAnimationEventer" };
		// The lists' cell prefabs, whose field names do not say the cell's kind.
		foreach (string logic in new[] { "ServantsLogic", "FusionServantsSelectLogic", "FusionServantsFusionLogic", "SellServantsLogic", "SkillUPSelectLogic", "ChargeLogic" })
			t.prefabs[logic + ".servantsTableVIewCellPrefab"] = new[] { "UITableViewServantsCell" };
		t.prefabs["ReplaceServantsLogic.servantsTableVIewCellPrefab"] = new[] { "UITableViewReplaceServantsCell" };
		t.prefabs["ServantChangeLogic.servantChangeTableVIewCellPrefab"] = new[] { "UITableViewServantChangeCell" };
		t.prefabs["ListTeamLogic.listTeamTableVIewCellPrefab"] = new[] { "UITableViewListTeamCell" };
		t.prefabs["ListTeamLogic.listAllianceTableVIewCellPrefab"] = new[] { "UITableViewAllianceCell" };
		t.prefabs["AtelierSceneLogic.recipeCellPrefab"] = new[] { "UITableViewRecipeCell" };
		t.prefabs["MyItemLogic.myItemCellPrefab"] = new[] { "UITableViewMyItemCell" };
		t.prefabs["ServantsPopupLogic.SellServantPopupCellPrefab"] = new[] { "UITableViewSellServantsPopupCell" };
		// The servants popup's holder and title are shown; only its view waits hidden.
		t.prefabs["SellServantsLogic.servantsPopupLogic"] = new[] { "ServantsPopupLogic", "+" };
		t.prefabs["ChargeLogic.servantsPopupLogic"] = new[] { "ServantsPopupLogic", "+" };
		t.prefabs["ServantsPopupLogic.PopUpTitleLabel"] = new[] { "UILabel", "+" };
		// The item detail's use button says its text in the user's language.
		t.prefabs["DetailPopupView.useItemButton"] = new[] { "UIButton", "UILocalizationSetter" };
		// The skill-up condition links back to its screen.
		t.prefabs["SkillUPCondition.mainLogic"] = new[] { "^" };
		return t;
	}
}
