/*
 * Forwards font-size and glyph queries to the Unity Font held by a UIFontFormatter. Each method
 * returns a fallback when no formatter or font is assigned.
 */
using UnityEngine;

public class AWLWFFont : MonoBehaviour
{
	public UIFontFormatter fontFormatter;

	/// <summary>
	/// originalFontSize is ignored; the result is the formatter's size, or 1.0 when there is no
	/// formatter.
	/// </summary>
	public float AdjustFontSize( int originalFontSize )
	{
		if (fontFormatter != null)
			return fontFormatter.fontSize;
		else
			return 1.0f;
	}
	
	public void RequestCharactersInTexture( string str, int fontSize, FontStyle fontStyle )
	{
		if (fontFormatter == null || fontFormatter.font == null)
			return;

		fontFormatter.font.RequestCharactersInTexture( str, fontSize, fontStyle );
	}
	
	public void GetCharacterInfo( char ch, int fontSize, FontStyle fontStyle, out CharacterInfo characterInfo )
	{
		if (fontFormatter == null || fontFormatter.font == null)
		{
			// With no font, the caller receives a default CharacterInfo.
			characterInfo = new CharacterInfo();
			return;
		}

		fontFormatter.font.GetCharacterInfo( ch, out characterInfo, fontSize, fontStyle );
	}
}
