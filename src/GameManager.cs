/*
 * Bootstraps the game. Start instantiates each global manager from its prefab only if that
 * singleton's Inst is still null, then schedules Init through Invoke. Init starts loading the
 * first resource data and subscribes to the global-initialized event. That handler loads the
 * account and logs in. Two green squares drawn by OnGUI show which of these stages has completed.
 */
using UnityEngine;
using AL;

public class GameManager : MonoBehaviour
{
	#region Inspector Property
	
	[SerializeField]
	GameObject _globalManagerPrefab;

	[SerializeField]
	GameObject _downloadManagerPrefab;

	[SerializeField]
	GameObject _loginManagerPrefab;

	[SerializeField]
	GameObject _soundManagerPrefab;
	#endregion
	
	#region GUI
	/// <summary>
	/// Side length in pixels of each status light and of its texture.
	/// </summary>
	static int GreenLightSize = 20;
	static GUIStyle GreenLightStyle = new GUIStyle();

	/// <summary>
	/// Builds a 20x20 solid green texture once for the shared status-light style.
	/// </summary>
	static GameManager()
	{
		
		Color[] colors = new Color[GreenLightSize*GreenLightSize];
		for(int i = 0 ; i < colors.Length ; ++i) colors[i] = Color.green;
		
		Texture2D texture = new Texture2D(GreenLightSize,GreenLightSize);
		texture.SetPixels(colors);
		texture.Apply();
		GreenLightStyle.normal.background = texture;
	}

	bool _isInitGlobalManager;
	bool _isLogin;
	
	#endregion
	
	// Use this for initialization
	void Start () {
		
		MakeObject(GlobalManager.Inst,_globalManagerPrefab);
		MakeObject(DownloadManager.Inst,_downloadManagerPrefab);
		MakeObject(LoginManager.Inst,_loginManagerPrefab);
		MakeObject(SoundManager.Inst,_soundManagerPrefab);

		Invoke("Init",0.0f);
	}
	
	void Init()
	{
		Global.Inst.InitFirstResourceData();
		Global.Inst.evtGlobalInitialized += OnGlobalInitialized;
	}

	/// <summary>
	/// Unsubscribes so Global does not call back into a destroyed manager.
	/// </summary>
	void OnDestroy()
	{
		Global.Inst.evtGlobalInitialized -= OnGlobalInitialized;
	}

	void OnGUI()
	{
		// The first light is at x 20 and the second at x 50 (20 + 10 + 20), both at y 10.
		if(_isInitGlobalManager)
			GUI.Box(new Rect(20,10,GreenLightSize,GreenLightSize),string.Empty,GreenLightStyle);
		if(_isLogin)
			GUI.Box(new Rect(20+10+GreenLightSize,10,GreenLightSize,GreenLightSize),string.Empty,GreenLightStyle);
	}
	
	void OnGlobalInitialized()
	{
		_isInitGlobalManager = true;
		
		LSHandler.Inst.LoadAccount();
		
		LoginManager.Inst.Login(()=>{
			
			_isLogin = true;
		});


	}
	
	#region Util
	
	/// <summary>
	/// Creates the prefab only when the singleton is null; when an instance already exists, the
	/// prefab is not used.
	/// </summary>
	void MakeObject(object obj,GameObject prefab)
    {
        if(obj == null)
        {
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
			// Parenting under this object means the new manager is destroyed along with it.
			go.transform.parent = transform;
        }
    }
	#endregion
}
