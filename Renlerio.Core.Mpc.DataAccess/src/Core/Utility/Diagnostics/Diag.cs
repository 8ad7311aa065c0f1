using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Renlerio.Core.Utility;

namespace Renlerio.Core.Utility.Diagnostics
{
    /// <summary>
    /// Common helper functions to aid in writing debug log entries that include diagnostic
    /// information about objects.
    /// </summary>
    public static class Diag
    {
        /// <summary>
        /// Marker shared by every formatter so a null reference reads differently from an empty
        /// string, which gets EmptyStr.
        /// </summary>
        const string NullStr = "(null)";
        const string EmptyStr = "(empty)";

        /// <summary> The diagnostics level at which changes of the settings are logged. </summary>
        public const int Settings = 1;

        /// <summary>
        /// Diagnostics levels (1 to 3) by kind of entry, for the DiagLog "If" methods: errors are written
        /// whenever diagnostics are on, HTTP traffic (URLs, credentials, messages) only at the most detailed level.
        /// </summary>
        public static class Level
        {
            public const int Error = 1;
            public const int Http = 3;
        }

        /// <summary>
        /// Returns a trace string containing diagnostic information about the specified object. 
        /// Ensures that the object's type and indication of a null reference are preserved.
        /// </summary>
        /// <typeparam name="T">Type of the specified object.</typeparam>
        /// <param name="obj">Object for which a diagnostic trace string is desired.</param>
        /// <param name="linePrefix">(Optional) Characters to prepend to the start of every
        /// line of the generated diagnostic string.</param>
        /// <returns>A string containing diagnostic information about the specified object.</returns>
        public static string DiagInfo<T>(T obj, string linePrefix = "")
            where T : IDiagnosticOutputable
        {
            // The object's own ToDebugString receives the same prefix, so its inner lines can
            // match the caller's indentation. It is never called on null, because ObjectInfo
            // checks for null first.
            return ObjectInfo(obj, (o) => o.ToDebugString(linePrefix));
        }

        /// <summary>
        /// Returns a string with the Type name of the given Type, and the string
        /// Converted from the given object. Use this function generally for addding
        /// diagnostic information for objects whose type is known at runtime
        /// and for which you have a means to convert it to a string.
        /// </summary>
        /// <param name="type">Type to use in the Convert.ChangeType() call
        /// and to retrieve the type's name for the return value. This should
        /// be the type that the objects is expected to convert to.</param>
        /// <param name="obj">The object to be converted. May be NULL.</param>
        /// <returns>A string '(Double) 124.56', for example.</returns>
        public static string ObjectInfo(Type type, object obj)
        {
            // Convert.ChangeType needs obj to be convertible to 'type' and throws otherwise. Only
            // the short type name is printed, so a double 124.56 with typeof(Double) gives
            // "(Double) 124.56".
            return string.Format("({0}) {1}",
                type.Name,
                (obj != null) ? Convert.ChangeType(obj, type) : NullStr);
        }

        /// <summary>
        /// Returns a string with the Type name of the given Type, and the string
        /// retrieved from the object by calling its ToString() method. Use this generic
        /// form of the function generally for addding diagnostic information for objects
        /// whose type is known at compile-time and for which you have a means to convert
        /// it to a string.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="obj">The object to be converted. May be NULL.</param>
        /// <returns>A string '(Double) 124.56', for example.</returns>
        public static string ObjectInfo<T>(this T obj)
        {
            // typeof(T) is the compile-time type, not the runtime type. A string passed as object
            // prints "(Object) ...", and a Nullable<int> prints "Nullable`1", which is why
            // NullableObjectInfo exists.
            return string.Format("({0}) {1}",
                typeof(T).Name,
                (obj != null) ? obj.ToString() : NullStr);
        }

        /// <summary>
        /// Returns a string with the Type name of T, and the string retrieved from the object
        /// by using the specified conversion function. Use this function for addding diagnostic
        /// information for objects whose type is known at compile-time and for which you do not
        /// have a way to retrieve a string conveniently using a simple type conversion.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="obj">The object to be converted. May be NULL.</param>
        /// <param name="toString">Function for trivially converting an object of type T
        /// to a string that can be included in the return value. For example, you could
        /// specify s => "{Fee} {Fee}-{Fi} {Fo} {Fum}".</param>
        /// <returns>A string '(Person) {Fee} {Fee}-{Fi} {Fo} {Fum}' if the object was not
        /// NULL, or '(Person) (null)' if it was NULL.</returns>
        public static string ObjectInfo<T>(this T obj, Func<T, string> toString)
        {
            // toString is never invoked with null. A null object yields "(TypeName) (null)"
            // without calling it.
            return string.Format("({0}) {1}",
                typeof(T).Name,
                (obj != null) ? toString(obj) : NullStr);
        }

