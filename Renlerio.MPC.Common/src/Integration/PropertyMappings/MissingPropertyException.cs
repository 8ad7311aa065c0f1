using System;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
	/// <summary>
	/// Thrown when a mapped property is not found and its mapping's missing behavior is Error.
	/// </summary>
	public class MissingPropertyException : Exception
	{
		public MissingPropertyException(string message)
			: base(message)
		{
		}
	}
}
