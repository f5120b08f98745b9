/// <summary>
/// One animation kind, FUSION, which as the only member equals zero.
/// </summary>
public enum MateBoyAnimationType
{
	FUSION
}
