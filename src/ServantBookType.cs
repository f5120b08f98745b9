/// <summary>
/// Book kinds numbered 0 to 3; MakeUp0 through MakeUp2 are 1 to 3.
/// </summary>
public enum ServantBookType
{
	None,
	MakeUp0,
	MakeUp1,
	MakeUp2
}
