/*
 * Collects string values in order and joins them with a delimiter, optionally keeping null or
 * empty values as empty entries. Items enter only through Append, which applies the
 * NullEmptyTreatment and keeps Length as the total character count of the items. Build appends a
 * sequence and joins it. Parse splits a string back into an instance using the same treatment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.Core.Utility {
    /// <summary>
    /// Represents a string of character delimited values
    /// </summary>
    [DebuggerStepThrough]
    public sealed class DelimitedString : IEnumerable<string> {

        private const NullEmptyTreatment DefaultNullEmptyTreatment = NullEmptyTreatment.IncludeDelimiter;
        public const string DefaultDelimiter = ",";

        public DelimitedString() 
            : this(NullEmptyTreatment.IncludeDelimiter, DefaultDelimiter) { 
        }

        public DelimitedString(string delimiter)
            : this(NullEmptyTreatment.IncludeDelimiter, delimiter) {
        }

        private readonly List<string> _list = new List<string>();

        public DelimitedString(NullEmptyTreatment nullEmpty, string delimiter = DefaultDelimiter) {
            NullEmptyTreatment = nullEmpty;
            Delimiter = delimiter;
            Length = 0;
        }

        /// <summary>
        /// Can change after items are added. It affects only ToString and TotalLength, because
        /// items are stored without delimiters.
        /// </summary>
        public string Delimiter { get; set; }

        /// <summary>
        /// Length of the content inside the Delimited String
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Length of the content including the Delimiters
        /// </summary>
        public int TotalLength {
            get {
                // There is one delimiter between each pair of items. For example, items "ab", ""
                // and "cde" with delimiter ", " give Length 5 and TotalLength 5 + 2 × 2 = 9, the
                // length of "ab, , cde".
                if (!string.IsNullOrEmpty(Delimiter) && _list.Count > 1) {
                    return this.Length + (Delimiter.Length * (_list.Count - 1));
                }
                return this.Length;
            }
        }

        public NullEmptyTreatment NullEmptyTreatment { get; private set; }

        public string this[int index] {
            get { return _list[index]; }
        }

        public static string Build(IEnumerable<string> values, string delimiter = DefaultDelimiter, NullEmptyTreatment nullEmpty = DefaultNullEmptyTreatment) {
            DelimitedString delString = new DelimitedString(nullEmpty, delimiter);
            delString.AppendRange(values);
            return delString.ToString();
        }

        public static DelimitedString Parse(string value, string delimiter = DefaultDelimiter, NullEmptyTreatment nullEmpty = DefaultNullEmptyTreatment) {
            DelimitedString delString = new DelimitedString(nullEmpty, delimiter);

            // A null or empty input gives no items, even when empty values are kept, rather than
            // one empty item.
            if (string.IsNullOrEmpty(value)) {
                return delString;
            }

            // ExcludeDelimiter also drops empty pieces here, so "a,,b" parses to two items.
            // IncludeDelimiter gives three items, with an empty one in the middle.
            StringSplitOptions splitOptions = (nullEmpty == NullEmptyTreatment.ExcludeDelimiter ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            string[] arr = value.Split(new string[] { delimiter }, splitOptions);
            foreach (string item in arr) {
                delString.Append(item);
            }

            return delString;
        }

        public bool Contains(string item, StringComparison comparison = StringComparison.InvariantCultureIgnoreCase) {
            // Stored entries are never null, because empty values are kept as String.Empty, so a
            // null item matches nothing.
            return _list.Any(entry => entry.Equals(item, comparison));
        }

        public void Clear() {
            _list.Clear();
            // Length must be reset along with the list, because append only ever adds to it.
            Length = 0;
        }

        public void Append(string value) {
            // Null and empty are treated alike. Under IncludeDelimiter both become an empty entry,
            // and under any other treatment they are skipped.
            if (String.IsNullOrEmpty(value)) {
                if (NullEmptyTreatment == NullEmptyTreatment.IncludeDelimiter) {
                    append(String.Empty);
                }
            } else {
                this.append(value);
            }
        }

        public void AppendRange(IEnumerable<string> values) {
            foreach (string value in values) {
                this.Append(value);
            }
        }

        public void AppendIfTrue(bool condition, string value) {
            if (condition) {
                this.Append(value);
            }
        }

        public void AppendRangeIfTrue(bool condition, IEnumerable<string> values) {
            if (condition) {
                this.AppendRange(values);
            }
        }

        public override string ToString() {
            // string.Join places the current Delimiter only between entries, never at the ends,
            // and an empty list gives an empty string.
            return string.Join(Delimiter, _list);
        }

        private void append(string value) {
            _list.Add(value);
            Length += value.Length;
        }

        public IEnumerator<string> GetEnumerator() {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _list.GetEnumerator();
        }

    }

}
