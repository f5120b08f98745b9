/*
 * Requests to a named gateway of the game's web service (e.g. "sing-router"), at the URL of the
 * setting "gatewayURL" followed by the gateway's name. The callback gets the reply's result, or
 * null when the gateway failed or did not answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AL
{
	public class HTTPGateway : MsgContext
	{
		static HTTPGateway _inst = new HTTPGateway();
		public static HTTPGateway Inst { get { return _inst; } }

		HTTPGateway() : base(null, null)
		{
		}

		public void Request(string name, object[] args, Action<object> cb)
		{
			var body = new Dictionary<string, object>();
			body["args"] = args;
			Send(Global.cfg.GetString("gatewayURL", string.Empty) + name, body, (reply) =>
			{
				object err = Apply(reply);
				if (cb != null)
					cb(err == null ? reply["result"] : null);
			});
		}
	}
}
