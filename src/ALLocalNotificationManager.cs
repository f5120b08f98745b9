/// <summary>
/// Local notifications of the device (NativeLocalNotification): ScheduleNotification returns the
/// alarm id that CancelNotification takes.
/// </summary>
public class ALLocalNotificationManager
{
	public static int ScheduleNotification(long currentTimeMillis, long fireTimeMillis, string title, string message, string ticker)
	{
		return NativeLocalNotification.Schedule(currentTimeMillis, fireTimeMillis, title, message, ticker);
	}

	public static void CancelNotification(int alarmID)
	{
		NativeLocalNotification.Cancel(alarmID);
	}

	public static void CacelALL()
	{
		NativeLocalNotification.CancelAll();
	}
}
