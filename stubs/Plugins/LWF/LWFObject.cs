// Stand-in for LWF's LWFObject, the component that loads and plays an LWF movie. Nothing is read
// or drawn: Load builds an empty LWF.Data (no textures), hands it to the data callback, makes the
// movie named after the file and fires the load callbacks. Update plays the movie's events (see
// LWF.cs) by game time while the object is active.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LWFObject : MonoBehaviour
{
	[NonSerialized] public LWF.LWF lwf;
	public string lwfName;

	readonly List<Action<LWFObject>> _loadCallbacks = new List<Action<LWFObject>>();
	readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

	public bool Load(string path, string texturePrefix = "", string fontPrefix = "",
		float zOffset = 0, float zRate = 1, int renderQueueOffset = 0,
		Camera lwfCamera = null, bool maximizeCamera = false,
		Func<LWF.Data, bool> dataCallback = null,
		Func<string, Texture2D> textureLoader = null,
		Action<Texture2D> textureUnloader = null)
	{
		var data = new LWF.Data();
		if (dataCallback != null && !dataCallback(data))
			return false;
		lwf = new LWF.LWF(path.Substring(path.LastIndexOf('/') + 1));
		foreach (Action<LWFObject> callback in _loadCallbacks.ToArray())
			callback(this);
		_loadCallbacks.Clear();
		return true;
	}

	public void AddLoadCallback(Action<LWFObject> callback)
	{
		if (lwf != null)
			callback(this);
		else
			_loadCallbacks.Add(callback);
	}

	public void AddEventHandler(string eventName, Action<LWF.Movie, LWF.Button> eventHandler)
	{
		AddLoadCallback(o => lwf.AddEventHandler(eventName, eventHandler));
	}

	public void SetText(string textName, string text)
	{
		_texts[textName] = text;
	}

	public void UpdateLWF(float tick, int pointX, int pointY, bool press, bool release)
	{
		if (lwf != null)
			lwf.Exec(tick);
	}

	void Update()
	{
		UpdateLWF(Time.deltaTime, int.MinValue, int.MinValue, false, false);
	}

	public virtual void Pause()
	{
		if (lwf != null)
			lwf.rootMovie.Stop();
	}

	public virtual void Resume()
	{
		if (lwf != null)
			lwf.rootMovie.Play();
	}

	public virtual void OnDestroy()
	{
		lwf = null;
	}
}
