/*
 * Parallel key and value lists that UIImageFont pairs by index to turn keys into sprite names.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIImageFontMapper : MonoBehaviour
{
	public List<string> imageFontKeyList;
	public List<string> imageFontValueList;
}
