/*
 * Logs the account in: version check, store version, login (the saved account, or a uid and
 * passcode), then join on the session channel (which sets the device when it changed). The
 * callbacks run only on success; callers that ask while a login is under way are answered when it
 * ends, and once logged in a login answers at once. A failure shows the server's error text; for
 * the saved account, confirming it tries again. A lost session channel ends the login state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
	static LoginManager _inst = null;
	public static LoginManager Inst { get { return _inst; } }

	bool _isLogin;
	public bool isLogin { get { return _isLogin; } }

	bool _isLoggingIn;
	List<Action> _callbacks = new List<Action>();

	void Awake()
	{
		if (_inst)
		{
			Destroy(gameObject);
			return;
		}
		_inst = this;
		Global.Inst.evtNetworkDisconnected += OnNetworkDisconnected;
	}

	void OnDestroy()
	{
		if (_inst != this)
			return;
		_inst = null;
		Global.Inst.evtNetworkDisconnected -= OnNetworkDisconnected;
	}

	void OnNetworkDisconnected()
	{
		_isLogin = false;
	}

	public void Signup(string name, string passcode, string email, Action cb)
	{
		LSHandler.Inst.doSignup(name, passcode, email, (err) =>
		{
			if (err != null)
			{
				Fail(err, null);
				return;
			}
			if (cb != null)
				cb();
		});
	}

	// With no saved account there is nothing to log in yet: the start menu signs up first.
	public void Login(Action cb)
	{
		if (_isLogin)
		{
			if (cb != null)
				cb();
			return;
		}
		if (LSHandler.Inst.isNeedSignup)
			return;
		Run((done) => LSHandler.Inst.doLogin(done), cb, () => Login(null));
	}

	public void Login(long uid, string passcode, Action cb)
	{
		_isLogin = false;
		Run((done) => LSHandler.Inst.doLogin(uid, passcode, done), cb, null);
	}

	public void AlarmSettingToServer(bool push, bool game, bool message, bool battle, bool raid, bool excep, Action<object> cb)
	{
		LSHandler.Inst.doAlarmSet(push ? 1 : 0, game ? 1 : 0, message ? 1 : 0, battle ? 1 : 0, raid ? 1 : 0, excep ? 1 : 0, cb);
	}

	void Run(Action<Action<object>> login, Action cb, Action retry)
	{
		if (cb != null)
			_callbacks.Add(cb);
		if (_isLoggingIn)
			return;
		_isLoggingIn = true;

		LSHandler.Inst.doVersion((err) =>
		{
			if (err != null)
			{
				Fail(err, retry);
				return;
			}
			if (!LSHandler.Inst.version.isAbleVersion)
			{
				Fail(DatatableManager.GetUIText(UIText.APP_LOWVERSION), null);
				return;
			}
			LSHandler.Inst.doStoreVersion((err2) =>
			{
				if (err2 != null)
				{
					Fail(err2, retry);
					return;
				}
				login((err3) =>
				{
					if (err3 != null)
					{
						Fail(err3, retry);
						return;
					}
					LSHandler.Inst.doJoin((err4) =>
					{
						if (err4 != null)
						{
							Fail(err4, retry);
							return;
						}
						_isLoggingIn = false;
						_isLogin = true;
						Global.Inst.loadState = Global.LoadState.OK;
						CheckDailyReward();
						Action[] callbacks = _callbacks.ToArray();
						_callbacks.Clear();
						foreach (Action callback in callbacks)
							callback();
					});
				});
			});
		});
	}

	// The day's first login brings the attendance rewards, told in order: the day of the month
	// (the calendar), then the days in a row; Home shows them (LSUIHandler.isExistDailyReward).
	void CheckDailyReward()
	{
		LSHandler.Inst.doDailyReward((err) =>
		{
			if (err != null || LSHandler.Inst.rewards.Count < 2)
				return;
			LSUIHandler.Inst.InitDailyReward();
			LSUIHandler.Inst.daysReward.SetData(LSHandler.Inst.rewards[0]);
			LSUIHandler.Inst.seqReward.SetData(LSHandler.Inst.rewards[1]);
			LSUIHandler.Inst.isExistDailyReward = true;
		});
	}

	// Without a retry the waiting callbacks are dropped: the player starts over from the menu.
	void Fail(object err, Action retry)
	{
		Debug.LogWarning(AL.Logger.Write("Login failed", err));
		_isLoggingIn = false;
		if (retry == null)
			_callbacks.Clear();
		SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)err), (alertView) =>
		{
			if (retry != null)
				retry();
		});
	}
}
