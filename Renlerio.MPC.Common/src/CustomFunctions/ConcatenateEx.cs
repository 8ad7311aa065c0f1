/*
 * Joins every non-null cell of a referenced block into one string, reading row by row and left to
 * right within each row, separated by the optional second argument. A first argument that is not a
 * reference is returned as its text. Any exception is returned as its message text instead of a
 * calc error.
 */
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal sealed class ConcatenateEx : CustomFunctionBase
	{
		public override int MinArgs => 1;
		public override int MaxArgs => 2;
		public override string Name => "CONCATENATEEX";

		public override bool AcceptsReference(int i) => i == 0;

		public override object Evaluate(object[] args)
		{
			try
			{
				// GetUpperBound(0) + 1 is the argument count, so a count of 2 means a delimiter
				// was passed.
				var argCount = args.GetUpperBound(0) + 1;
				ICalcReference r;
				CustomFunctionUtil.TryGetICalcReference(args, 0, out r);
				if (r != null)
				{
					var delimiter = argCount == 2 ? args[1].ToString() : string.Empty;
					var delimStr = new DelimitedString(delimiter);
					for (int row = r.Row; row < r.Row + r.RowCount; ++row)
					{
						for (int column = r.Column; column < r.Column + r.ColumnCount; ++column)
						{
							var obj = r.GetValue(row, column);
							if (obj != null)
							{
								delimStr.Append(obj.ToString());
							}
						}
					}
					return delimStr.ToString();
				}
				return args[0].ToString();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