        /// <summary>
        /// Returns the runtime type name of the object and its public instance properties with
        /// their values, '(Person) { Name = Fee, Age = 3 }' for example, or '(Person) (null)'.
        /// </summary>
        public static string Props<T>(T obj)
        {
            if (obj == null) return string.Format("({0}) {1}", typeof(T).Name, NullStr);
            var props = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name + " = " + (p.GetValue(obj) ?? NullStr));
            return string.Format("({0}) {{ {1} }}", obj.GetType().Name, string.Join(", ", props));
        }

        /// <summary>
        /// Generates a string that contains diagnostic information, including the integral value
        /// of the given enumeration value, its underlying data type, its type name, and whether
        /// the value is defined in the enumeration.
        /// </summary>
        /// <typeparam name="T">Type of the specified object, which must derived from Enum.</typeparam>
        /// <param name="obj">An enum value.</param>
        /// <returns>A string containing diagnostic information about the enum value.</returns>       
        public static string EnumInfo<T>(this T obj)
        {
            // Enums get the name plus the numeric value. Any other T falls back to the plain
            // ObjectInfo form.
            if (obj is Enum)
            {
                var type = typeof(T);
                var underlyingType = Enum.GetUnderlyingType(type);
                // IsDefined is false for values with no declared member, such as an OR of flags
                // that was not itself declared. Those print "(undefined)" while still showing the
                // number.
                string name = Enum.IsDefined(type, obj) ? Enum.GetName(type, obj) : "(undefined)"; 
                // Converting to the underlying type prints the number rather than the name again.
                // For enum Color : byte { Red = 1 }, Color.Red gives "(Color:Byte) Red:1".
                return string.Format("({0}:{1}) {2}:{3}", type.Name, underlyingType.Name, name, Convert.ChangeType(obj, underlyingType));
            }
            else
            {
                return ObjectInfo(obj);
            }
        }

