// Stands for the Avalara.AvaTax.Adapter.TaxService namespace of the AvaTax adapter: TaxSvc.GetTax and
// its request and result. The tax of each line is its amount times the rate of the destination
// address (the origin when no destination is given), from the rate table of BaseSvc; exempt
// customers (an exemption number or usage type) pay none.
using System;
using System.Collections.Generic;
using System.Linq;
using Avalara.AvaTax.Adapter.AddressService;

namespace Avalara.AvaTax.Adapter.TaxService
{
    public enum DetailLevel { Summary, Document, Line, Tax }

    public enum DocumentType { Undefined, SalesOrder, SalesInvoice, ReturnOrder, ReturnInvoice, PurchaseOrder, PurchaseInvoice }

    public class Line
    {
        public string No { get; set; }
        public string ItemCode { get; set; }
        public double Qty { get; set; }
        public decimal Amount { get; set; }
    }

    public class LineCollection : List<Line> { }

    public class GetTaxRequest
    {
        public DetailLevel DetailLevel { get; set; }
        public string CompanyCode { get; set; }
        public string DocCode { get; set; }
        public DateTime DocDate { get; set; }
        public DocumentType DocType { get; set; }
        public bool Commit { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerUsageType { get; set; }
        public string ExemptionNo { get; set; }
        public Address OriginAddress { get; set; }
        public Address DestinationAddress { get; set; }
        public LineCollection Lines { get; set; } = new LineCollection();
    }

    public class TaxLine
    {
        public string No { get; set; }
        public decimal Taxable { get; set; }
        public decimal Rate { get; set; }
        public decimal Tax { get; set; }
    }

    public class TaxLineCollection : List<TaxLine>
    {
        public TaxLine GetItemByNo(string no) => this.FirstOrDefault(l => l.No == no);
    }

    public class GetTaxResult : BaseResult
    {
        public string DocCode { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalTax { get; set; }
        public TaxLineCollection TaxLines { get; set; } = new TaxLineCollection();
    }

    public class TaxSvc : BaseSvc
    {
        /// <summary>
        /// This stub works the tax out locally from the rate table read by BaseSvc. The AvaTax
        /// adapter instead sends the request to the AvaTax web service.
        /// </summary>
        public GetTaxResult GetTax(GetTaxRequest request)
        {
            var result = new GetTaxResult { DocCode = request.DocCode };
            var rates = loadRates(result);
            if (rates == null) return result;

            var address = request.DestinationAddress ?? request.OriginAddress;
            if (address == null)
            {
                result.Fail("MissingAddressError", "An origin or destination address is required.", SeverityLevel.Error);
                return result;
            }
            if (request.Lines.Count == 0)
            {
                result.Fail("MissingLinesError", "The document has no lines.", SeverityLevel.Error);
                return result;
            }

            bool exempt = !string.IsNullOrWhiteSpace(request.ExemptionNo) || !string.IsNullOrWhiteSpace(request.CustomerUsageType);
            decimal rate = exempt ? 0m : rateOf(rates, "country:", address.Country) + rateOf(rates, "region:", address.Region) + rateOf(rates, "postal:", address.PostalCode);
            foreach (var line in request.Lines)
            {
                var taxLine = new TaxLine { No = line.No, Taxable = exempt ? 0m : line.Amount, Rate = rate, Tax = Math.Round(line.Amount * rate, 2, MidpointRounding.AwayFromZero) };
                result.TaxLines.Add(taxLine);
                result.TotalAmount += line.Amount;
                result.TotalTax += taxLine.Tax;
            }
            return result;
        }

        private static decimal rateOf(Dictionary<string, decimal> rates, string kind, string value)
            => !string.IsNullOrWhiteSpace(value) && rates.TryGetValue(kind + value.Trim(), out var rate) ? rate : 0m;
    }
}
