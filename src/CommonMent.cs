/// <summary>
/// Holds one value, PACKAGE_SHOP_ACCESS, which is 0 as the first member.
/// </summary>
public enum CommonMent
{
	PACKAGE_SHOP_ACCESS
}
