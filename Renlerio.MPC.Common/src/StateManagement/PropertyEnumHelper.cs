/*
 * Turns text read from configuration or data into property enum values and checks whether text
 * fits a property data type. The Get methods compare without regard to case by upper-casing with
 * the invariant culture, and they fall back to a default for null or unknown text, so they never
 * throw. IsTextOfDataType reuses ParseBooleanTypeText for its boolean check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Renlerio.MPC.Common.StateManagement
{
    public static class PropertyEnumHelper
    {
        public static PropertySourceType GetSourceType(string sourceText)
        {
            if (sourceText == null)
                return PropertySourceType.Constant;

            // For example, "field" and "Field" both map to Field, while "fld" falls to the default
            // Constant.
            switch (sourceText.ToUpperInvariant())
            {
                case "CONSTANT": return PropertySourceType.Constant;
                case "FIELD": return PropertySourceType.Field;
                case "FORMULA": return PropertySourceType.Formula;
                case "INPUT": return PropertySourceType.Input;
                case "LIST": return PropertySourceType.List;
                case "LOOKUP": return PropertySourceType.Lookup;
                case "MATCH": return PropertySourceType.Match;
                case "QUERY": return PropertySourceType.Query;
                case "RANGE": return PropertySourceType.Range;
                default: return PropertySourceType.Constant;
            }
        }

        public static PropertyDataType GetDataType(string dataTypeText)
        {
            if (dataTypeText == null)
                return PropertyDataType.Number;

            switch (dataTypeText.ToUpperInvariant())
            {
                case "NUMBER": return PropertyDataType.Number;
                case "TEXT": return PropertyDataType.Text;
                case "BOOLEAN": return PropertyDataType.Boolean;
                default: return PropertyDataType.Number;
            }
        }

        public static bool? ParseBooleanTypeText(string text, PropertyNullability nullability = PropertyNullability.None)
        {
            // Only when nullability is None does empty text mean false; with any other
            // nullability, empty text goes through the checks below and ends as null.
            if (nullability == PropertyNullability.None && String.IsNullOrEmpty(text))
                return false;

            bool b;
            // Boolean.TryParse accepts "true" and "false" in any letter case, so "TRUE" gives
            // true.
            if (Boolean.TryParse(text, out b))
            {
                return b;
            }

            // Of the numeric forms, "0" is false and "-1" is true; any other number, such as "1",
            // is not recognized and returns null.
            if (text == "0")
            {
                return false;
            }

            if (text == "-1")
            {
                // boolean in control always shows true if its not false, but the DB can say -1 for a boolean in
                // DATA_SELECTION.
                return true;
            }

            // Null here means the text is not a boolean, which IsTextOfDataType relies on.
            return null;
        }
        
        public static bool IsTextOfDataType(String text, PropertyDataType dataType)
        {
            // Empty or null text fits every data type, including values outside the three known
            // ones.
            if (String.IsNullOrEmpty(text))
            {
                return true;
            }

            switch (dataType)
            {
                case PropertyDataType.Number:
                    {
                        // A Number accepts any text that DateTime.TryParse can read, so date-like
                        // text passes this check as well as plain numbers.
                        DateTime dt;
                        if (DateTime.TryParse(text, out dt))
                        {
                            return true;
                        }

                        double d;
                        // NumberStyles.Any with the current culture lets through that culture's
                        // signs, thousands separators, decimal points and currency symbols; for
                        // example, "1,234.50" passes under en-US.
                        if (Double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                        {
                            return true;
                        }

                        return false;
                    }
                case PropertyDataType.Boolean:
                    return (ParseBooleanTypeText(text, PropertyNullability.None) != null);

                case PropertyDataType.Text:
                    return true;

                default:
                    return false;
            }
        }

        public static PropertyAssignLevel GetAssignLevel(string assignLevelText)
        {
            if (assignLevelText == null)
                return PropertyAssignLevel.Category;

            // These are single-letter codes and case does not matter: "s" gives SalesCode, while
            // null or any other text gives Category.
            switch (assignLevelText.ToUpperInvariant())
            {
                case "C": return PropertyAssignLevel.Category;
                case "S": return PropertyAssignLevel.SalesCode;
                case "M": return PropertyAssignLevel.ModelSalesCode;
                case "P": return PropertyAssignLevel.PriceList;
                default: return PropertyAssignLevel.Category;
            }
        }
    }
}
