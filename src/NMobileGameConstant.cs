public static class NMobileGameConstant
{
	public const string result = "result";
}
