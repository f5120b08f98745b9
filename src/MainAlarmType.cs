/// <summary>
/// Alarm kinds numbered 0 to 3, with EventAlarm as the default value.
/// </summary>
public enum MainAlarmType
{
	EventAlarm,
	ChargeAlarm,
	GameAlaram,
	HelpRequestAlarm
}
