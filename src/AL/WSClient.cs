/*
 * The session channel (LSHandler.doJoin): Connect opens a channel on the server and keeps its id,
 * which every later message carries. A channel that the server no longer knows, or a server that
 * no longer answers, closes it: the message gets NETWORK_CLOSE and OnClose is raised once. Close
 * from the client side raises nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AL
{
	public class WSClient : MsgContext
	{
		string _ch;

		public event Action OnClose;

		public WSClient(string url, object handler) : base(url, handler)
		{
			failCode = "NETWORK_CLOSE";
		}

		public void Connect(Action<object> cb)
		{
			Send(_url, new Dictionary<string, object>(), (reply) =>
			{
				object err = Apply(reply);
				if (err == null)
					_ch = reply["result"] as string;
				if (cb != null)
					cb(err);
				CheckClosed(err);
			});
		}

		public override void Request(object[] args, Action<object> cb)
		{
			var body = new Dictionary<string, object>();
			body["ch"] = _ch;
			body["args"] = args;
			Send(_url, body, (reply) =>
			{
				object err = Apply(reply);
				if (cb != null)
					cb(err);
				CheckClosed(err);
			});
		}

		void CheckClosed(object err)
		{
			if ((err as string) != "NETWORK_CLOSE" || _closed)
				return;
			_closed = true;
			if (OnClose != null)
				OnClose();
		}
	}
}
