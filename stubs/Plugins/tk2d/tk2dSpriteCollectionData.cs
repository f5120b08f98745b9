// Stand-in for 2D Toolkit's sprite collection: the component that lists a sprite atlas's
// definitions (name, material, UVs, flip). It keeps what it is given; nothing is drawn.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	// A placeholder atlas (the art is missing) holds one blank sprite.
	public tk2dSpriteDefinition[] spriteDefinitions = { new tk2dSpriteDefinition { name = "", uvs = new Vector2[4], material = new Material(Shader.Find("blank")) { mainTexture = new Texture2D(2, 2) } } };
}

[Serializable]
public class tk2dSpriteDefinition
{
	public enum FlipMode { None, Tk2d }

	public string name;
	public Material material;
	public Vector2[] uvs;
	public FlipMode flipped;
}
