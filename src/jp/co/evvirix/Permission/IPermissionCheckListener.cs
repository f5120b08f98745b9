using System;

namespace jp.co.evvirix.Permission
{

/// <summary>
/// Check event args.
/// </summary>
public class CheckEventArgs : EventArgs
{
	
}

/// <summary>
/// Error event arguments.
/// </summary>
public class ErrorEventArgs : EventArgs
{
	public string Error {get; set;}
}
	
/// <summary>
	/// Check listener.
	/// </summary>
	internal interface IPermissionCheckListener
	{
		/// <summary>
		/// On explain.
		/// </summary>
		event System.EventHandler<CheckEventArgs> OnExplain;
		
		/// <summary>
		/// On not explain.
		/// </summary>
		event System.EventHandler<CheckEventArgs> OnNonExplain;
		
		/// <summary>
		/// On already.
		/// </summary>
		event System.EventHandler<CheckEventArgs> OnAlready;
		
		/// <summary>
		/// OnFailed
		/// </summary>
		event System.EventHandler<ErrorEventArgs> OnFailed;
	}
}
