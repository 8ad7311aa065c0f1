/*
 * Implements TEXTEX, which formats a referenced cell's value with a .NET format string. The value
 * is treated as a date when the row's flag cell has any date bit set and as a number otherwise,
 * and any failure returns an empty string.
 */
using System;

using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal sealed class TextEx : CustomFunctionBase
	{
		private const BitField.Bit DateTypeFlags = (BitField.Bit)0x1C000;

		public override int MinArgs
		{
			get { return 2; }
		}
		public override int MaxArgs
		{
			get { return 2; }
		}

		public override string Name
		{
			get { return "TEXTEX"; }
		}

		public override bool AcceptsReference(int i)
		{
			return (i == 0);
		}

		public override object Evaluate(object[] args)
		{
			try
			{
				ICalcReference reference = CustomFunctionUtil.GetICalcReference(args, 0);
				string format = args[1].ToString();

				// Flags come from column 1 of the referenced row, and the value from the
				// reference's own cell.
				var propDesc = new BitField(reference.GetValue(reference.Row, 1));

				object value = reference.GetValue(reference.Row, reference.Column);

				if (propDesc.IsAnySet(DateTypeFlags))
				{
					// Dates may be DateTime values or OLE Automation serial numbers.
					var dt = (value.GetType().Name == "DateTime") ? Convert.ToDateTime(value) : DateTime.FromOADate(Convert.ToDouble(value));
					return (dt.ToString(format));
				}
				else
				{
					// A value that cannot convert to double throws and gives an empty string.
					return (Convert.ToDouble(value).ToString(format));
				}
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
	}
}
