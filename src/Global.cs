/*
 * The game's global state and main-thread loop. GlobalManager calls Start once and Update every
 * frame; Update waits for the thread tasks pushed before it, then runs the tasks pushed before it
 * (network replies among them) in order, then the timeouts that are due (in game time), so a run
 * repeats frame by frame. cfg holds the settings (Resources config/config). InitFirstResourceData
 * brings the client up: the router gives the server URL (SingRouter), the seed gives the resource
 * URL and index id (ResourceSeed), the resource index is loaded (ResourceManager), then the data
 * tables (DataTable), and evtGlobalInitialized is raised. A step that fails is tried again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class Global
{
	public enum LoadState
	{
		None,
		SingRouter,
		ResourceSeed,
		ResourceManager,
		DataTable,
		CheckDownload,
		CheckVersion,
		Signup,
		Login,
		Join,
		OK,
	}

	static Global _inst = new Global();
	public static Global Inst { get { return _inst; } }

	static AL.Config _cfg;
	public static AL.Config cfg
	{
		get
		{
			if (_cfg == null)
				_cfg = new AL.Config((Resources.Load("config/config") as TextAsset).text);
			return _cfg;
		}
	}

	public event Action evtGlobalInitialized;
	public event Action<LoadState> evtUpdateState;
	public event Action evtNetworkDisconnected;

	LoadState _loadState = LoadState.None;
	public LoadState loadState
	{
		get { return _loadState; }
		set
		{
			if (_loadState == value)
				return;
			_loadState = value;
			if (evtUpdateState != null)
				evtUpdateState(value);
		}
	}

	readonly object _lock = new object();
	List<Action> _tasks = new List<Action>();
	List<Task> _threadTasks = new List<Task>();
	List<KeyValuePair<float, Action>> _timeouts = new List<KeyValuePair<float, Action>>();
	bool _isInitializing;

	public void Start()
	{
		Debug.Log(AL.Logger.Write("Global.Start", "appVersion", cfg.GetNumber("appVersion", 0)));
	}

	public void Update()
	{
		Task[] threadTasks;
		Action[] tasks;
		lock (_lock)
		{
			threadTasks = _threadTasks.ToArray();
			_threadTasks.Clear();
		}
		foreach (Task task in threadTasks)
			Run(task.Wait);
		lock (_lock)
		{
			tasks = _tasks.ToArray();
			_tasks.Clear();
		}
		foreach (Action task in tasks)
			Run(task);

		float now = Time.realtimeSinceStartup;
		foreach (KeyValuePair<float, Action> timeout in _timeouts.ToArray())
		{
			if (timeout.Key > now)
				break;
			_timeouts.Remove(timeout);
			Run(timeout.Value);
		}
	}

	static void Run(Action action)
	{
		try
		{
			action();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void PushTask(Action task)
	{
		lock (_lock)
			_tasks.Add(task);
	}

	public void PushThreadTask(Action task)
	{
		lock (_lock)
			_threadTasks.Add(Task.Run(task));
	}

	public void PushTimeout(long milli, Action task)
	{
		float at = Time.realtimeSinceStartup + milli / 1000f;
		int index = _timeouts.FindIndex((t) => t.Key > at);
		_timeouts.Insert(index < 0 ? _timeouts.Count : index, new KeyValuePair<float, Action>(at, task));
	}

	public void InvokeNetworkDisconnected()
	{
		if (evtNetworkDisconnected != null)
			evtNetworkDisconnected();
	}

	public void InitFirstResourceData()
	{
		if (_isInitializing)
			return;
		_isInitializing = true;

		Action retry = () =>
		{
			_isInitializing = false;
			InitFirstResourceData();
		};

		loadState = LoadState.SingRouter;
		AL.HTTPGateway.Inst.Request("sing-router", Util.mkargs("init"), (serverURL) =>
		{
			if (serverURL == null)
			{
				Debug.LogWarning(AL.Logger.Write("Global", "sing-router did not answer"));
				PushTimeout(2000L, retry);
				return;
			}
			SingRouterHandler.Inst.serverURL = (string)serverURL;

			InitResourceData(() =>
			{
				loadState = LoadState.DataTable;
				Datatable.Inst.Load(cfg.GetString("language", "en"), LSUIHandler.Inst.language.GetLanguageType(), (failure) =>
				{
					_isInitializing = false;
					if (failure)
					{
						Debug.LogError(AL.Logger.Write("Global", "DataTable load failed"));
						return;
					}
					if (evtGlobalInitialized != null)
						evtGlobalInitialized();
				});
			}, retry, false);
		});
	}

	// showAlert: a failure asks the player before trying again; otherwise it is tried again
	// after two seconds.
	public void InitResourceData(Action cb, Action retry, bool showAlert)
	{
		Action<object> failed = (err) =>
		{
			Debug.LogWarning(AL.Logger.Write("Global", "InitResourceData", err));
			if (showAlert)
				SSAlertView.ShowConfirmAlertView(UIText.LOGIN_ALERT_NETWORKERROR, (alertView) => { retry(); });
			else
				PushTimeout(2000L, retry);
		};

		loadState = LoadState.ResourceSeed;
		LSHandler.Inst.doSeed((err) =>
		{
			if (err != null)
			{
				failed(err);
				return;
			}
			loadState = LoadState.ResourceManager;
			AL.PersistentStore.Inst.url = LSHandler.Inst.resourceURL;
			ResourceManager.Inst.LoadIndex(LSHandler.Inst.resourceID, (ok) =>
			{
				if (ok)
					cb();
				else
					failed("RESOURCE_INDEX");
			});
		});
	}
}
