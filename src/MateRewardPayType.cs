/// <summary>
/// Reward payment kinds numbered 1 to 3; 0 has no name.
/// </summary>
public enum MateRewardPayType
{
	RandomCookie = 1,
	CertainCookie,
	Crystal
}
