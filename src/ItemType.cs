/// <summary>
/// Item categories start at 1; a default of 0 matches no member, and 16 is skipped.
/// </summary>
public enum ItemType
{
	Material = 1,
	Product,
	Potion,
	SummonStone,
	Ticket,
	ServantSlot,
	FriendSlot,
	ServantEXP,
	LessonSpeed,
	ClubMake,
	ClubEmblem,
	Trophy,
	ExploreSlot,
	FontForestLetter,
	FondForestBomb,
	TimeMaterial = 17,
	RaidBossSummonRecipe
}
