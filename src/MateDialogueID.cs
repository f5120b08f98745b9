/// <summary>
/// Values count up from ServerError1 at 76, so AfterFriendShip is 93.
/// </summary>
public enum MateDialogueID
{
	ServerError1 = 76,
	ServerError2,
	ServerError3,
	ServerError4,
	ServerError5,
	ServerError6,
	ServerError7,
	ServerError8,
	ServerError9,
	ServerError10,
	ServerError11,
	ServerError12,
	ServerError13,
	ServerError14,
	CrystalFailed,
	CookieFailed,
	AlreadyBuff,
	AfterFriendShip
}
