// The start's scene table for the club screens (see Player.Table).
public static partial class Player
{
	static Table ClubTable()
	{
		var t = new Table();
		// The club settings are the club tab of the managing screen (its TouchClubSettingButton()).
		t.logicNames["ClubSetting"] = "ClubManagingLogic";
		// The summon screen has a level button for each of the Raid sheet's levels.
		t.slots["ClubRaidSummon"] = new[] { new Slots { field = "lvButtonList", count = 3 } };
		return t;
	}
}
