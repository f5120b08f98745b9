// Stand-in for the NHN (Naver) mobile game SDK's constants: the keys of its JSON answers.
public static class NMobileGameConstant
{
	/// <summary>Key of an answer's payload (itself a JSON text).</summary>
	public const string result = "result";
}
