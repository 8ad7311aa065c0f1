/*
 * Serializable choice between Windows and SQL Server authentication, with an EnumDisplay label for
 * each.
 */
using System;
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Importing
{
	[Serializable]
	public enum AuthenticationType
	{
		[EnumDisplay("Windows Authentication", 0)]
		Windows = 0,

		[EnumDisplay("SQL Server Authentication", 1)]
		Sql = 1
	}
}
