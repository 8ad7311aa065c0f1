using System;

namespace Renlerio.MPC.WinApps.Common.Data
{
	/// <summary>
	/// Names the script a script engine is about to run or has run.
	/// </summary>
	public class ScriptEngineEventArgs : EventArgs
	{
		public ScriptEngineEventArgs(ScriptType scriptType, string scriptName)
		{
			ScriptType = scriptType;
			ScriptName = scriptName;
		}

		public ScriptType ScriptType { get; }
		public string ScriptName { get; }
	}

	/// <summary>
	/// A script failed; the handler sets Action to abort the run, retry the script or skip it.
	/// </summary>
	public class ScriptEngineErrorEventArgs : ScriptEngineEventArgs
	{
		public ScriptEngineErrorEventArgs(ScriptType scriptType, string scriptName, Exception error)
			: base(scriptType, scriptName)
		{
			Error = error;
		}

		public Exception Error { get; }

		public ScriptEngineErrorAction Action { get; set; }
	}
}
