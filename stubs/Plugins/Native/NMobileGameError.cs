// Stand-in for the NHN (Naver) mobile game SDK's error: a message for the user.
public class NMobileGameError
{
	readonly string _message;

	public NMobileGameError(string message)
	{
		_message = message;
	}

	public string getMessage()
	{
		return _message;
	}
}
