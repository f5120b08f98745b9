/// <summary>
/// Image kinds numbered 0 to 2, so Thumb is the default.
/// </summary>
public enum ServantImageType
{
	Thumb,
	Battle,
	Card
}
