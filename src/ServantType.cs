/// <summary>
/// Servant kinds numbered 1 to 5; a default 0 matches no member.
/// </summary>
public enum ServantType
{
	Servant = 1,
	Monster,
	EXPJoker,
	FusionJoker4,
	FusionLesser
}
