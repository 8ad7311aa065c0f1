/*
 * Sources a dynamic query can use, each given the same label through EnumDisplay and through the
 * standard Description attribute.
 */
using System.ComponentModel;
using Renlerio.Common;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Util
{
	public enum DynamicQuerySourceType
	{
		[EnumDisplay("SQL Statement", 0)]
		[Description("SQL Statement")]
		SQLStatement = 0,

		[EnumDisplay("CRM Web Service", 0)]
		[Description("CRM Web Service")]
		CRMWebService = 1,

		[EnumDisplay(".NET Assembly", 0)]
		[Description(".NET Assembly")]
		DotNetAssembly = 2
	}
}
