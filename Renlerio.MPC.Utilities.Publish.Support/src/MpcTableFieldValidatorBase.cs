/*
 * Base for validators that normalize a single field's text before it is published. A subclass
 * loads its lookup data in Initialize and then handles each field in ValidateField, returning the
 * value to store, a context message and an optional data type. The nested helpers rewrite values
 * as invariant-culture text. Text starting with '[' passes through untouched, text that fails to
 * parse becomes null, and parsed values come back in one fixed layout.
 */
using System;
using System.Data;
using System.Globalization;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal abstract class MpcTableFieldValidatorBase
    {
        /// <summary>
        /// Must run before ValidateField, because the subclasses shown fill the dictionaries that
        /// ValidateField reads here.
        /// </summary>
        public abstract void Initialize(MpcContext pubContext);
        
        /// <summary> Validates a field </summary>
        /// <param name="dr"> Data reader containing ALL columns in the table </param>
        /// <param name="targetFieldName"> Table.Field </param>
        /// <param name="sourceValue"> The original field value </param>
        /// <param name="otherData"> Arbitrary data to pass in to refine validation logic </param>
        /// <param name="validateMessage"> The <paramref name="dr"/> data rendered out as key=value message, or null to allow the base class level routine to format the message appropriately </param>
        /// <param name="dataType"> The dataType (CT_Property.TypeData), or <see langword="null"/> </param>
        public abstract string ValidateField(IDataReader dr, string targetFieldName, string sourceValue, object otherData, out string validateMessage, out string dataType);

        



        protected static class NumberFieldValidatorUtil
        {
            /// <summary>
            /// The fixed date rendered with the invariant short date pattern gives "12/30/1899",
            /// and convTimeOnly puts it in front of every time.
            /// </summary>
            private static readonly string TimeOnlyDate = DateTime.Parse("1899-12-30", CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern, CultureInfo.InvariantCulture);
            private static readonly CultureInfo culture = CultureInfo.InvariantCulture;
            private static readonly DateTimeFormatInfo dateFormat = culture.DateTimeFormat;
            private static readonly NumberFormatInfo numFormat = culture.NumberFormat;

            private delegate string convImpl(string value);

            /// <summary>
            /// Each converter calls StartsWith on its input, so a null value throws;
            /// OptionPropFieldValidator and PriceExtFieldValidator filter out null and empty values
            /// before calling.
            /// </summary>
            private static readonly convImpl convDateTime = (val =>
            {
                if (val.StartsWith("[")) return val;
                DateTime tryMe;
                if (!DateTime.TryParse(val, dateFormat, DateTimeStyles.None, out tryMe)) return null;
                // The invariant short time pattern is 24-hour, so a parsed "2:07 PM" comes out
                // with a time part of "14:07".
                return tryMe.ToString(dateFormat.ShortDatePattern + " " + dateFormat.ShortTimePattern, dateFormat);
            });

            private static readonly convImpl convDateOnly = (val =>
            {
                if (val.StartsWith("[")) return val;
                DateTime tryMe;
                if (!DateTime.TryParse(val, dateFormat, DateTimeStyles.None, out tryMe)) return null;
                // Any parsed time part is dropped and replaced by midnight, " 00:00".
                return tryMe.ToString(dateFormat.ShortDatePattern, dateFormat) + " 00:00";
            });

            private static readonly convImpl convTimeOnly = (val =>
            {
                if (val.StartsWith("[")) return val;
                DateTime tryMe;
                if (!DateTime.TryParse(val, dateFormat, DateTimeStyles.None, out tryMe)) return null;
                // For example "2:07 PM" becomes "12/30/1899 14:07".
                return TimeOnlyDate + " " + tryMe.ToString(dateFormat.ShortTimePattern, dateFormat);
            });

            private static readonly convImpl convDouble = (val =>
            {
                if (val.StartsWith("[")) return val;
                double tryMe;
                // Exponents and currency symbols are not among the allowed styles, so "1e5"
                // returns null, while "1,234.50" parses and is written back as "1234.5".
                if (!Double.TryParse(val, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
                            | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands,
                        numFormat, out tryMe)) return null;
                return tryMe.ToString(culture.NumberFormat);
            });

            public static string Conv(string value, string format)
            {
                // The explicit format names are checked first. Otherwise
                // NumberFormatter.IsDateTimeFormat decides, and its date and time flags pick the
                // converter: date only gives convDateOnly, and neither flag gives convDouble.
                // Formats it does not treat as a date or time also fall back to convDouble.
                var convMethod =
                    format == "DateTime" ? convDateTime :
                        format == "DateOnly" ? convDateOnly :
                            format == "TimeOnly" ? convTimeOnly :
                            (NumberFormatter.IsDateTimeFormat(format, out var showsDateComponent, out var showsTimeComponent) ?
                                showsDateComponent
                                    ? showsTimeComponent
                                        ? convDateTime
                                        : convDateOnly
                                    : showsTimeComponent ? convTimeOnly : convDouble
                                : convDouble);

                return convMethod(value);
            }
        }

        protected static class BooleanFieldValidatorUtil
        {
            private static readonly CultureInfo _culture = CultureInfo.InvariantCulture;

            public static string Conv(string value)
            {
                if (value.StartsWith("[")) return value;
                // bool.TryParse accepts only the words true and false, ignoring case and
                // surrounding white space, so "1" or "yes" gives null; the output is always "True"
                // or "False".
                if (!bool.TryParse(value, out var tryMe)) return null;
                return tryMe.ToString(_culture);
            }
        }
    }
}