        /// <summary>
        /// Returns the type name and the number written in the invariant culture, e.g. '(Int32) 1200'.
        /// </summary>
        public static string NumberInfo<T>(this T number) where T : struct, IFormattable
        {
            return string.Format("({0}) {1}", typeof(T).Name, number.ToString(null, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Generates a string that contains diagnostic information, including the type
        /// name of Nullable X, where X is the underlying type, and the string representation
        /// of the object, which might be '(null)' if it has no value.
        /// </summary>
        /// <typeparam name="T">Type of the specified object.</typeparam>
        /// <param name="obj">The object to be converted. May be NULL.</param>
        /// <returns>A string containing diagnostic information about the object.</returns>
        public static string NullableObjectInfo<T>(T obj)
        {
            var type = typeof(T);
            // Only a closed Nullable<X> takes this branch. The argument checks make the index
            // below valid.
            if (type.IsGenericType &&
                type.GetGenericTypeDefinition() == typeof(Nullable<>) &&
                type.GenericTypeArguments != null &&
                type.GenericTypeArguments.Length == 1)
            {
                var underlyingType = type.GenericTypeArguments[0];
                // Example: int? 5 gives "(Nullable<Int32>) 5". An int? with no value compares
                // equal to null and gives "(Nullable<Int32>) (null)".
                return string.Format("(Nullable<{0}>) {1}", 
                    underlyingType.Name,
                    obj != null ? obj.ToString() : NullStr);
            }
            return ObjectInfo(obj);
        }

        /// <summary>
        /// Returns a string with diagnostic contents of the given collection, 
        /// with one line per item and the specified indentation for each item.
        /// Will call ToDebugString for each element, so this will fail if any
        /// of the elements do NOT implement IDiagnosticOutputable.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="objects">The collection to be converted. May be NULL.</param>
        /// <param name="itemLinePrefix">String prefix for each line of the return string,
        /// which would typically be between 2 and 16 spaces for indentation. Cannot be null,
        /// but can be an empty string.</param>
        /// <returns>A possibly multi-line string containing diagnostic information about
        /// the specified collection of objects.</returns>
        public static string DiagListInfo<T>(
            ICollection<T> objects,
            string itemLinePrefix)
            where T : IDiagnosticOutputable
        {
            // One prefix does two jobs: it starts each row of the list and is also handed to each
            // element's ToDebugString.
            return ObjectListInfo(objects, itemLinePrefix, (o) => o.ToDebugString(itemLinePrefix));
        }

        /// <summary>
        /// Returns a string with diagnostic contents of the given collection,
        /// with one line per item and the specified indentation for each item.
        /// Calls the specified 'toString' object to convert each element
        /// to a string, with indentation applied for each element to the resulting
        /// string(s), which may be multiple lines long.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="objects">The collection to be converted. May be NULL.</param>
        /// <param name="itemLinePrefix">String prefix for each line of the return string,
        /// which would typically be between 2 and 16 spaces for indentation. Cannot be null,
        /// but can be an empty string.</param>
        /// <param name="itemToString">Function for retrieving a string for each
        /// object in the collection.</param>
        /// <returns>A possibly multi-line string containing diagnostic information about
        /// the specified collection of objects.</returns>
        public static string ObjectListInfo<T>(
            this ICollection<T> objects, 
            string itemLinePrefix, 
            Func<T, string> itemToString)
        {
            StringBuilder sb = new StringBuilder();
            // FullName includes the namespace, unlike the single-object forms, which print only
            // Name.
            sb.AppendFormat("({0}) ", typeof(T).FullName);
            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                // The count comes before the items. An empty collection produces a single line
                // with no colon and no trailing newline.
                sb.AppendFormat("(collection of {0} items)", objects.Count);
                if (objects.Count > 0)
                {
                    // Once there is at least one item, every row ends with a newline, so the whole
                    // result ends with one.
                    sb.AppendLine(":");
                    int i = 0;
                    // Handle each T object, prepending line prefix and index to each:
                    foreach (var o in objects)
                    {
                        // {1,5} right-aligns the zero-based index in five characters. With prefix
                        // "  ", item 3 starts "      3: ". The prefix goes only at the start of
                        // the row; the item's own text is appended unchanged. Indexes follow
                        // enumeration order.
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, i++, ObjectInfo(o, itemToString));
                        sb.AppendLine();
                    }
                    
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a string with diagnostic contents of the given collection, 
        /// with one line per item and the specified indentation for each item.
        /// Will call ObjectInfo for each element, implying that the elements are
        /// either simple value types or that T itself overrides the ToString() method.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="objects">The collection to be converted. May be NULL.</param>
        /// <param name="itemLinePrefix">String prefix for each line of the return string,
        /// which would typically be between 2 and 16 spaces for indentation. Cannot be null,
        /// but can be an empty string.</param>
        /// <returns>A possibly multi-line string containing diagnostic information about
        /// the specified collection of objects.</returns>
        public static string ObjectListInfo<T>(
            ICollection<T> objects, 
            string itemLinePrefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("({0}) ", typeof(T).FullName);
            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                sb.AppendFormat("(collection of {0} items)", objects.Count);
                if (objects.Count > 0)
                {
                    sb.AppendLine(":");
                    int i = 0;
                    // Handle each T object, prepending line prefix and index to each:
                    foreach (var o in objects)
                    {
                        // The element text comes from ObjectInfo passed as the conversion
                        // function, so no caller-supplied formatter is needed for this overload.
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, i++, ObjectInfo(o, ObjectInfo));
                        sb.AppendLine();
                    }
                    
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a string with diagnostic contents of the given array, 
        /// with one line per item and the specified indentation for each item.
        /// Calls the specified 'toString' object to convert each element
        /// to a string, with indentation applied for each element to the resulting
        /// string(s), which may be multiple lines long.
        /// </summary>
        /// <typeparam name="T">Type of the given object.</typeparam>
        /// <param name="objects">The collection to be converted. May be NULL.</param>
        /// <param name="itemLinePrefix">String prefix for each line of the return string,
        /// which would typically be between 2 and 16 spaces for indentation. Cannot be null,
        /// but can be an empty string.</param>
        /// <param name="itemToString">Function for retrieving a string for each
        /// object in the collection.</param>
        /// <returns>A possibly multi-line string containing diagnostic information about
        /// the specified collection of objects.</returns>
        public static string ObjectListInfo<T>(
            T[] objects,
            string itemLinePrefix,
            Func<T, string> itemToString)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("({0}) ", typeof(T).FullName);
            if (objects == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                // The same layout as the collection overloads, but the header says "array of" and
                // uses Length.
                sb.AppendFormat("(array of {0} items)", objects.Length);
                if (objects.Length > 0)
                {
                    sb.AppendLine(":");
                    int i = 0;
                    // Handle each T object, prepending line prefix and index to each:
                    foreach (var o in objects)
                    {
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, i++, ObjectInfo(o, itemToString));
                        sb.AppendLine();
                    }

                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Generates a string containing the specified string, formatted by the given function
        /// (by default, surrounded by quotation marks), or indicating that the string is null or empty.
        /// </summary>
        /// <param name="s">String to be described.</param>
        /// <param name="customFormat">(Optional) Function used to format a non-empty string.</param>
        /// <returns>The formatted string, or a marker indicating that the string is null or empty.</returns>
        public static string StringInfo(this string s, Func<string, string> customFormat = null)
        {
            // The default only wraps the value in double quotes. Quotes inside the value are not
            // escaped.
            Func<string, string> f = customFormat ?? new Func<string, string>(str => "\"" + str + "\"");
            
            // The formatter runs only on non-empty strings. Null and empty return the fixed
            // markers.
            return s != null
                ? (s.Length > 0
                    ? f(s)
                    : EmptyStr)
                : NullStr;
        }

        /// <summary>
        /// Generates a string containing diagnostic information about the specified string, but suppressing
        /// the entire string value, only indicating whether the string is null, empty or has a value.
        /// </summary>
        /// <param name="s">String to be converted to a string that hides the actual string contents in
        /// the returned description.</param>
        /// <returns>A placeholder for a suppressed value, or a marker indicating that the 
        /// string is null or empty.</returns>
        public static string SensitiveStringInfo(string s)
        {
            // Only three states are distinguishable: null, empty, or has a value. The length and
            // content of a non-empty value never appear in the output.
            return (s != null)
                ? (s.Length > 0 ? string.Format("\"{0}\"", "[value suppressed]") : EmptyStr) // no further info to hide in an empty string
                : NullStr;
        }

        /// <summary>
        /// Generates a string that contains diagnostic information about the list of strings, such 
        /// as the number of strings, followed by one line per string in the list.
        /// </summary>
        /// <param name="strings">List to be displayed. May be null, in which case a diagnostic
        /// message specifying '(null)' will be returned.</param>
        /// <param name="itemLinePrefix">String of spaces (usually) to indent each line, but an
        /// empty string can be passed to indent each line.</param>
        /// <param name="includeQuotes">Whether to include quotes around each line, or omit them.</param>
        /// <returns>A possibly multi-line string containing diagnostic information about the list.</returns>
        public static string StringListInfo(IList<string> strings, string itemLinePrefix = "", bool includeQuotes = true)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("(IList<string>) ");
            if (strings == null)
            {
                sb.Append(NullStr);
            }
            else
            {
                // The count is shown in brackets, for example "[2]:" for two strings.
                sb.AppendFormat("[{0}]", strings.Count);
                if (strings.Count > 0)
                {
                    sb.AppendLine(":");
                    int n = 0;
                    if (!includeQuotes)
                    {
                        // This ruler line appears only in unquoted mode. Five padded spaces plus
                        // two characters line up with the "    n: " index column, so the ruler
                        // starts where the raw line text starts.
                        sb.AppendFormat("{0}{1,5}  {2}", itemLinePrefix, " ", @"|-------(line contents)------- - - -");
                        sb.AppendLine();
                    }
                    // Handle each T object, prepending line prefix and index to each:
                    foreach (var s in strings)
                    {
                        // In unquoted mode the raw string is written, so a null entry and an empty
                        // entry both print nothing after the index.
                        sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, n++, 
                            includeQuotes ? StringInfo(s) : s);
                        sb.AppendLine();

                    }                    

                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Generates the string for the DateTime formatted with the default culture, along
        /// with the Kind of DateTime ('Local', 'Utc', or 'Unspecified').
        /// </summary>
        /// <param name="d">DateTime to be converted.</param>
        /// <returns>A string of the form '(DateTime:en-US) 8/11/2014 11:09:44 PM [Local]'.</returns>
        public static string DateTimeInfo(DateTime d)
        {
            // The culture is printed because it decides how the date text is laid out, and Kind is
            // appended because DateTime.ToString does not show it.
            return string.Format("(DateTime:{0}) {1} [{2}]",
                Globalization.CultureUtil.DefaultCulture,
                d.ToString(Globalization.CultureUtil.DefaultCulture),
                d.Kind.ToString());
        }

        /// <summary>
        /// Generates a string that specifies that the value is a nullable (Nullable&lt;T&gt;)
        /// type and the string value of the number. This overload uses the invariant
        /// (or 'default') culture to form the representation of the number. Placing this
        /// information in a value that is logged to the debug log (and we don't have floating
        /// point values, where this would be most useful) is a good habit to get used to,
        /// because some cultures use the , instead of . as the decimal point or digit grouping
        /// separator, in which case an SQL query-type IntervalLogger log containing that
        /// number wouldn't be interpretable. Without including the CultureInfo in each debug
        /// log message, there is no way to know what it was, unless it is the same on individual
        /// line in the debug log somewhere.
        /// </summary>
        /// <param name="n">A nullable integer value.</param>
        /// <returns>A string specifying the type of the number and the culture, and the
        /// number formatted in that culture, or '(null)'.</returns>
        public static string NumberInfo(int? n)
        {
            // The value is formatted only when HasValue is true; otherwise the null marker is
            // shown.
            return string.Format("(int?:{0}) {1}",
                Globalization.CultureUtil.DefaultCulture,
                n.HasValue ?
                    n.GetValueOrDefault().ToString(Globalization.CultureUtil.DefaultCulture) :
                    NullStr);
        }

        /// <summary>
        /// Generates a description of a number, specifying the type of the number, in this
        /// case 'int', and by formatting the number using the 'default' (or invariant) culture.
        /// Placing this information in a value that is logged to the debug log (and we don't
        /// have floating point values, where this would be most useful) is a good habit to get
        /// used to, because some cultures use the , instead of . as the decimal point or
        /// digit grouping separator, in which case an SQL query-type IntervalLogger log containing
        /// that number wouldn't be interpretable. Without including the CultureInfo in each
        /// debug log message, there is no way to know what it was, unless it is the same on individual
        /// line in the debug log somewhere.
        /// </summary>
        /// <param name="n">An integer value to be formatted.</param>
        /// <returns>A string specifying the type of the number and the culture, and the
        /// number formatted in that culture.</returns>
        public static string NumberInfo(int n)
        {
            // The culture name travels with the number, so a reader can tell which separators were
            // used. For example "(int:en-US) 1234".
            return string.Format("(int:{0}) {1}",
                Globalization.CultureUtil.DefaultCulture,
                n.ToString(Globalization.CultureUtil.DefaultCulture));
        }

        /// <summary>
        /// Generates a description of a number, specifying type and culture info, and 
        /// formatting the number to a string using the default/invariant culture info.
        /// </summary>
        /// <param name="n">A long value to be formatted.</param>
        /// <returns>A string of the form '(long:en-US) 124568'.</returns>
        public static string NumberInfo(long n)
        {
            return string.Format("(long:{0}) {1}",
                Globalization.CultureUtil.DefaultCulture,
                n.ToString(Globalization.CultureUtil.DefaultCulture));
        }

        /// <summary>
        /// Generates a description of a number, specifying type and culture info, and 
        /// formatting the number to a string using the default/invariant culture info.
        /// </summary>
        /// <param name="n">A double value to be formatted.</param>
        /// <returns>A string of the form '(double:en-US) 1.24568'.</returns>
        public static string NumberInfo(double n)
        {
            // The double keeps its default formatting in the named culture, so the decimal
            // separator depends on that culture.
            return string.Format("(double:{0}) {1}",
                Globalization.CultureUtil.DefaultCulture,                
                n.ToString(Globalization.CultureUtil.DefaultCulture));
        }

        /// <summary>
        /// Generates a description of a number, specifying type and culture info, and 
        /// formatting the number to a string using the default/invariant culture info.
        /// </summary>
        /// <param name="n">Decimal value to be formatted.</param>
        /// <returns>A string of the form '(decimal:en-US) 1.24568'.</returns>
        public static string NumberInfo(decimal n)
        {
            return string.Format("(decimal:{0}) {1}",
                Globalization.CultureUtil.DefaultCulture,
                n.ToString(Globalization.CultureUtil.DefaultCulture));
        }
    }
}
