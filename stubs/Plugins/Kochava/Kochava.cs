// Stand-in for the Kochava analytics plug-in: it keeps its app id and records no event.
using UnityEngine;

public class Kochava : MonoBehaviour
{
	public string kochavaAppId;

	public static void FireEvent(string eventName, string eventData)
	{
	}
}
