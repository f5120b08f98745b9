/// <summary>
/// Item effect codes with explicit jumps, so values 7, 12, 16, 17, 19 and 20 have no name.
/// </summary>
public enum ItemEffect
{
	None,
	ServantGift,
	RegainAPRatio,
	RegainMPRatio,
	RegainAPAmount,
	RegainMPAmount,
	SummonStone,
	ServantSlot = 8,
	FriendSlot,
	ServantEXP,
	LessonSpeed,
	ExploreSlot = 13,
	FondForestLetter,
	FondForestBomb,
	RaidBossItem = 18,
	SessonBossEmergencyUp = 21,
	BossCardDropUp
}
