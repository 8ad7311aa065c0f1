/*
 * Adds a Report overload that sends a message along with the value; the type parameter is
 * contravariant.
 */
using System;

namespace Renlerio.MPC.WinApps.Common
{
	public interface IProgressNotify<in T> : IProgress<T>
	{
		void Report(T value, string message);
	}
}
