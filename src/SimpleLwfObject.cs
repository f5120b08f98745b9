/*
 * Wraps an LWF movie so it can be loaded once, then shown, played, paused and hidden on demand.
 * LoadLWF installs the font renderer constructors, loads the movie with this object's texture
 * loader, unloader and data callback, then stops the root movie and deactivates the object until
 * Play is called. Textures fetched through ResourceManager are tracked in usedTextureList, and
 * DataCallBack records each texture entry by file name so ChangeTexture can rename it later. The
 * "end" event hides the object when AutoHide is set and notifies a target through SendMessage, and
 * Render is also hooked into the screenshot delegate.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;

public class SimpleLwfObject : LWFObject
{
	public Camera lwfCamera;
	public bool AutoHide = true;
	
	public GameObject DataCallbackTarget;
	public string DataCallbackMethodName;
	public GameObject endOfAnimationTarget;
	public string endOfAnimationMethodName;
	
	[SerializeField]
	private AWLWFFont _font;
	[SerializeField]
	private UIImageFont _imageFont;
	[SerializeField]
	private float _speed = 1f;
	[HideInInspector] public List<Texture> usedTextureList = new List<Texture>();

	private bool _isLoad = false;
	/// <summary>
	/// Setting a different value reapplies the frame rate through SetSpeed, and setting an equal
	/// value does nothing.
	/// </summary>
	public float speed
	{
		set
		{
			if (_speed != value)
			{
				_speed = value;
				SetSpeed();
			}
		}

		get
		{
			return _speed;
		}
	}

	public bool isLoad
	{
		get
		{
			return _isLoad;
		}
	}

	public bool isPlay
	{
		get
		{
			return lwf.rootMovie.playing;
		}
	}

	
	void Awake()
	{
		useGUILayout = false;
		// Unsubscribed again in OnDestroy, so the delegate does not keep calling Render on a
		// destroyed object.
		UICamera.preprocessMakeScreenShotDelegate += Render;
	}


    public override void OnDestroy()
    {
        base.OnDestroy();
		UICamera.preprocessMakeScreenShotDelegate -= Render;
    }

    private LWF.UnityRenderer.ISystemFontRenderer AWLabelRendererConstructor()
	{
		var renderer = new AWLabelRenderer();
		renderer.SetFont( _font );
		renderer.SetMaterial( _font.fontFormatter.font.material );
		return renderer;
	}
	
	private BitmapFont.Renderer AWImageLabelRendererConstructor()
	{
		var renderer = new AWImageLabelRenderer();
		renderer.SetImageFont( _imageFont );		
		return renderer;
	}

	private Texture2D TextureLoader(string name)
	{
		Texture2D tex = ResourceManager.Inst.LoadTexture(name);
		// Only textures that actually loaded are tracked, so the list never holds null entries.
		if (tex != null)
		{
			usedTextureList.Add(tex);
		}
		return tex;
	}

	private void TextureUnloader(Texture2D tex)
	{
		if (tex != null)
		{
			usedTextureList.Remove(tex);
		}
	}

	public void LoadLWF()
	{
		// Guards against loading twice, because a second call would register the "end" handler
		// again.
		if (!_isLoad)
		{
			if (_imageFont != null)
			{
				BitmapFont.Renderer.SetConstructor(AWImageLabelRendererConstructor);
			}

			if (_font != null)
			{
				LWF.UnityRenderer.ISystemFontRenderer.SetConstructor(AWLabelRendererConstructor);
			}

			Load(
				"lwf/" + lwfName,
				string.Empty,
				"lwffont/",
				0f, 1f, 0,
				lwfCamera: lwfCamera,
				maximizeCamera: true,
				dataCallback: DataCallBack,
				textureLoader: TextureLoader,
				textureUnloader: TextureUnloader
				);

			AddEventHandler("end", EndOfLwf);
			// The rate is 60 frames per second scaled by speed and truncated, so a speed of 0.5
			// gives 30 and a speed of 0.99 gives 59.
			lwf.SetFrameRate((int)(60f * _speed));
			lwf.rootMovie.Stop();
			// The object stays inactive after loading until Play activates it.
			gameObject.SetActive(false);

			_isLoad = true;
		}
	}

	public void Play(int frameNumber = 0)
	{
		if (!_isLoad)
		{
			return;
		}

		gameObject.SetActive(true);
		lwf.rootMovie.GotoAndPlay(frameNumber);
	}
	
	public void Stop(bool isAutoHide = true)
	{
		if (!_isLoad)
		{
			return;
		}

		lwf.rootMovie.Stop();

		if (isAutoHide)
		{
			gameObject.SetActive(false);
		}
	}

	public override void Pause()
	{
		if (!_isLoad)
		{
			return;
		}

		lwf.rootMovie.Stop();
	}

	public override void Resume()
	{
		if (!_isLoad)
		{
			return;
		}

		lwf.rootMovie.Play();
	}

	/// <summary>
	/// Keyed by each texture's file name at load time. The key is never updated, so later renames
	/// are still looked up by the first name.
	/// </summary>
	private	Dictionary<string, LWF.Format.Texture>	lwfTextureDictionary = new Dictionary<string, LWF.Format.Texture>();

	public void ChangeTexture(string originalTextureName, string newTextureName)
	{
		// Names that were not recorded by DataCallBack are ignored.
		if (lwfTextureDictionary.ContainsKey(originalTextureName))
		{
			lwfTextureDictionary[originalTextureName].filename = newTextureName;
		}
	}

	private void SetSpeed()
	{
		// The frame rate is applied inside a load callback so that a speed change made before
		// loading still takes effect.
		AddLoadCallback(
			/* load callback */	
			(LWFObject o) =>
			{
				lwf.SetFrameRate((int)(60f * _speed));
			}
		);
	}

	void Render()
	{
		if (lwf != null)
		{
			lwf.Render();
		}
	}

	private bool DataCallBack(LWF.Data data)
	{
		foreach(LWF.Format.Texture texture in data.textures)
		{
			lwfTextureDictionary[texture.filename] = texture;
		}

		// A null or empty method name skips the notification.
		if (DataCallbackTarget != null && DataCallbackMethodName != null && DataCallbackMethodName != string.Empty)
		{
			DataCallbackTarget.SendMessage(DataCallbackMethodName, data);
		}
		
		return true;
	}

	private void EndOfLwf(Movie movie, Button button)
	{
		// With AutoHide on, the object is deactivated when the movie reaches its end. With
		// AutoHide off, it is left active.
		gameObject.SetActive(AutoHide == false);

		if (endOfAnimationTarget != null && endOfAnimationMethodName != null && endOfAnimationMethodName != string.Empty)
		{
			endOfAnimationTarget.SendMessage(endOfAnimationMethodName, this);
		}
	}
}
