/*
 * Turns a spreadsheet cell into a bool, double, DateTime or string according to the target
 * property's data type. GetValueConverter picks one of four nested converters, and callers go
 * through Convert, which runs the subclass's PerformConversion and turns any failure into a cell
 * exception. Each converter returns null for a null cell value and keeps a value already of its
 * type. The three non-text converters then try parsing the cell's text before a System.Convert
 * fallback.
 */
using System;
using FarPoint.CalcEngine;
using FarPoint.Web.Spread;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.WebUpload
{
	/// <summary>
	/// Takes a cell and converts its type from Excel to something useful
	/// </summary>
	abstract class ImportValueConverter
	{
		private readonly string _friendlyTypeName;

		protected IFormatProvider ParseCulture { get; private set; }

		protected ImportValueConverter(string friendlyTypeName, IFormatProvider parseCulture)
		{
			_friendlyTypeName = friendlyTypeName;
			ParseCulture = parseCulture;
		}

		/// <summary>
		/// Only Number properties flagged IsDateTime get the DateTime converter; every data type
		/// other than Boolean and Number is read as text.
		/// </summary>
		public static ImportValueConverter GetValueConverter(TargetCatPropInfo propertyInfo, IFormatProvider parseCulture)
		{
			switch (propertyInfo.DataType)
			{
				case Renlerio.MPC.Common.StateManagement.PropertyDataType.Boolean:
					return new BooleanImportValueConverter(parseCulture);
				case Renlerio.MPC.Common.StateManagement.PropertyDataType.Number:
					if (propertyInfo.IsDateTime)
						return new DateTimeImportValueConverter(parseCulture);
					return new NumberImportValueConverter(parseCulture);
				default:
					return new TextImportValueConverter(parseCulture);
			}
		}

		protected abstract object PerformConversion(Cell cell);

		/// <summary>
		/// Any exception from PerformConversion, including a throwing System.Convert fallback, is
		/// rethrown as a WebUploaderCellException of type BadTypeConversion carrying the cell and
		/// its text, which the importer reports as a warning.
		/// </summary>
		public object Convert(Cell cell)
		{
			try
			{
				return PerformConversion(cell);
			}
			catch (Exception ex)
			{
				throw new WebUploaderCellException($"Error converting to {_friendlyTypeName}: \"{cell.Text}\"", ex) {Type = UploaderMessageType.BadTypeConversion,SourceCell = cell};
			}
		}

		private sealed class BooleanImportValueConverter : ImportValueConverter
		{
			public BooleanImportValueConverter(IFormatProvider parseCulture) : base("Boolean", parseCulture)
			{
			}

			[CanBeNull]
			protected override object PerformConversion(Cell cell)
			{
				if (null == cell.Value)
					return null;

				if (cell.Value is bool)
					return cell.Value;

				if (cell.Value is BooleanExpression)
					return ((BooleanExpression) cell.Value).BooleanValue;

				// Text like "true" or "False" parses directly; numeric text maps nonzero to true,
				// so "0" gives false and "2.5" true. Only then does System.Convert try the raw
				// value.
				var input = cell.Text;
				bool boolOutput;
				if (bool.TryParse(input, out boolOutput))
					return boolOutput;

				double doubleOutput;
				if (double.TryParse(input, out doubleOutput))
					return doubleOutput != 0;

				return System.Convert.ToBoolean(cell.Value);
			}
		}

		private sealed class NumberImportValueConverter : ImportValueConverter
		{
			public NumberImportValueConverter(IFormatProvider parseCulture) : base("Number", parseCulture)
			{
			}

			[CanBeNull]
			protected override object PerformConversion(Cell cell)
			{
				if (null == cell.Value)
					return null;

				if (cell.Value is double)
					return cell.Value;

				var input = cell.Text;
				double output;
				// Tries the current thread culture first without group separators, then the user's
				// UI culture with any number style, so "1,5" can still parse under a comma-decimal
				// culture instead of being read as 15.
				if (double.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out output))
					return output;

				if (double.TryParse(input, System.Globalization.NumberStyles.Any, ParseCulture, out output))
					return output;

				return System.Convert.ToDouble(cell.Value);
			}
		}

		private sealed class DateTimeImportValueConverter : ImportValueConverter
		{
			public DateTimeImportValueConverter(IFormatProvider parseCulture) : base("DateTime", parseCulture)
			{
			}

			[CanBeNull]
			protected override object PerformConversion(Cell cell)
			{
				if (null == cell.Value)
					return null;

				if (cell.Value is DateTime)
					return cell.Value;

				var input = cell.Text;
				DateTime output;
				// The current culture is tried first; ParseCulture with surrounding whitespace
				// allowed is the second chance before System.Convert.
				if (DateTime.TryParse(input, out output))
					return output;

				if (DateTime.TryParse(input, ParseCulture, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out output))
					return output;

				return System.Convert.ToDateTime(cell.Value);
			}
		}

		private sealed class TextImportValueConverter : ImportValueConverter
		{
			public TextImportValueConverter(IFormatProvider parseCulture) : base("Text", parseCulture)
			{
			}

			[CanBeNull]
			protected override object PerformConversion(Cell cell)
			{
				if (null == cell.Value)
					return null;

				if (cell.Value is string)
					return cell.Value;

				// Non-string values such as numbers or dates come back as the cell's displayed
				// Text, not the raw value.
				return cell.Text;
			}
		}

	}
}
