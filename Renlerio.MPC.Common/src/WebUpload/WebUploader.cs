/*
 * Defines plain enums for the web uploader. Several give members char values, so each such
 * member's underlying int is that character's code; for example, Boolean = 'B' is 66, while the
 * unassigned None is 0.
 */
#pragma warning disable 219, 162

using System;
using System.Web;
using System.Diagnostics.CodeAnalysis;

using Renlerio.Core.Utility;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;


namespace Renlerio.MPC.Common.WebUpload
{
	public enum UploaderPropDataType
	{
		None,
		Boolean = 'B',
		Number = 'N',
		DateTime = 'D',
		Text = 'T'
	}

	public enum ColumnDefinitionType
	{
		None,
		Action,
		Property
	}

	public enum RowStopCondition
	{
		None,
		FirstEmptyRow
	}

	public enum UploaderMessageType
	{
		None,
		InternalValidation = 'I',
		BadDefinition = 'D',
		BadSpreadsheet = 'S',
		BadTargetProp = 'P',
		DefaultOptionUsed = 'O',
		BadTypeConversion = 'T',
		ValueOutOfRange = 'R',
		ValueNotInList = 'L',
		DefaultPropValueUsed = 'V',
		Generic = 'G'
	}

	public enum UploaderMessageSeverity
	{
		None,
		Error = 'E',
		Warning = 'W',
		Information = 'I'
	}

	public enum WebUploaderCacheAction
	{
		/// <summary>
		/// With no values given, Write is 0, Read is 1 and InitializeRequired is 2.
		/// </summary>
		Write,
		Read,
		InitializeRequired
	}
}

#pragma warning restore 219, 162
