/*
 * Maps text keys to sprite definitions of a tk2d sprite collection. A key is first translated
 * through the UIImageFontMapper's parallel lists, falling back to the key itself, and the
 * resulting name is looked up among the collection's sprites. Both lookup tables are built lazily
 * on first use or by Preload. CopyTo clears the target's tables so they are rebuilt from its new
 * sources.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIImageFont : MonoBehaviour
{
	public tk2dSpriteCollectionData imageFontCollection;
	
	public UIImageFontMapper imageFontMapper;
	
	public float fontSize = 1;
	public float spaceWidth;
	public float spaceHeight;
	public float lineSpacing = 1;
	public float letterSpacing;
	
	/// <summary>
	/// These stay null while the mapper or collection is missing, so every lookup retries building
	/// them.
	/// </summary>
	private Dictionary<string, string> _imageNameDic;
	private Dictionary<string, tk2dSpriteDefinition> _imageDataDic;
	
	public void Preload()
	{
		if(_imageDataDic == null)
			MakeImageDataDictionary();
		
		if(_imageNameDic == null)
			MakeImageNameDictionary();
	}
	
	public tk2dSpriteDefinition GetImageData(string key)
	{
		if(_imageDataDic == null)
			MakeImageDataDictionary();
		
		string imageName = GetImageName(key);

		// A key with no mapping is used directly as a sprite name.
		if(imageName == null)
			imageName = key;

		if(_imageDataDic != null && _imageDataDic.ContainsKey(imageName))
		{
			return _imageDataDic[imageName];
		}

		return null;
	}

	public void CopyTo(UIImageFont imageFont)
	{
		if (imageFont == null)
			return;

		imageFont.imageFontCollection 	= imageFontCollection;
		imageFont.fontSize 				= fontSize;
		imageFont.spaceWidth 			= spaceWidth;
		imageFont.spaceHeight 			= spaceHeight;
		imageFont.lineSpacing 			= lineSpacing;
		imageFont.letterSpacing 		= letterSpacing;	
		imageFont.imageFontMapper 		= imageFontMapper;
		// Cleared so the copy does not keep tables built from its old collection and mapper.
		imageFont._imageNameDic 		= null;
		imageFont._imageDataDic 		= null;
	}

#region Private Method
	private string GetImageName(string key)
	{
		if(_imageNameDic == null)
			MakeImageNameDictionary();
		
		if(_imageNameDic != null && _imageNameDic.ContainsKey(key))
		{
			return _imageNameDic[key];
		}

		return null;
	}

	private void MakeImageDataDictionary()
	{
		if(imageFontCollection == null)
			return;
		
		_imageDataDic = new Dictionary<string, tk2dSpriteDefinition>(imageFontCollection.spriteDefinitions.Length);
		
		for(int i = 0; i < imageFontCollection.spriteDefinitions.Length; i++)
		{
			// Unnamed sprites are skipped; with duplicate names the later definition wins.
			if(string.IsNullOrEmpty(imageFontCollection.spriteDefinitions[i].name))
				continue;
			
			_imageDataDic[imageFontCollection.spriteDefinitions[i].name] = imageFontCollection.spriteDefinitions[i];
		}
	}

	private void MakeImageNameDictionary()
	{
		if(imageFontMapper == null)
			return;

		// Pairs are taken by index only up to the shorter list; extra entries in either list are
		// ignored, and a repeated key keeps its last value.
		int minLength = Mathf.Min(imageFontMapper.imageFontKeyList.Count,
		                          imageFontMapper.imageFontValueList.Count);

		_imageNameDic = new Dictionary<string, string>(minLength);
		
		for(int i = 0; i < minLength; i++)
		{
			_imageNameDic[imageFontMapper.imageFontKeyList[i]] = imageFontMapper.imageFontValueList[i];
		}
	}
#endregion Private Method
}
