using System;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
	/// <summary>
	/// A publish, unpublish or data maintenance step that cannot go on; the message is meant for
	/// the user.
	/// </summary>
	public sealed class PublishException : RenlerioExceptionBase
	{
		public PublishException(string message) : base(message) { }
		public PublishException(string message, Exception innerException) : base(message, innerException) { }
	}
}
