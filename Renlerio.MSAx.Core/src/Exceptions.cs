/*
 * Declares two sealed exception types on RenlerioExceptionBase, a general one and one for
 * authentication, each passing its arguments straight to the base constructor.
 */
using System;
using Renlerio.Core.Utility;

namespace Renlerio.MSAx.Core
{
	public sealed class MSAxIntegratorException : RenlerioExceptionBase
	{
		public MSAxIntegratorException(string message) : base(message) { }
		public MSAxIntegratorException(string message, Exception innerException) : base(message, innerException) { }
	}
	public sealed class MSAxIntegratorAuthenticationException : RenlerioExceptionBase
	{
		/// <summary>
		/// This is the only constructor, so creating this exception always takes an inner exception
		/// argument.
		/// </summary>
		public MSAxIntegratorAuthenticationException(string message, Exception innerException) : base(message, innerException) { }
	}

}
