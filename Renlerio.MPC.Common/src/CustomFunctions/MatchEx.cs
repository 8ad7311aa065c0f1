/*
 * Implements the MATCHEX calc-engine function, which scans one row of a reference for a search
 * value and returns the 1-based position of a match, or of the nearest smaller or larger value.
 * Evaluate first reads flag bits from column 1 of the range's row to decide whether values are
 * compared as text, dates or numbers. It then reads the optional arguments, checks a guard cell,
 * and walks the columns from left to right. The variable named error holds both the fallback
 * result and, once something matches, the position. The last step either returns that value or
 * uses the position to read a cell from a second reference.
 */
using System;

using FarPoint.CalcEngine;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;

namespace Renlerio.MPC.Common.CustomFunctions
{
	// =MATCHEX(todate("06/24/2009"),LIST!8:8,0,1,A81,5)
	// =MATCHEX("TYEVA",INFO!F:F,0,1,A81,1)
	// =MATCHEX("TYEVA",INFO!F:F,0,1,A81,1,O:O,"X")
	// 
	// 1st param is search value
	// 2nd param is the range
	// 3rd param is the row
	// 4th param is algorithm bit: 0 means exact match; 1 closest in upward direction; -1 closest in downward direction

	internal sealed class MatchEx : CustomFunctionBase
	{
		/// <summary>
		/// Mask of flag bits: when any of them is set in a row's column-1 flags, that row is
		/// treated as holding dates.
		/// </summary>
		private const BitField.Bit DateTypeFlags = (BitField.Bit)0x1C000;

		/// <summary>
		/// Three to eight arguments; positions 3 to 7 are read only when the argument count reaches
		/// them.
		/// </summary>
		public override int MinArgs
		{
			get { return 3; }
		}
		public override int MaxArgs
		{
			get { return 8; }
		}

		public override string Name
		{
			get { return "MATCHEX"; }
		}

		/// <summary>
		/// Positions 1, 5 and 6 (the search range, the value-type range and the filter range)
		/// arrive as references rather than values.
		/// </summary>
		public override bool AcceptsReference(int i)
		{
			return ((i == 1) || (i == 5) || (i == 6));
		}

