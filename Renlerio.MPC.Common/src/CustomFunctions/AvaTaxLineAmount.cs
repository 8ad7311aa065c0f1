/*
 * Defines the AVATAXLINEAMOUNT calc function, which returns a tax line's tax amount.
 */
using Avalara.AvaTax.Adapter.TaxService;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public class AvaTaxLineAmount : AvaTaxBase
    {
        public AvaTaxLineAmount(ICustomFunctionCache cache)
            : base(cache)
        {
        }

        public override string Name
        {
            get
            {
                return "AVATAXLINEAMOUNT";
            }
        }

        public override object GetResult(GetTaxResult taxResult, TaxLine taxLine)
        {
            // A null tax line gives the calc engine's not-available error rather than zero or an
            // exception.
            return (taxLine != null) ? taxLine.Tax : CalcError.NotAvailable;
        }
    }
}
