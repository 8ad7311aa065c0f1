using Renlerio.MPC.WinApps.Common.Dialogs;

namespace Renlerio.MPC.WinApps.Common.Data
{
	/// <summary>
	/// Describes action that is/should be taken if error occurs.
	/// </summary>
	public enum ScriptEngineErrorAction
	{
		/// <summary>
		/// Abort is the zero value and so the default action.
		/// </summary>
		Abort,
		Retry,
		Ignore,
	}


	public delegate void ScriptEngineEventHandler(object sender, ScriptEngineEventArgs e);
	public delegate void ScriptEngineErrorEventHandler(object sender, ScriptEngineErrorEventArgs e);
}
