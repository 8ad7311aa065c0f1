/*
 * Helpers for picker filtering: escaping operand text for a filter expression, turning a culture
 * name into a CultureInfo for a column, and mapping a column's type flags to a BaseValueType.
 */
using System;
using System.Globalization;
using System.Text;

using Renlerio.Common.Utility;

using Renlerio.MPC.Common.Integration.Query;

namespace Renlerio.MPC.Common.Picker
{
    internal static class PickerUtil
    {
        /// <summary>
        /// What a null filter looks for: an empty value, or any non-empty value.
        /// </summary>
        internal enum NullType
        {
            Null,
            NotNull
        }

        /// <summary>
        /// Escapes text for an ADO.NET filter expression by doubling single quotes and wrapping
        /// each bracket in brackets; every other character, including * and %, is copied unchanged.
        /// For example, O'Neil [x] becomes O''Neil [[]x[]].
        /// </summary>
        internal static string CleanOperandWithoutWildcards( string operand )
        {
            int rawLength = operand.Length;
            var cleanString = new StringBuilder( rawLength );
            for( var i = 0; i < rawLength; i++ )
            {
                var currentChar = operand[i];
                switch( currentChar )
                {
                    case '\'':
                        cleanString.Append( "''" );
                        break;
                    case '[':
                    case ']':
                        cleanString.Append( "[" + currentChar + "]" );
                        break;
                    default:
                        cleanString.Append( currentChar );
                        break;
                }
            }

            return cleanString.ToString();
        }

        public static CultureInfo ParseCulture(string cultureName, PickerColumn col)
        {
            CultureInfo culture = null;
            // A null or empty name returns null without logging; an unsupported name is logged
            // with the column's name and also returns null, and col is used only in that message.
            if (!string.IsNullOrEmpty(cultureName))
            {
                try
                {
                    culture = new CultureInfo(cultureName);
                }
                catch (ArgumentException ex)
                {
                    Log.WriteException(ex, "Error applying culture to list column.  The Culture Name provided is invalid or not supported.\r\nColumn: " + col.ColumnInfo.Name + "\r\nCulture Name: " + cultureName);
                    culture = null;
                }
            }

            return culture;
        }

        public static BaseValueType GetColumnBaseValueType( PickerColumnInfo columnInfo )
        {
            // Checks run in a fixed order and the first true flag wins: a column flagged as both
            // text and numeric maps to String, and a date or time format maps to DateTime ahead of
            // numeric. A column with none of these flags falls back to String.
            if( columnInfo.IsText )
                return BaseValueType.String;
            if( columnInfo.IsBoolean )
                return BaseValueType.Boolean;
            if( columnInfo.HasDateFormat || columnInfo.HasTimeFormat )
                return BaseValueType.DateTime;
            if( columnInfo.IsNumeric )
                return BaseValueType.Decimal;
            if( columnInfo.IsGuid )
                return BaseValueType.Guid;

            return BaseValueType.String;
        }
    }
}
