/// <summary>
/// Mission progress in order 0 to 2, so Ing is the default.
/// </summary>
public enum MissionState
{
	Ing,
	BeforeReward,
	AfterReward
}
