/*
 * Returns the sheet's formatted display value for the referenced property, using the reference's
 * row and column. An argument that is not a reference, or a failed lookup, is logged and yields
 * the calc error NotAvailable.
 */
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.PropSheetAbstractions;
using FarPoint.CalcEngine;
using System;

namespace Renlerio.MPC.Common.CustomFunctions
{
	internal sealed class FormattedValue : CustomFunctionBase
	{
		public override int MinArgs => 1;
		public override int MaxArgs => 1;
		public override string Name => "FormattedValue";

		public override bool AcceptsReference(int i) => true;

		public override object Evaluate(object[] args)
		{
			ICalcReference r;
			CustomFunctionUtil.TryGetICalcReference(args, 0, out r);
			if (r == null)
			{
				Log.WriteError("The FormattedValue() function requires a property reference.");
			}
			else
			{
				try
				{
					// Only the top-left cell of the reference is used.
					return Fps.GetPropValueFormatted(r.Row, r.Column);
				}
				catch (Exception ex)
				{
					Log.WriteException(ex, string.Format("Unable to retrieve format for property ({0}, {1}).", r.Row, r.Column));
				}
			}
			return CalcError.NotAvailable;
		}
	}
}
