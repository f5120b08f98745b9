// Stand-in for the device's alarm and notification service. Scheduled notifications are kept in
// memory and written to the log; none is ever shown on a screen.
using System.Collections.Generic;
using UnityEngine;

public static class NativeLocalNotification
{
	class Notification
	{
		public int id;
		public long fireTimeMillis;
		public string title;
		public string message;
		public string ticker;
	}

	static readonly SortedDictionary<int, Notification> _notifications = new SortedDictionary<int, Notification>();
	static int _lastID = 0;

	/// <summary>Schedules a notification for fireTimeMillis and returns its id (from 1 up).</summary>
	public static int Schedule(long nowMillis, long fireTimeMillis, string title, string message, string ticker)
	{
		Notification notification = new Notification { id = ++_lastID, fireTimeMillis = fireTimeMillis, title = title, message = message, ticker = ticker };
		_notifications[notification.id] = notification;
		Debug.Log("local notification " + notification.id + " in " + ((fireTimeMillis - nowMillis) / 1000) + " s: " + title + " / " + message);
		return notification.id;
	}

	public static void Cancel(int id)
	{
		if (_notifications.Remove(id))
			Debug.Log("local notification " + id + " cancelled");
	}

	public static void CancelAll()
	{
		Debug.Log("local notifications cancelled: " + _notifications.Count);
		_notifications.Clear();
	}
}
