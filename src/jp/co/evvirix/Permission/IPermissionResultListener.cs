using System;
using jp.co.evvirix.Permission;

namespace jp.co.evvirix.Permission
{
	/// <summary>
	/// Permission result event args.
	/// </summary>
	public class ResultEventArgs : EventArgs
	{
		
	}
	
    /// <summary>
    /// I permission result listener.
    /// </summary>
    internal interface IPermissionResultListener
    {
        /// <summary>
        /// On result.
        /// </summary>
        event System.EventHandler<ResultEventArgs> OnResult;
    }
}
