/*
 * Builds a dotted path of configuration line item ids, stored as zero-padded three-digit segments
 * from 0 to 999, and renders it back as a string. The string constructor splits on dots and pushes
 * each part, so "1.22" holds "001" and "022" and prints "001.022".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Integration {
	/// <summary>
	///  One some level we need presentation string for configurator IDs (like what is in the link  for the post to the host server).
	/// </summary>
	public sealed class ConfigNestingString {
		private readonly List<string> _list = new List<string>();

		/// <summary>
		/// The number of digits in each segment.
		/// </summary>
		public const int SegmentLength = 3;

		public ConfigNestingString(int lineItemId) {
			Push(lineItemId);
		}

		/// <summary>
		/// A null or empty string gives an empty path whose Depth is -1. Any non-numeric fragment,
		/// including the empty one in "1..2", throws ArgumentException.
		/// </summary>
		public ConfigNestingString(string nestingString) {
			if (!string.IsNullOrEmpty(nestingString)) {
				var fragments = nestingString.Split(new[] { '.'});
				foreach (var fragment in fragments) {
					Push(fragment);
				}
			}
		}

		public void Push(int lineItemId) {
			validateId(lineItemId);
			// The "000" format pads 7 to "007", and validateId has already capped the value at
			// 999, so each segment is exactly SegmentLength digits wide.
			this._list.Add(lineItemId.ToString("000"));
		}

		public void Push(string lineItemId) {
			if (int.TryParse(lineItemId, out int id)) {
				Push(id);
			} else {
				throw new ArgumentException("Invalid configuration lineItemId; expected integer.", nameof(lineItemId));
			}
		}

		public void Pop() {
			// Removes the last segment but never the first, because Depth is 0 with one segment;
			// on an empty path Depth is -1 and nothing is removed.
			if (Depth > 0 ) _list.RemoveAt(Depth);
		}

		public IEnumerable<string> EnumNodes() {
			return _list;
		}

		/// <summary>
		/// Zero-based: one segment gives 0 and an empty list gives -1.
		/// </summary>
		public int Depth => _list.Count - 1;

		private static void validateId(int lineItemId) {
			if (lineItemId < 0 || lineItemId > 999) throw new ArgumentException("Invalid configuration lineItemId; value must be between 0 and 999");
		}

		public override string ToString() {
			return DelimitedString.Build(_list, ".", NullEmptyTreatment.TreatAsZeroWidthRecord);
		}

		/// <summary>
		/// Validates and pads each id the same way as Push, so { 1, 22 } gives "001.022" without
		/// building an instance.
		/// </summary>
		public static String ToString(IEnumerable<int> lineItemIds) {
			var sb = new DelimitedString(NullEmptyTreatment.TreatAsZeroWidthRecord, ".");
			foreach (int id in lineItemIds) {
				validateId(id);
				sb.Append(id.ToString("000"));
			}
			return sb.ToString();
		}
	}
}
