/// <summary>
/// One change kind, Item, which as the only member equals zero.
/// </summary>
public enum ServantChangeType
{
	Item
}
