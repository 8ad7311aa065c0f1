/*
 * Collects strings into a case-insensitive set that counts repeats. It writes the distinct ones
 * joined by a delimiter, either as one string or split into pieces no longer than a given length.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.Core.Utility {
	[DebuggerStepThrough]
	public sealed class UniqueDelimitedString {
		public const string DefaultDelimiter = ",";

		private readonly NullEmptyTreatment _nullEmpty;
		private readonly CaseInsensitiveDictionary<int> _items = new CaseInsensitiveDictionary<int>();

		public UniqueDelimitedString() : this(NullEmptyTreatment.IncludeDelimiter, DefaultDelimiter) { }
		public UniqueDelimitedString(NullEmptyTreatment nullEmpty) : this(nullEmpty, DefaultDelimiter) { }
		public UniqueDelimitedString(NullEmptyTreatment nullEmpty, string delimiter) {
			_nullEmpty = nullEmpty;
			Delimiter = delimiter;
		}

		public string Delimiter { get; set; }

		/// <summary>
		/// Under IncludeDelimiter, null and empty both become one empty item, which shows up as an
		/// empty field between two delimiters. Any other treatment skips them.
		/// </summary>
		public void Append(string value) {
			if (string.IsNullOrEmpty(value)) {
				if (_nullEmpty == NullEmptyTreatment.IncludeDelimiter) append(string.Empty);
			} else append(value);
		}

		public void AppendIfTrue(bool condition, string value) { if (condition) Append(value); }

		private void append(string item) {
			// The stored count is 0 for the first occurrence and rises only on repeats. Output
			// uses the keys alone.
			if (_items.ContainsKey(item)) _items[item]++;
			else _items.Add(item, 0);
		}

		public override string ToString() {
			return string.Join(Delimiter, _items.Keys.ToArray());
		}

		/// <summary>
		/// Items, taken in the keys' enumeration order, join the current piece while its length,
		/// delimiters included, stays within maxListLength; otherwise the piece is yielded and a
		/// new one starts. With a limit of 5 and items ab, cd, ef: ab,cd is 5, adding ,ef makes 8,
		/// so the pieces are ab,cd and ef. An item longer than the limit still forms a piece of its
		/// own.
		/// </summary>
		public IEnumerable<string> EnumParts(int maxListLength) {
			StringBuilder sb = null;
			int curLen = 0;
			foreach (var item in _items.Keys) {
				if (curLen == 0) {
					sb = new StringBuilder(item);
					curLen = item.Length;
				} else {
					curLen += (Delimiter.Length + item.Length);
					if (curLen <= maxListLength) {
						sb.Append(Delimiter);
						sb.Append(item);
					} else {
						yield return sb.ToString();
						sb = new StringBuilder(item);
						curLen = item.Length;
					}
				}
			}
			if (sb != null) yield return sb.ToString();
		}
	}
}
