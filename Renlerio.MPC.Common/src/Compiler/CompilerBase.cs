using System;

namespace Renlerio.MPC.Common.Compiler
{
	/// <summary>
	/// Base of the publish-time compilers: Compile writes the compiled output to a file, and
	/// progress, warnings and errors go out through Notify, whose listeners may cancel the
	/// compile by setting Cancel on the message.
	/// </summary>
	public abstract class CompilerBase
	{
		/// <summary>
		/// Raised for every compiler message.
		/// </summary>
		public event EventHandler<CompilerMessageEventArgs> Notify;

		/// <summary>
		/// Compiles into the file at fileName.
		/// </summary>
		public abstract CompileResult Compile(string fileName);

		/// <summary>
		/// Sends the message to the listeners; false when one of them asked to cancel.
		/// </summary>
		protected bool OnNotify(CompilerMessageEventArgs e)
		{
			Notify?.Invoke(this, e);
			return !e.Cancel;
		}
	}
}
