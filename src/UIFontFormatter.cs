/*
 * Pairs a Unity Font with a size value that UIFont reports as adjustFontSize.
 */
using UnityEngine;

public class UIFontFormatter : MonoBehaviour {

	public Font font;
	public float fontSize;
}
