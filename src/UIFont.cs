/*
 * Holds text layout settings and forwards glyph requests to the Unity Font of its UIFontFormatter,
 * supplying its own size and style.
 */
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public 		UIFontFormatter		fontFormatter;
	public 		int 				fontSize;
	public float 					characterSize = 1;
	public 		FontStyle 			fontStyle;

	public 		float 				spaceWidth;
	public 		float 				spaceHeight;
	public float 					lineSpacing = 1;
	public 		float 				letterSpacing;
	public float					strokeWidth = 1;

	public float characterHeight
	{
		// fontSize 30 with characterSize 1 gives 3; lineHeight then adds spaceHeight times
		// lineSpacing, so spaceHeight 2 and lineSpacing 1.5 make 6.
		get { return fontSize * characterSize * 0.1f; }
	}

	public float lineHeight
	{
		get { return characterHeight + spaceHeight * lineSpacing; }
	}

	public float adjustFontSize
	{
		// Falls back to 1 when there is no formatter.
		get { return fontFormatter != null ? fontFormatter.fontSize : 1; }
	}

	public void RequestCharactersInTexture(string str, int customFontSize = -1)
	{
		if (fontFormatter == null || fontFormatter.font == null)
			return;
		
		// A negative size, which is the default, means this font's own fontSize.
		if(customFontSize < 0)
		{
			customFontSize = fontSize;
		}
		
		fontFormatter.font.RequestCharactersInTexture(str, customFontSize, fontStyle);
	}
	
	public void GetCharacterInfo(char ch, out CharacterInfo characterInfo, int customFontSize)
	{
		if (fontFormatter == null || fontFormatter.font == null) {
			// Without a font the caller gets an empty CharacterInfo and no error.
			characterInfo = new CharacterInfo ();
			return;
		}
		if (customFontSize < 0) {
			customFontSize = fontSize;
		}

		fontFormatter.font.GetCharacterInfo(ch, out characterInfo, customFontSize, fontStyle);
	}

	public void CopyTo(UIFont font)
	{
		if (font == null)
			return;
		
		// The formatter is shared by reference, not duplicated.
		font.fontFormatter = fontFormatter;
		font.fontSize = fontSize;
		font.characterSize = characterSize;
		font.fontStyle = fontStyle;
		font.spaceWidth = spaceWidth;
		font.spaceHeight = spaceHeight;
		font.lineSpacing = lineSpacing;
		font.letterSpacing = letterSpacing;
		font.strokeWidth = strokeWidth;
	}
}
