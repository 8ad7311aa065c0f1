/*
 * Identifies a configurable ERP header record by type, id and company, and maps each header type
 * to the type of its lines.
 */
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core.Entities
{
    public class AxEntityIdentifier
    {
        public MSAxConfigurableType Type { get; set; }
        public string Id { get; set; }
        public string Company { get; set; }

        /// <summary>
        /// Quotation and order headers map to their line types, and the project quote wrapper maps
        /// to its transaction type. Any other value, including the line types themselves, yields
        /// Empty.
        /// </summary>
        public MSAxConfigurableType GetLineType()
        {
            switch (Type)
            {
                case MSAxConfigurableType.SalesQuotationHeader:
                    return MSAxConfigurableType.SalesQuotationLine;
                case MSAxConfigurableType.SalesOrderHeader:
                    return MSAxConfigurableType.SalesOrderLine;
                case MSAxConfigurableType.ProjQuoteWrapper:
                    return MSAxConfigurableType.ProjQuoteTransaction;
                default:
                    return MSAxConfigurableType.Empty;
            }
        }
    }
}