		public override object Evaluate(object[] args)
		{
			var value = default(object);
			// Starts as the not-available error, so a failure before the optional fifth argument
			// is read still returns it.
			object error = CalcError.NotAvailable;

			ICalcReference valueTypeReference = null;
			ICalcReference returnRangeReference = null;
			string secondaryCellValue = string.Empty;
			// Set whenever error has been replaced by a column position; it gates the value-type
			// lookup at the end.
			bool match = false;

			try
			{
				var arg_count = args.GetUpperBound(0) + 1;
				var parentRef = args[1] as ICalcReference;
				// For an external search range, the row argument is overwritten with the parent
				// row from the reference info, or with -1 when that info is missing or is not
				// external info.
				if (parentRef != null && parentRef.IsExternal)
				{
					args[2] = (parentRef.Info as ExternalCalcReferenceInfo)?.ParentSalesCodeRow ?? -1;
				}

				// Without a reference in position 1 there is nothing to scan.
				if (!CustomFunctionUtil.TryGetICalcReference(args, 1, out ICalcReference searchRange)) return error;

				int valueType;

				// Flags come from column 1 of the range's own row and decide how args[0] and every
				// scanned cell are compared.
				var rowFlags = new BitField(searchRange.GetValue(searchRange.Row, 1));
				string textValue = String.Empty;
				string closestTextValue = String.Empty;
				double doubleValue = 0;
				double closestDoubleValue = 0;
				DateTime dtValue = new DateTime(0);
				DateTime closestDtValue = new DateTime(0);
				DateTime nullDateTime = new DateTime(0);

				// Bit 1 marks text and is tested before the date mask, so a row that has both is
				// compared as text.
				if (rowFlags.IsSet((BitField.Bit)1)) // template.TypeText
				{
					valueType = 0;
					if (args[0] != null)
						textValue = args[0].ToString();
				}
				else if (rowFlags.IsAnySet(DateTypeFlags)) // template.TypeDate
				{
					valueType = 1;
					// Dates may arrive as DateTime values or as OLE Automation serial numbers,
					// which are converted with FromOADate.
					dtValue = (args[0].GetType().Name == "DateTime") ? Convert.ToDateTime(args[0]) : DateTime.FromOADate(Convert.ToDouble(args[0]));
				}
				else
				{
					valueType = 2;
					doubleValue = Convert.ToDouble(args[0]);
				}

				// args[2] is used as a row index for the guard check below.
				int returnCol = Convert.ToInt32(args[2]);
				// Defaults to 1, the nearest value below the search value, when the fourth
				// argument is absent.
				int algorithmType = (arg_count >= 4 ? Convert.ToInt32(args[3]) : 1);

				if (arg_count >= 5)
				{
					// A fifth argument replaces the fallback result; the text "#N/A" is mapped to
					// the engine's not-available error.
					error = args[4];
					if (error.Equals("#N/A"))
						error = CalcError.NotAvailable;
				}
				else
				{
					error = CalcError.NotAvailable;
				}

				if (arg_count >= 6)
				{
					CustomFunctionUtil.TryGetICalcReference(args, 5, out var r);
					// The row of this reference supplies the final result at the matched position.
					valueTypeReference = r;
				}
				else
				{
					valueTypeReference = null;
				}

				if (arg_count >= 7)
				{
					CustomFunctionUtil.TryGetICalcReference(args, 6, out var r);
					// With seven or more arguments, a column is considered only when its cell in
					// this row, as text, equals secondaryCellValue, which stays empty unless an
					// eighth argument is given.
					returnRangeReference = r;
				}
				else
				{
					returnRangeReference = null;
				}

				if (arg_count >= 8)
				{
					secondaryCellValue = args[7].ToString();
				}
				else
				{
					secondaryCellValue = string.Empty;
				}

				// Guard: the cell at row args[2], column 3 must be non-empty, or the fallback is
				// returned before any scanning.
				value = searchRange.GetValue(returnCol, 3);
				if (value == null)
					return error;

				string strValue = value.ToString();
				if (string.Empty == strValue)
					return error;

				// Positions are 1-based relative to the range's first column: a hit in column 7 of
				// a range that starts at column 5 gives 3.
				for (int col = searchRange.Column; col < searchRange.Column + searchRange.ColumnCount; col++)
				{
					value = searchRange.GetValue(searchRange.Row, col);
					if (value != null)
					{
						if ((arg_count < 7) || (secondaryCellValue == returnRangeReference.GetValue(returnRangeReference.Row, col).ToString()))
						{
							if (valueType == 0) // template.TypeText
							{
								string textCellValue = value.ToString();

								// For algorithm values 0, 1 and -1, an equal cell ends the scan at
								// once with its position, even if a nearest candidate was recorded
								// earlier.
								if (
									((algorithmType == 0) || (algorithmType == 1) || (algorithmType == -1)) && 
									(String.Compare(textCellValue, textValue, StringComparison.Ordinal) == 0))
								{
									/* exact match */
									error = col - searchRange.Column + 1;
									match = true;
									break;
								}
								else if ((algorithmType > 0) && (String.Compare(textCellValue, textValue, StringComparison.Ordinal) < 0) && (closestTextValue == String.Empty || (String.Compare(textCellValue, closestTextValue, StringComparison.Ordinal) > 0)))
								{
									/* closest in upward, not match */
									closestTextValue = textCellValue;
									// Upward search keeps the largest cell below the search value
									// and goes on scanning; an empty closestTextValue means no
									// candidate yet. Searching "M" over "C", "K", "D" ends at the
									// position of "K".
									error = col - searchRange.Column + 1;
									match = true;
								}
								else if ((algorithmType < 0) && (String.Compare(textCellValue, textValue, StringComparison.Ordinal) > 0) && (closestTextValue == String.Empty || (String.Compare(textCellValue, closestTextValue, StringComparison.Ordinal) < 0)))
								{
									/* closest in downward, not match */
									closestTextValue = textCellValue;
									// Downward search is the mirror case: the smallest cell above
									// the search value wins.
									error = col - searchRange.Column + 1;
									match = true;
								}
							}
							else if (1 == valueType)
							{
								// template.TypeDate
								var dtCellValue = value.GetType().Name == "DateTime" ? Convert.ToDateTime(value) : DateTime.FromOADate(Convert.ToDouble(value));

								if (((algorithmType == 0) || (algorithmType == 1) || (algorithmType == -1)) && (dtCellValue == dtValue))
								{
									// Dates follow the same rules as text; the zero DateTime marks
									// that no candidate has been found yet.
									error = col - searchRange.Column + 1;
									match = true;
									break;
								}
								else if ((algorithmType > 0) && (dtCellValue < dtValue) && (closestDtValue == nullDateTime || dtCellValue > closestDtValue))
								{
									/* closest in upward, not match */
									closestDtValue = dtCellValue;
									error = col - searchRange.Column + 1;
									match = true;
								}
								else if ((algorithmType < 0) && (dtCellValue > dtValue) && (closestDtValue == nullDateTime || dtCellValue < closestDtValue))
								{
									/* closest in downward, not match */
									closestDtValue = dtCellValue;
									error = col - searchRange.Column + 1;
									match = true;
								}
							}
							else
							{
								// A cell that cannot convert to double throws, and the result
								// stays as it was when the exception was caught.
								double doubleCellValue = Convert.ToDouble(value);

								if (((algorithmType == 0) || (algorithmType == 1) || (algorithmType == -1)) && (doubleCellValue == doubleValue))
								{
									error = col - searchRange.Column + 1;
									match = true;
									break;
								}
								else if ((algorithmType > 0) && (doubleCellValue < doubleValue) && ((closestDoubleValue == 0) || (doubleCellValue > closestDoubleValue)))
								{
									/* closest in upward, not match */
									closestDoubleValue = doubleCellValue;
									// A closestDoubleValue of 0 is read as no candidate yet.
									error = col - searchRange.Column + 1;
									match = true;
								}
								else if ((algorithmType < 0) && (doubleCellValue > doubleValue) && ((closestDoubleValue == 0) || (doubleCellValue < closestDoubleValue)))
								{
									/* closest in downward, not match */
									closestDoubleValue = doubleCellValue;
									error = col - searchRange.Column + 1;
									match = true;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed; whatever error holds at this point is what the
				// method returns.
				CustomFunctionHelper.TryLogError(this, ex);
			}

			if (match && valueTypeReference != null)
			{
				// A position p is read from column p + 2 of the value-type row, so p = 1 reads
				// column 3.
				int matchColumn = Convert.ToInt16(error);
				return valueTypeReference.GetValue(valueTypeReference.Row, matchColumn + 3 - 1);
			}
			else
			{
				return error;
			}
		}
	}
}
