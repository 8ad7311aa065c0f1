using System;

using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

using Renlerio.Common.Configuration.Settings;

using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common
{
	namespace WebUpload
	{
		/// <summary>
		/// Represents a target property in a <see cref="UploadDefinition"/>'s <see cref="UploadDefinition.PropertyList"/> and used in <see cref="ColumnToPropertyMappingDef.TargetProperty"/>.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("{PropId}: {PropLabel}")]
		public sealed class TargetCatPropInfo
		{
			/// <summary>
			/// The <see cref="MasterProperty"/>, which can be null.
			/// </summary>
			public MasterProperty MasterProp;
			/// <summary>
			/// The property ID.
			/// </summary>
			public string PropId;
			/// <summary>
			/// The property label. If null/empty, the property ID should be used instead.
			/// </summary>
			/// <seealso cref="ResolvedPropLabel"/>
			public string PropLabel;
			/// <summary>
			/// The property's Source Type.
			/// </summary>
			public string SourceType;
			/// <summary>
			/// The property data type.
			/// </summary>
			public PropertyDataType DataType;
			/// <summary>
			/// The non-localized property svalue format. May be null.
			/// </summary>
			public string DataFormat;
			/// <summary>
			/// The name of the validation list for List-based properties.
			/// </summary>
			public string SourceListName;
			/// <summary>
			/// For List-based properties this is a function that tests against the validation list.
			/// </summary>
			public Func<string, bool> IsInListFunc;
			/// <summary>
			/// If <see cref="PropLabel"/> is null this returns <see cref="PropId"/>; otherwise returns <see cref="PropLabel"/>.
			/// </summary>
			public string ResolvedPropLabel => PropLabel ?? PropId;
			/// <summary>
			/// Designates whether this property has a special "Option ID" behavior.
			/// </summary>
			public bool IsOptionId => UploadDefinition.IsOptionIdProp(PropId);
			/// <summary>
			/// Returns true if this property is a Date/Time type.
			/// </summary>
			public bool IsDateTime
			{
				get
				{
					// Only Number properties can be date/time; a Text or Boolean property with a
					// date format still reports false here.
					if (DataType != PropertyDataType.Number) return false;
					NumberFormatter.IsDateTimeFormat(DataFormat, out bool isDate, out bool isTime);
					return isDate || isTime;
				}
			}
			/// <summary>
			/// Returns the <see cref="UploaderPropDataType"/> for this property.
			/// </summary>
			public UploaderPropDataType ClientDataType
			{
				get 
				{
					switch (DataType)
					{
						case PropertyDataType.Boolean:
							return UploaderPropDataType.Boolean;
						case PropertyDataType.Number:
							// Date/time values are stored as Number, so the format decides whether
							// the client treats the column as DateTime or as a plain Number.
							return IsDateTime ? UploaderPropDataType.DateTime : UploaderPropDataType.Number;
						case PropertyDataType.Text:
							return UploaderPropDataType.Text;
						default:
							return UploaderPropDataType.None;
					}
				}
			}
			/// <summary>
			/// Returns a <see cref="TargetCatPropInfo"/> for the given Category ID and Property ID. Returns null if the
			/// property cannot be found or has no row in the property sheet.
			/// </summary>
			/// <param name="catId">The Category ID.</param>
			/// <param name="propId">The Property ID.</param>
			/// <param name="compatEngine">The <see cref="CompatEngine"/> for this publish set.</param>
			public static TargetCatPropInfo FromCompatEngine(string catId, string propId, CompatEngine compatEngine)
			{
				MasterProperty mp = compatEngine.CategoryOptionInfo.GetProperty(propId);
				// A property unknown to the category option info yields null rather than a partial
				// description.
				if (mp == null) return null;

				IPropSheetCalc psCalcObj = compatEngine.CategoryOptionInfo.PropSheet;
				int row = psCalcObj.GetCellRow(catId, propId);
				// A row of 0 means the category/property pair has no row in the property sheet.
				if (row == 0) return null;

				string srcType = psCalcObj.GetPropSource(row);
				TargetCatPropInfo tcp = new TargetCatPropInfo
				{
					MasterProp = mp,
					PropId = propId,
					PropLabel = mp.Label,
					SourceType = srcType,
					DataType = mp.DataType,
					DataFormat = mp.HasFormat ? mp.FormatString : null,
				};

				// Only List-sourced properties get SourceListName and IsInListFunc; for all others
				// both stay null.
				if (srcType == "List")
				{
					// use the query row for a dynamic list query
					row = psCalcObj.HasFlag(row, PropSheetFlag.DynamicQuery) ? psCalcObj.GetRowForDynamicQuery(row) : row;
					setListInfo(tcp, psCalcObj.GetListInfo(row), psCalcObj.HasFlag(row, PropSheetFlag.DepList), compatEngine.PublishSetId);
				}

				return tcp;
			}
			/// <summary>
			/// Sets all the list-related properties of the <paramref name="propInfo"/>.
			/// </summary>
			/// <param name="propInfo">The <see cref="TargetCatPropInfo"/> to set.</param>
			/// <param name="propSheetInfo">The string containing the list/dependent list name.</param>
			/// <param name="isDependentList">True if this "list" is a dependent list.</param>
			/// <param name="publishSetId">The publish set ID for resolving the list.</param>
			private static void setListInfo(TargetCatPropInfo propInfo,
				string propSheetInfo, bool isDependentList, int publishSetId)
			{
				// For a dependent list only the text before the first ":" is the list name, e.g.
				// "Sizes:Color" gives "Sizes"; without a colon the whole string is used.
				propInfo.SourceListName = isDependentList ? stringUpTo(propSheetInfo, ":", false) : propSheetInfo;

				Func<string, bool> inListFunc = null;
				if (isDependentList)
				{
					// The lambda reads propInfo.SourceListName each time it runs, so reassigning
					// SourceListName later changes which family is checked.
					inListFunc = v => CompatEngineCache.IsInDependentListFamily(publishSetId, propInfo.SourceListName, v);
				}
				else
				{
					ListInfo listInfo = CompatEngineCache.GetListByName(publishSetId, propInfo.SourceListName);
					// A missing or empty list leaves IsInListFunc null, and the list validator
					// then treats every non-empty value as not in the list.
					if (listInfo != null && listInfo.HasContent) inListFunc = v => listInfo.Content.HasValue(v);
				}
				propInfo.IsInListFunc = inListFunc;
			}

			/// <summary>
			/// Reduces the string to the string starting at the beginning of the string, ending with the first occurrence
			/// of <paramref name="upToThis"/>, with <paramref name="andIncluding"/> defining whether it should be set to include
			/// the <paramref name="upToThis"/> string as well.
			/// <para>If <paramref name="upToThis"/> is not found, the entire string is used in the reduction.</para>
			/// <para>Examples:</para>
			/// <para><c>stringUpTo("abcz", "z", true) == "abcz"</c></para>
			/// <para><c>stringUpTo("abcz", "z", false) == "abc"</c></para>
			/// </summary>
			/// <param name="s">The original string.</param>
			/// <param name="upToThis">The string to use for the reduction.</param>
			/// <param name="andIncluding">True to include the <paramref name="upToThis"/> string.</param>
			private static string stringUpTo(string s, string upToThis, bool andIncluding)
			{
				// Ordinal comparison, so the separator match does not depend on the current
				// culture.
				int idx = s.IndexOf(upToThis, StringComparison.Ordinal);
				string upTo = idx >= 0 ? s.Substring(0, idx + (andIncluding ? 1 : 0)) : s;
				return upTo;
			}
		}
		/// <summary>
		/// Represents a source column to target property mapping in an <see cref="UploadDefinition"/>'s <see cref="UploadDefinition.Mapping"/>.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("col:{SourceColumnDef.SourceColumn} -> prop:{TargetProperty.PropId}")]
		public sealed class ColumnToPropertyMappingDef
		{
			/// <summary>
			/// This is the index of this mapping relative to the other zero based column mappings, commonly used for
			/// indexing <see cref="UploadDefinition.Mapping"/> collection.
			/// </summary>
			public int MappingIndex { get; set; }
			/// <summary>
			/// The <see cref="ColumnDefinitionInfo"/> from the <see cref="UploadDefinition.ColumnDefinition"/>.
			/// </summary>
			public ColumnDefinitionInfo SourceColumnDef { get; set; }
			/// <summary>
			/// The <see cref="TargetCatPropInfo"/> from the <see cref="UploadDefinition.PropertyList"/>.
			/// </summary>
			public TargetCatPropInfo TargetProperty { get; set; }
			/// <summary>
			/// True if this is one of the "skipped" parent table columns that was shown to the user. If so this is
			/// essentially a dummy mapping that is ignored.
			/// </summary>
			public bool SkippedButShown { get; set; }
		}
		/// <summary>
		/// Provides the data of an uploader message: its severity, type and text.
		/// </summary>
		public class MessageEventArgs : EventArgs
		{
			/// <summary>
			/// The Upload message severity.
			/// </summary>
			public UploaderMessageSeverity Severity;
			/// <summary>
			/// The Upload message type.
			/// </summary>
			public UploaderMessageType Type;
			/// <summary>
			/// The message.
			/// </summary>
			public string Msg;
			/// <summary>
			/// Initialize a new MessageEventArgs with the given <paramref name="severity"/>,
			/// <paramref name="type"/>, and <paramref name="msg"/>.
			/// </summary>
			public MessageEventArgs(UploaderMessageSeverity severity, UploaderMessageType type, string msg)
			{
				// Fields are public and mutable, so handlers can change the severity or text after
				// construction.
				Severity = severity;
				Type = type;
				Msg = msg;
			}
		}
		/// <summary>
		/// Provides the data of an uploader message that refers to a cell of the source sheet.
		/// </summary>
		public sealed class CellMessageEventArgs : MessageEventArgs
		{
			/// <summary>
			/// The Excel cell (optional).
			/// </summary>
			public Cell Cell;
			/// <summary>
			/// The 0-based row index of the cell (optional).
			/// </summary>
			public int R;
			/// <summary>
			/// The 0-based column index of the cell (optional).
			/// </summary>
			public int C;
			/// <summary>
			/// Initialize a new CellMessageEventArgs with the given <paramref name="severity"/>,
			/// <paramref name="type"/>, <paramref name="msg"/>, and cell and row&amp;column indexes.
			/// </summary>
			public CellMessageEventArgs(UploaderMessageSeverity severity, UploaderMessageType type, string msg, Cell cell, int r, int c)
				: base(severity, type, msg)
			{
				// R and C are stored independently of Cell; nothing here keeps them consistent
				// with the Cell reference.
				Cell = cell;
				R = r;
				C = c;
			}
			/// <summary>
			/// Returns the string representation of the Cell reference.
			/// </summary>
			public string CellStr => Cell?.ToString(ReferenceStyle.A1);
		}

		/// <summary>
		/// Represents a validator of property value, for the purpose of checking the value is compatible with the property type information.
		/// </summary>
		abstract class ImportValueValidator
		{
			protected TargetCatPropInfo PropertyInfo { get; private set; }

			protected ImportValueValidator(TargetCatPropInfo propertyInfo)
			{
				PropertyInfo = propertyInfo;
			}

			public static ImportValueValidator GetValueValidator(TargetCatPropInfo propertyInfo)
			{
				// Source types are matched by exact, case-sensitive string; any other value,
				// including null, gets the pass-through validator.
				switch (propertyInfo.SourceType)
				{
					case "List":
						return new ListImportValueValidator(propertyInfo);
					case "Range":
						return new RangeImportValueValidator(propertyInfo);
					default:
						return new TrivialImportValueValidator(propertyInfo);
				}
			}

			/// <summary>
			/// Returns the value to import, which may be replaced or set to null; warning is null
			/// when there is nothing to report.
			/// </summary>
			public abstract object Validate(object value, UserOption option, out MessageEventArgs warning);

			/// <summary>
			/// Represents a dummy validator, that does not validate anything, it just pass through the value as it is to the caller.
			/// </summary>
			sealed class TrivialImportValueValidator : ImportValueValidator
			{
				public TrivialImportValueValidator(TargetCatPropInfo propertyInfo) : base(propertyInfo)
				{
				}

				public override object Validate(object value, UserOption option, out MessageEventArgs warning)
				{
					warning = null;
					return value;
				}

			}

			/// <summary>
			/// Represents a validator that checks whether a value is in a named option list.
			/// </summary>
			sealed class ListImportValueValidator : ImportValueValidator
			{
				public ListImportValueValidator(TargetCatPropInfo propertyInfo) : base(propertyInfo)
				{
				}

				public override object Validate(object value, UserOption option, out MessageEventArgs warning)
				{
					warning = null;
					// The value must be a string or null; any other type makes the cast throw.
					string strValue = (string)value;
					// The null check keeps a property without a usable list from throwing; it
					// still counts the value as not in the list.
					bool isInList = PropertyInfo.IsInListFunc != null && PropertyInfo.IsInListFunc(strValue);
					// Null or empty cells are never reported, whether or not the list accepts
					// them.
					if (!string.IsNullOrEmpty(strValue) && !isInList)
					{
						SiteSettings.UserInterfaceSettings.UploaderDialogSettings ds = ExpSettings.Site.UserInterface.Dialogs.UploaderDialog;
						// PreventUploadWithInvalidListValues takes precedence over
						// IgnoreInvalidListValues; the value is returned unchanged and the Error
						// severity is what stops the import.
						if (ds.PreventUploadWithInvalidListValues)
						{
							warning = new MessageEventArgs(UploaderMessageSeverity.Error, UploaderMessageType.ValueNotInList,
							string.Format("Value not found in list {0}: \"{1}\". Import cannot continue.", PropertyInfo.SourceListName, strValue));
						}
						else
						{
							if (ds.IgnoreInvalidListValues)
							{
								warning = new MessageEventArgs(UploaderMessageSeverity.Warning, UploaderMessageType.ValueNotInList,
									string.Format("Value not found in list {0} and will be ignored: \"{1}\"", PropertyInfo.SourceListName, strValue));
								// Returning null drops the cell value while the import continues.
								value = null;	// Value is removed from further processing
							}
							else
							{
								// The value is returned unchanged and only a warning is raised.
								warning = new MessageEventArgs(UploaderMessageSeverity.Warning, UploaderMessageType.ValueNotInList,
									string.Format("Value not found in list {0} but will be imported anyway: \"{1}\"", PropertyInfo.SourceListName, strValue));
							}
						}
					}
					return value;
				}
			}

			/// <summary>
			/// Represents a validator that checks the value against the range defined in the category option document.
			/// </summary>
			sealed class RangeImportValueValidator : ImportValueValidator
			{
				public RangeImportValueValidator(TargetCatPropInfo propertyInfo) : base(propertyInfo)
				{
				}

				public override object Validate(object value, UserOption option, out MessageEventArgs warning)
				{
					warning = null;
					// Without a value or an option there is no range to check against, so the
					// value passes through unchanged.
					if (value != null && option != null)
					{
						// A non-null value must be a boxed double here; an int or a string makes
						// the cast throw.
						double doubleValue = (double)value;
						// The range is looked up per option, so the same property can have
						// different limits on different options.
						NumericRange<double> range = option.Category.GetRange(PropertyInfo.PropId, option.Id);
						// Bounds are inclusive, so a value equal to either end is accepted without
						// a warning.
						if (!range.Includes(doubleValue, RangeBoundsCheck.Inclusive))
						{
							double newValue = range.Constrain(doubleValue);
							warning = new MessageEventArgs(UploaderMessageSeverity.Warning, UploaderMessageType.ValueOutOfRange,
								string.Format("Value ({0}) will be constrained to range [{1}]; new value: {2}", doubleValue, range, newValue));
							// The constrained value replaces the original, and the message shows
							// both, e.g. "Value (12) will be constrained to range [...]; new
							// value: ..." with the range's own text.
							return newValue;
						}
					}
					return value;
				}
			}
		}
		/// <summary>
		/// Represents a range of cells (vertical and/or horizontal).
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("{Row},{Column} +{RowCount},{ColumnCount}")]
		public sealed class CellRangeInfo
		{
			/// <summary>
			/// The 0-based top row of the range.
			/// </summary>
			public int Row { get; set; }
			/// <summary>
			/// The 0-based left column of the range.
			/// </summary>
			public int Column { get; set; }
			/// <summary>
			/// The number of rows in the range.
			/// </summary>
			public int RowCount { get; set; }
			/// <summary>
			/// The number of columns in the range.
			/// </summary>
			public int ColumnCount { get; set; }
			/// <summary>
			/// Initialize a new CellRangeInfo with the given <paramref name="row"/>, <paramref name="column"/>,
			/// <paramref name="rowCount"/>, and <paramref name="columnCount"/>.
			/// </summary>
			public CellRangeInfo(int row, int column, int rowCount, int columnCount)
			{
				Row = row;
				Column = column;
				RowCount = rowCount;
				ColumnCount = columnCount;
			}
		}
	}
}
