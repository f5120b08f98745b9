/// <summary>
/// Names two markers: ClubName is 0 and EmblemHistory is 1.
/// </summary>
public enum ClubSettingViewMarker
{
	ClubName,
	EmblemHistory
}
