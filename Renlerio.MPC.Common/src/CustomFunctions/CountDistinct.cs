using Renlerio.MPC.Common.PropSheetAbstractions;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <summary>
	/// COUNTDISTINCT(value or range, ...): the number of different non-empty values among all cells
	/// of the ranges and the plain arguments; text compares without case, numbers by value.
	/// </summary>
	internal sealed class CountDistinct : CustomFunctionBase
	{
		public override int MinArgs => 1;
		public override int MaxArgs => 50;
		public override string Name => "COUNTDISTINCT";

		public override bool AcceptsReference(int i) => true;

		public override object Evaluate(object[] args)
		{
			var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
			for (int argIndex = 0; argIndex <= args.GetUpperBound(0); ++argIndex)
			{
				CustomFunctionUtil.TryGetICalcReference(args, argIndex, out ICalcReference r);
				if (r == null)
				{
					add(seen, args[argIndex]);
					continue;
				}
				for (int row = r.Row; row < r.Row + r.RowCount; ++row)
					for (int column = r.Column; column < r.Column + r.ColumnCount; ++column)
						add(seen, r.GetValue(row, column));
			}
			return (double)seen.Count;
		}

		private static void add(HashSet<string> seen, object value)
		{
			if (value == null) return;
			// 1 and 1.0 (int, double, decimal) count once.
			var text = value is System.IConvertible c && !(value is string) && !(value is bool) && !(value is System.DateTime)
				? c.ToDouble(System.Globalization.CultureInfo.InvariantCulture).ToString("R", System.Globalization.CultureInfo.InvariantCulture)
				: value.ToString();
			if (text.Length > 0) seen.Add(text);
		}
	}
}
