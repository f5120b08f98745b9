/// <summary>
/// The small icon of a local notification (NotificationParams.SmallIcon).
/// </summary>
public enum NotificationIcon
{
}
