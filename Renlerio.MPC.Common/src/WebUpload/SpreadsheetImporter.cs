/*
 * Turns an uploaded spreadsheet into a grid of import and display strings for the property
 * mappings of an UploadDefinition. Import runs five steps in fixed order, each reading fields the
 * previous one set: load the bytes, select the mapped sheet, match header-row text to mappings,
 * count option rows below the header, then convert, validate and format each mapped cell. Fatal
 * problems throw WebUploaderException with text from the string lookup function; the rest go out
 * through the Message and CellMessage events and are lost when nothing subscribes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Renlerio.Core.Utility;
using FarPoint.Excel;
using FarPoint.Web.Spread;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.WebUpload
{
	public sealed class SpreadsheetImporter
	{
		private const int ColumnScanGraceBuffer = 10; //allow scanning already mapped properties to be this far behind red columns, to collect our messages

		private readonly UploadDefinition _uploadDef;
		private readonly List<ColumnToPropertyMappingDef> _propMappingDefs;
		private readonly Func<string, string> _stringCacheFunc;

		private FpSpread _fpSpread;
		private SheetView _sheet;
		private List<ActualColumnMappingSpec> _actualMappedCols;
		private int _importOptionCount;

		public event EventHandler<MessageEventArgs> Message;
		public event EventHandler<CellMessageEventArgs> CellMessage; 

		public SpreadsheetImporter(UploadDefinition uploadDef, List<ColumnToPropertyMappingDef> propMappingDefs, Func<string, string> stringCacheFunc)
		{
			_uploadDef = uploadDef;
			_propMappingDefs = propMappingDefs;
			_stringCacheFunc = stringCacheFunc;
		}

		public ImportedData Import(byte[] spreadsheetData)
		{
			readSpreadsheet(spreadsheetData);
			findMappedSheet();
			findMappedColumns();
			findRowExtent();
			return importCells();
		}

		private void readSpreadsheet(byte[] spreadsheetData)
		{
			try
			{
				_fpSpread = new FpSpread();
				using (var dataStream = new MemoryStream(spreadsheetData))
				{
					_fpSpread.OpenExcel(dataStream, ExcelOpenFlags.DoNotRecalculateAfterLoad);
				}
			}
			catch (Exception ex)
			{
				throw new WebUploaderException(_stringCacheFunc("WUP_ERR_BADFILE"), ex);
			}
		}

		private void findMappedSheet()
		{
			try
			{
				_sheet = _fpSpread.Sheets[_uploadDef.SourceSheetName];
			}
			catch (Exception ex)
			{
				throw new WebUploaderException(string.Format(_stringCacheFunc("WUP_ERR_BADSHEET"), _uploadDef.SourceSheetName), ex);
			}

			// The named sheet must also be the active sheet, or the import stops with a message
			// naming both.
			if (!_uploadDef.SourceSheetName.AreEqual(_fpSpread.ActiveSheetView.SheetName))
				throw new WebUploaderException(string.Format(_stringCacheFunc("WUP_ERR_SHEETNOTACT"), _uploadDef.SourceSheetName, _fpSpread.ActiveSheetView.SheetName));

			if (null == _sheet)
				throw new WebUploaderException(string.Format(_stringCacheFunc("WUP_ERR_BADSHEET"), _uploadDef.SourceSheetName));
		}

		private void findMappedColumns()
		{
			// Example: a header range at column 2 with 10 columns on an 8-column sheet reaches 12,
			// so a warning is raised and ColumnCount becomes 6. This writes to the
			// UploadDefinition itself, which the later steps read.
			var streachPastEdge = _uploadDef.SourceHeaderRange.Column + _uploadDef.SourceHeaderRange.ColumnCount;
			if (streachPastEdge > _sheet.ColumnCount)
			{
				addWarning(UploaderMessageType.BadSpreadsheet, string.Format(_stringCacheFunc("WUP_WRN_BADWIDTH"), _sheet.ColumnCount));
				_uploadDef.SourceHeaderRange.ColumnCount = _sheet.ColumnCount - _uploadDef.SourceHeaderRange.Column;
			}

			// Header text is matched ignoring case; two mappings whose source column names collide
			// under that comparison make ToDictionary throw.
			var colMap = _propMappingDefs.ToDictionary(col => col.SourceColumnDef.SourceColumn, StringComparer.OrdinalIgnoreCase);
			_actualMappedCols = new List<ActualColumnMappingSpec>();
			// Offsets are relative to the header range start. A range at column 2 with 5 columns
			// on a 20-column sheet gives min(18, 15) = 15, so headers up to ColumnScanGraceBuffer
			// columns past the range still match.
			var scanBoundary = Math.Min(_sheet.ColumnCount - _uploadDef.SourceHeaderRange.Column, _uploadDef.SourceHeaderRange.ColumnCount + ColumnScanGraceBuffer);
			for (var c = 0; c < scanBoundary; c++)
			{
				var cellValue = _sheet.Cells[_uploadDef.SourceHeaderRange.Row, _uploadDef.SourceHeaderRange.Column + c].Text;
				ColumnToPropertyMappingDef mapping;
				if (colMap.TryGetValue(cellValue, out mapping))
					_actualMappedCols.Add(new ActualColumnMappingSpec(mapping, c));
			}

			// Unmatched mappings flagged SkippedButShown stay with index -1 so they still reach
			// the output; other unmatched mappings are dropped after a warning.
			var missingCols = _propMappingDefs.Where(m => !_actualMappedCols.Any(a => a.DefinedMapping.SourceColumnDef.SourceColumn == m.SourceColumnDef.SourceColumn));
			foreach (var col in missingCols)
			{
				if (col.SkippedButShown)
					_actualMappedCols.Add(new ActualColumnMappingSpec(col, -1));
				else
					addWarning(UploaderMessageType.BadSpreadsheet, string.Format(_stringCacheFunc("WUP_WRN_COLNOTFOUND"), col.SourceColumnDef.SourceColumn));
			}
		}

		private void findRowExtent()
		{
			_importOptionCount = 0;

			// Rows are counted from just below the header until the first row whose header-range
			// cells all have empty text, MaxOptionCount, or the sheet end. With the header on row
			// 0, data on rows 1 to 3 and row 4 blank, the count is 3.
			var r = _uploadDef.SourceHeaderRange.Row + 1;
			while (_importOptionCount < _uploadDef.MaxOptionCount && r < _sheet.RowCount)
			{
				var empty = isRangeEmpty(_sheet, r, _uploadDef.SourceHeaderRange.Column, _uploadDef.SourceHeaderRange.ColumnCount);
				if (empty)
					break;

				_importOptionCount++;
				r++;
			}
		}

		/// <summary>
		/// Slot 0 is always the option id mapping or null; next come mappings found in the sheet by
		/// column, then -1 mappings by MappingIndex. Option id at offset 4, A at 1, B at 0 and
		/// unmatched C give [id, B, A, C].
		/// </summary>
		[NotNull]
		private List<ActualColumnMappingSpec> getOrderedColDefs()
		{
			var orderedColDefs = new List<ActualColumnMappingSpec>();
			orderedColDefs.Add(_actualMappedCols.FirstOrDefault(col => col.DefinedMapping.TargetProperty.IsOptionId)); // null if option id property not mapped

			orderedColDefs.AddRange(
				_actualMappedCols.Where(col => !col.DefinedMapping.TargetProperty.IsOptionId && col.ActualSourceColumnIndex >= 0)
												.OrderBy(col => col.ActualSourceColumnIndex)
			);

			orderedColDefs.AddRange(
				_actualMappedCols.Where(col => !col.DefinedMapping.TargetProperty.IsOptionId && -1 == col.ActualSourceColumnIndex)
												.OrderBy(col => col.DefinedMapping.MappingIndex)
			);

			return orderedColDefs;
		}

		[NotNull]
		private ImportedData importCells()
		{
			var orderedColDefs = getOrderedColDefs();
			// Values is indexed [slot, row]; c advances for every slot, a null slot 0 included, so
			// grid columns line up with orderedColDefs.
			var imported = new ImportedData(orderedColDefs, _importOptionCount);

			var c = 0;
			var userState = StateManagement.UserState.Get(true);
			var optionInfo = userState.CompatEngineGraph.CompatEngine.CategoryOptionInfo;
			var defaultOption = string.IsNullOrEmpty(_uploadDef.DefaultOptionId) ? null : optionInfo.LoadOptionById(_uploadDef.DefaultOptionId);
			var optionIdColDef = orderedColDefs[0];
			// Row option ids are read only when the definition has an option id column and its
			// mapping was found in the sheet; otherwise every row uses defaultOption, which is
			// null for a blank DefaultOptionId.
			var hasOptionIdColumn = null != _uploadDef.GetOptionIdColumn() && null != optionIdColDef && optionIdColDef.ActualSourceColumnIndex >= 0;
			foreach (var colDef in orderedColDefs)
			{
				if (null != colDef)
				{
					var propInfo = colDef.DefinedMapping.TargetProperty;
					var conv = ImportValueConverter.GetValueConverter(propInfo, userState.UILanguageCulture);
					var valid = ImportValueValidator.GetValueValidator(propInfo);
					var format = new ImportValueFormatter(propInfo);
					for (var r = 0; r < _importOptionCount; r++)
					{
						string importStringValue = null, formattedDisplayValue = null;
						Cell cell = null;

						// Skipped-but-shown and unfound columns read no cell, so cell stays null
						// and the value ends up reported as a default below.
						if (!colDef.DefinedMapping.SkippedButShown && colDef.ActualSourceColumnIndex >= 0)
						{
							var sheetRowIndex = _uploadDef.SourceHeaderRange.Row + 1 + r;
							var sheetColIndex = _uploadDef.SourceHeaderRange.Column + colDef.ActualSourceColumnIndex;
							cell = _sheet.Cells[sheetRowIndex, sheetColIndex];
							try
							{
								var convertedValue = conv.Convert(cell);
								var rowOption = defaultOption;
								if (hasOptionIdColumn)
								{
									// A row's option id is read from the mapped option id column;
									// blank or unknown ids fall back to the default option.
									var rowOptionId = _sheet.Cells[sheetRowIndex, _uploadDef.SourceHeaderRange.Column + optionIdColDef.ActualSourceColumnIndex].Value?.ToString();
									if (!string.IsNullOrEmpty(rowOptionId))
										rowOption = optionInfo.LoadOptionById(rowOptionId) ?? defaultOption;
								}
								object validValue;
								MessageEventArgs sideMessage;
								// A side message from the validator is reported against the cell,
								// while the returned value still goes on to formatting.
								validValue = valid.Validate(convertedValue, rowOption, out sideMessage);
								if (null != sideMessage)
									addCellMessage(sideMessage.Severity, sideMessage.Type, sideMessage.Msg, cell, r, c);

								importStringValue = format.FormatForImport(validValue);
								formattedDisplayValue = format.FormatForDisplay(validValue);
							}
							catch (WebUploaderCellException ex)
							{
								// A failed conversion becomes a warning and leaves
								// importStringValue null, so the cell also gets the default-value
								// message.
								addCellMessage(UploaderMessageSeverity.Warning, ex.Type, ex.Message, cell, r, c);
							}
						}
						if (null == importStringValue)
							addCellMessage(UploaderMessageSeverity.Information, UploaderMessageType.DefaultPropValueUsed,
								_stringCacheFunc("WUP_MSG_DEFPROPVAL"), cell, r, c);

						imported.Values[c, r] = new ImportedValue(importStringValue, formattedDisplayValue);
					}
				}
				c++;
			}

			return imported;
		}

		private static bool isRangeEmpty(SheetView sheet, int row, int firstColumn, int columnCount)
		{
			for (var c = 0; c < columnCount; c++)
			{
				if (!isCellEmpty(sheet.Cells[row, firstColumn + c]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Every call here leaves emptyMeansNull false, so emptiness means empty displayed Text
		/// rather than a null Value.
		/// </summary>
		private static bool isCellEmpty(Cell cell, bool emptyMeansNull = false)
		{
			return emptyMeansNull ? null == cell.Value : string.IsNullOrEmpty(cell.Text);
		}

		private void addWarning(UploaderMessageType type, string msg)
		{
			var trigger = Message;
			if (null != trigger)
				trigger(this, new MessageEventArgs(UploaderMessageSeverity.Warning, type, msg));
		}

		private void addColumnWarning(UploaderMessageType type, string msg, int c)
		{
			var trigger = CellMessage;
			if (null != trigger)
				trigger(this, new CellMessageEventArgs(UploaderMessageSeverity.Warning, type, msg, null, -1, c));
		}

		private void addCellMessage(UploaderMessageSeverity severity, UploaderMessageType type, string msg, Cell cell, int r, int c)
		{
			var trigger = CellMessage;
			if (null != trigger)
				trigger(this, new CellMessageEventArgs(severity,type,msg,cell,r,c));
		}
	}

	/// <summary>
	/// PropertyCount counts slot 0 even when it is null. IsImportingOptionId is true whenever slot
	/// 0 holds a mapping, even one whose header was not found in the sheet.
	/// </summary>
	public sealed class ImportedData
	{
		public ImportedValue[,] Values;

		public ImportedData(List<ActualColumnMappingSpec> orderedColumnMappings, int optionCount)
		{
			OrderedColumnMappings = orderedColumnMappings;
			var columnCount = orderedColumnMappings.Count;
			Values = new ImportedValue[columnCount, optionCount];
			IsImportingOptionId = orderedColumnMappings.Count > 0 && null != orderedColumnMappings[0];
		}

		public List<ActualColumnMappingSpec> OrderedColumnMappings { get; private set; }
		public bool IsImportingOptionId { get; private set; }
		public int OptionCount { get { return Values.GetLength(1); } }
		public int PropertyCount { get { return Values.GetLength(0); } }
	}

	/// <summary>
	/// ActualSourceColumnIndex is an offset from the header range start, or -1 for a
	/// skipped-but-shown mapping whose header is absent.
	/// </summary>
	[DebuggerDisplay("col:{ActualSourceColumnIndex}, prop:{DefinedMapping.TargetProperty.PropId}")]
	public sealed class ActualColumnMappingSpec
	{
		public ActualColumnMappingSpec(ColumnToPropertyMappingDef definedMapping, int actualSourceColumnIndex)
		{
			DefinedMapping = definedMapping;
			ActualSourceColumnIndex = actualSourceColumnIndex;
		}

		public ColumnToPropertyMappingDef DefinedMapping { get; private set; }
		public int ActualSourceColumnIndex { get; private set; }
	}

	[DebuggerDisplay("{ImportStringValue}")]
	public sealed class ImportedValue
	{
		public string ImportStringValue;
		public string FormattedDisplayValue;

		public ImportedValue(string importStringValue, string formattedDisplayValue)
		{
			ImportStringValue = importStringValue;
			FormattedDisplayValue = formattedDisplayValue;
		}
	}
}
