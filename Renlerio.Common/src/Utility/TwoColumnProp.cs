/*
 * Holds named pairs of strings parsed from a property string, keyed case-insensitively by property
 * name. parse runs a regex over the text and adds each captured name with its first and second
 * values. When the text carries no names, it adds a single pair under a default name. add merges
 * into an existing entry rather than replacing it, and ToString writes the entries back in brace
 * form.
 */
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.Common;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Utility {
	public sealed class TwoColumnProp {
		/// <summary>
		/// This counter produces the generated names and belongs to the instance, so successive
		/// unnamed parses get prop01, prop02 and so on.
		/// </summary>
		private int _autoPropId;
		private readonly CaseInsensitiveDictionary<StringPair> _dict = new CaseInsensitiveDictionary<StringPair>();

		public TwoColumnProp() { }
		public TwoColumnProp(string propertyString) : this() { parse(propertyString, getAutoPropName()); }
		public TwoColumnProp(string propertyString, string defaultProperty) : this() { parse(propertyString, defaultProperty); }

		private string getAutoPropName() {
			return string.Format("prop{0:00}", ++_autoPropId);
		}

		/// <summary>
		/// Null, empty or non-matching text adds nothing. The PROP, FIRST and SECOND captures are
		/// read by the same index, so the i-th name pairs with the i-th first and second values.
		/// </summary>
		private void parse(string propertyString, string defaultProperty) {
			if (!string.IsNullOrEmpty(propertyString)) {
				RegTwoColumnPropSpec regex = new RegTwoColumnPropSpec();
				var match = regex.Match(propertyString);
				if (match.Success) {
					var propGroup = match.Groups["PROP"].Captures;
					var firstGroup = match.Groups["FIRST"].Captures;
					var secondGroup = match.Groups["SECOND"].Captures;

					// the string wasn't of the form p:{f;s} but rather ...f;sp...
					if (propGroup.Count == 0) {
						add(defaultProperty, new StringPair(firstGroup[0].Value, secondGroup[0].Value));
					} else {
						for (int i = 0; i < propGroup.Count; i++) {
							string prop = propGroup[i].Value;
							StringPair pair = new StringPair(firstGroup[i].Value, secondGroup[i].Value);
							add(prop, pair);
						}
					}
				}
			}
		}

		public void MergeInto(string propertyString) {
			parse(propertyString, getAutoPropName());
		}

		public void MergeInto(string propertyString, string defaultProperty) {
			parse(propertyString, defaultProperty);
		}

		/// <summary>
		/// Both strings share one counter. An unnamed pair in the first string lands under prop01
		/// and one in the second under prop02, so the two are kept apart rather than merged.
		/// </summary>
		public static TwoColumnProp Merge(string propertyString1, string propertyString2) {
			var prop = new TwoColumnProp(propertyString1);
			prop.MergeInto(propertyString2);
			return prop;
		}

		public int Count() {
			return _dict.Count;
		}

		public StringPair this[string propertyName] {
			get { 
				StringPair pair;
				if (!_dict.TryGetValue(propertyName, out pair)) pair = null;
				return pair;
			}

			set {
				// A null pair, or one with both parts empty, removes the entry. Any other value is
				// merged through add, so an empty part never clears a stored one.
				if (value == null || string.IsNullOrEmpty(value.First) && string.IsNullOrEmpty(value.Second)) {
					_dict.Remove(propertyName);
				} else {
					add(propertyName, value);
				}
			}
		}

		/// <summary>
		/// No entries give an empty string rather than {}. Otherwise the output looks like
		/// {a:{1;2},b:{3;}}, with entries separated by commas.
		/// </summary>
		public override string ToString() {
			var count = Count();

			if (count == 0) return string.Empty;

			var sb = new StringBuilder();

			sb.Append("{");
			int index = 0;
			foreach (var entry in _dict) {
				sb.Append(entry.Key);
				sb.Append(":{");
				sb.Append(entry.Value.First);
				sb.Append(";");
				sb.Append(entry.Value.Second);
				sb.Append("}");
				if (index < (count - 1)) sb.Append(",");
				index++;
			}
			sb.Append("}");

			return sb.ToString();
		}

		/// <summary>
		/// A new key stores the given pair object itself. For an existing key, the stored pair is
		/// updated in place, and each part is overwritten only when the new one is non-empty.
		/// Example: stored {x;y} merged with {;z} becomes {x;z}.
		/// </summary>
		private void add(string key, StringPair value) {
			if (_dict.ContainsKey(key)) {
				var curValue = _dict[key];

				if (!string.IsNullOrEmpty(value.First))
					curValue.First = value.First;

				if (!string.IsNullOrEmpty(value.Second))
					curValue.Second = value.Second;
			} else {
				_dict.Add(key, value);
			}
		}
	}
}
