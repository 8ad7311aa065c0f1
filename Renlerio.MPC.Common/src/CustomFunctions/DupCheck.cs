/*
 * Collects numbers and 'start:end' ranges from the arguments. It then either reports the first
 * overlap among them or tests whether the last range is wholly covered by the others. Reference
 * arguments contribute only the cells of their first row, and null, empty and '0' values are
 * skipped. Any conversion failure is returned as the exception message.
 */
using Renlerio.MPC.Common.PropSheetAbstractions;
using System;
using System.Collections;
using System.Linq;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal class DupCheck : CustomFunctionBase
	{
		public override int MinArgs => 1;
		public override int MaxArgs => 50;
		public override string Name => "DUPCHECK";

		public override bool AcceptsReference(int i) => true;

		public override object Evaluate(object[] args) => EvaluateImpl(false, args);

		protected object EvaluateImpl(bool isInRange, object[] args)
		{
			int upperBound = args.GetUpperBound(0) + 1;
			var ranges = new ArrayList();
			try
			{
				for (int argIndex = 0; argIndex < upperBound; ++argIndex)
				{
					ICalcReference r;
					CustomFunctionUtil.TryGetICalcReference(args, argIndex, out r);
					if (r != null)
					{
						for (int column = r.Column; column < r.Column + r.ColumnCount; ++column)
							addRange(ranges, r.GetValue(r.Row, column));
					}
					else
						addRange(ranges, args[argIndex]);
				}
				if (ranges.Count > 0)
				{
					var comparer = new RangeComparer();
					if (!isInRange)
					{
						// Sorting by start lets each range be checked against the one before it:
						// '1:5' and '4:8' give 4, and '3' passed twice gives 3. A reversed range
						// such as '9:2' returns its end, and when nothing overlaps the code falls
						// through to null.
						ranges.Sort(comparer);
						var first = (NRange)ranges[0];
						if (first.End < first.Start)
							return first.End;
						for (int index = 1; index < ranges.Count; ++index)
						{
							var previous = (NRange)ranges[index - 1];
							var current = (NRange)ranges[index];
							if (current.Start <= previous.End)
								return current.Start;
							if (current.End < current.Start)
								return current.End;
						}
					}
					else
					{
						var startInRange = false;
						// The last argument is the range to test; it is removed before the others
						// are sorted. With others '1:5','6:10' and target '3:8' the result is
						// true, since 6 is not more than 5+1. With '7:10' in place of '6:10', the
						// gap gives false.
						var target = (NRange)ranges[ranges.Count - 1];
						if (target.End < target.Start)
							return false;
						ranges.RemoveAt(ranges.Count - 1);
						ranges.Sort(comparer);
						for (int index = 0; index < ranges.Count; ++index)
						{
							var range = (NRange)ranges[index];
							if (target.Start >= range.Start && target.Start <= range.End)
								startInRange = true;
							if (target.End >= range.Start && target.End <= range.End && startInRange)
								return true;
							if (startInRange && index + 1 < ranges.Count)
							{
								var next = (NRange)ranges[index + 1];
								if (next.Start > range.End + 1.0)
									return false;
							}
						}
						return false;
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		private void addRange(ArrayList a, object v)
		{
			if (v == null)
				return;
			var str = v.ToString();
			if (!(str != string.Empty) || !(str != "0"))
				return;
			// '5' becomes the range 5 to 5 and '3:7' becomes 3 to 7. Non-numeric text throws here,
			// and EvaluateImpl returns the exception as a message.
			int sep = str.IndexOf(':');
			double start;
			double end;
			if (-1 == sep)
			{
				start = Convert.ToDouble(str);
				end = start;
			}
			else
			{
				start = Convert.ToDouble(str.Substring(0, sep));
				end = Convert.ToDouble(str.Substring(sep + 1, str.Length - sep - 1));
			}
			a.Add(new NRange(start, end));
		}

		private class NRange
		{
			public readonly double Start;
			public readonly double End;

			public NRange(double start, double end)
			{
				Start = start;
				End = end;
			}
		}

		private class RangeComparer : IComparer
		{
			int IComparer.Compare(object r1, object r2)
			{
				var left = r1 as NRange;
				var right = r2 as NRange;
				return left.Start < right.Start ? -1 : (left.Start == right.Start ? 0 : 1);
			}
		}
	}
}
