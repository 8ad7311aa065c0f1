/*
 * Declares a lookup contract whose members only read: a string indexer, two token-resolving
 * methods, a script text and a last-modified time.
 */
#pragma warning disable 219, 162, 1591

using System;
using System.Diagnostics.CodeAnalysis;

using Renlerio.Core.Utility;


namespace Renlerio.MPC.Common.Web
{
    public interface IStringCacheEntry
	{
		string this[string key] { get; }
		string JavaScript { get; }
		DateTime LastModifiedDate { get; }
		string ResolveString(string token);
		string ResolveRawToken(string token);
	}
}
#pragma warning restore 219, 162, 1591
