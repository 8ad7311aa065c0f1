/*
 * Wraps the AvaTax adapter's TaxSvc client for two calls: a connection ping and a GetTax request
 * with a single line. Callers build a GetTaxParams, usually through BuildParams and BuildAddress,
 * and pass it to GetAvaTaxResult with the site's AvalaraSettings. GetAvaTaxResult checks the
 * settings, parses the service URL, gets a configured client from getTaxServiceClient and turns
 * the params into a request with getAvaTaxRequest. The settings supply defaults, and non-blank
 * values in the params override the company code and origin address. Level 1 diagnostics log
 * summaries, and level 2 logs full XML dumps of the request and response.
 */
using System;
using AvalaraSettings = Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings;
using Renlerio.Common.Utility;
using Avalara.AvaTax.Adapter.TaxService;
using Avalara.AvaTax.Adapter;
using Avalara.AvaTax.Adapter.AddressService;
using System.Linq;

namespace Renlerio.MPC.Common.Utility
{
    public static class AvaTaxUtil
    {
        #region private constants

        /// <summary>
        /// Set as Profile.Client on every client that getTaxServiceClient creates, so both the ping
        /// and GetTax calls carry it.
        /// </summary>
        private const string RenlerioClientId = "Renlerio CPQ";

        #endregion

        #region public types

        /// <summary>
        /// Describes one tax document with exactly one line item; getAvaTaxRequest maps each
        /// property onto the GetTaxRequest and its single Line.
        /// </summary>
        public class GetTaxParams
        {
            #region public properties

            /// <summary>
            /// The document code, usually the Quote Number.
            /// </summary>
            public string DocCode { get; set; }

            /// <summary>
            /// This is the date of the order.
            /// </summary>
            public DateTime DocDate { get; set; }

            /// <summary>
            /// Invoice, SalesInvoice, SalesOrder, etc
            /// </summary>
            public string DocTypeString { get; set; }

            /// <summary>
            /// Check this to commit the document.
            /// </summary>
            public bool CommitDoc { get; set; }

            /// <summary>
            /// Use code if avalara is already supporting that.
            /// </summary>
            public string UseCode { get; set; }

            /// <summary>
            /// Force the customer code used with avalara.
            /// </summary>
            public string CustomerCode { get; set; }

            /// <summary>
            /// Sent to AvaTax as the request's ExemptionNo.
            /// </summary>
            public string ExemptionCode { get; set; }

            /// <summary>
            /// Qty of product being sold.
            /// </summary>
            public int LineQty { get; set; }

            /// <summary>
            /// Total price of the service/product being sold.
            /// </summary>
            public decimal LineAmount { get; set; }

            /// <summary>
            /// The product code sent to Avalara. This is different from the Item No in CPQ.
            /// </summary>
            public string LineItemCode { get; set; }

            /// <summary>
            /// The CPQ Item No that is sent to Avalara.
            /// </summary>
            public string LineItemNo { get; set; }

            /// <summary>
            /// The address where the order is being sent.
            /// </summary>
            public Address DestinationAddress { get; set; }

            /// <summary>
            /// The address where the product is either being shipped from or performing a service.
            /// </summary>
            public Address OriginAddress { get; set; }

            /// <summary>
            /// When not blank, replaces the CompanyCode from AvalaraSettings in the request.
            /// </summary>
            public string CompanyCode { get; set; }

            #endregion

            #region private methods

            /// <summary>
            /// Parsed again from DocTypeString on every read; blank or unparsable text gives
            /// Undefined, which getAvaTaxRequest replaces with SalesOrder.
            /// </summary>
            public DocumentType DocType { get => getDocTypeOrDefault(); }
            private DocumentType getDocTypeOrDefault()
            {
                if (string.IsNullOrWhiteSpace(DocTypeString)) return DocumentType.Undefined;
                else if (Enum.TryParse<DocumentType>(DocTypeString, out var docType)) return docType;
                else return DocumentType.Undefined;
            }

            #endregion
        }

        #endregion

        #region private methods

        /// <summary>
        /// Applies URL, credentials, timeout and client id to a new TaxSvc; both callers dispose it
        /// with using after a single call.
        /// </summary>
        private static TaxSvc getTaxServiceClient(Uri serviceUrl, string account, string licenseKey, int requestTimeout)
        {
            var client = new TaxSvc();
            client.Configuration.Url = serviceUrl.ToString();
            client.Configuration.Security.Account = account;
            client.Configuration.Security.License = licenseKey;
            client.Configuration.RequestTimeout = requestTimeout;
            client.Profile.Client = AvaTaxUtil.RenlerioClientId;
            
            return client;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Throws on a missing URL, account or key, unlike GetAvaTaxResult, which returns null; it
        /// uses a fixed timeout of 10 and may return a null PingResult, which it logs.
        /// </summary>
        public static PingResult GetServiceTestResult(Uri serviceUrl, string accountNo, string licenseKey)
        {
            if (serviceUrl == null) throw new ArgumentNullException(nameof(serviceUrl));
            if (string.IsNullOrWhiteSpace(accountNo)) throw new ArgumentException("Please provide an account number for the AvaTax service test.", nameof(accountNo));
            if (string.IsNullOrWhiteSpace(licenseKey)) throw new ArgumentException("Please provide a license key for the AvaTax service test.", nameof(licenseKey));

            // The license key is left out of every log message in this class; only the URL and
            // account number are written.
            Log.WriteDiagIf(1, () => $"Test call to the AvaTax service.\r\n   URL: {serviceUrl}\r\n   Account No: {accountNo}");

            using (var client = getTaxServiceClient(serviceUrl, accountNo, licenseKey, 10))
            {
                var result = client.Ping("Renlerio Service Connection Test");
                if (result != null)
                {
                    Log.WriteDiagIf(1, () => $"Test result from the AvaTax service.\r\n   URL: {serviceUrl}\r\n   Service Version: {result.Version}\r\n   Result Code: {result.ResultCode}");
                    Log.WriteDiagIf(2, () => "Test call to the AvaTax service.\r\nResponse:\r\n" + Serializer.ToXml(result));
                }
                else
                {
                    Log.WriteDiagIf(1, () => $"No test result from the AvaTax service.\r\n   URL: {serviceUrl}");
                }
                
                return result;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when either argument is null, tax calculation is
        /// disabled, or the URL does not parse; errors from client.GetTax are not caught here and
        /// reach the caller.
        /// </summary>
        public static GetTaxResult GetAvaTaxResult(AvalaraSettings accountSettings, GetTaxParams getTaxParams)
        {
            if (accountSettings == null || getTaxParams == null) return null;
            if (!accountSettings.EnableTaxCalculation)
            {
                Log.WriteDiag("GetTax call to the AvaTax service was prevented because tax calculation is disabled in the AvaTax settings.");
                return null;
            }

            // ServiceUrl must be an absolute URI; a relative, blank or null value fails TryCreate
            // and ends the call with null.
            if (!Uri.TryCreate(accountSettings.ServiceUrl, UriKind.Absolute, out var serviceUri))
            {
                Log.WriteDiagIf(1, () => $"Unable to parse URL for the AvaTax service.\r\n   URL: '{accountSettings.ServiceUrl}'\r\n   Account No: '{accountSettings.AccountNo}'");
                return null;
            }

            string accountNo = accountSettings.AccountNo;
            string licenseKey = accountSettings.LicenseKey;

            Log.WriteDiagIf(1, () => $"GetTax call to the AvaTax service.\r\n   URL: {serviceUri}\r\n   Account No: {accountNo}");

            // Unlike the ping test, this call takes its timeout from the settings.
            using (var client = getTaxServiceClient(serviceUri, accountNo, licenseKey, accountSettings.RequestTimeout))
            {
                var request = getAvaTaxRequest(accountSettings, getTaxParams);
                Log.WriteDiagIf(2, () => "GetTax call to the AvaTax service.\r\nRequest:\r\n" + (request != null ? Serializer.ToXml(request) : "(NULL)"));

                var result = client.GetTax(request);
                Log.WriteDiagIf(2, () => "GetTax call to the AvaTax service.\r\nResponse:\r\n" + (result != null ? Serializer.ToXml(result) : "(NULL)"));

                if (result != null)
                {
                    Log.WriteDiagIf(1, () => $"GetTax result from the AvaTax service.\r\n   URL: {serviceUri}\r\n   Service Version: {result.Version}\r\n   Result Code: {result.ResultCode}");
                }
                else
                {
                    Log.WriteDiagIf(1, () => $"No GetTax result from the AvaTax service.\r\n   URL: {serviceUri}");
                }

                return result;
            }

        }

        /// <summary>
        /// Throws instead of returning null, but GetAvaTaxResult has already rejected null
        /// arguments before calling it.
        /// </summary>
        private static GetTaxRequest getAvaTaxRequest(AvalaraSettings accountSettings, GetTaxParams getTaxParams)
        {
            if (accountSettings == null || getTaxParams == null) throw new ApplicationException("Missing account settings or AvaTax parameters.");

            // The settings' origin address is the default; BuildAddress gives null when required
            // parts are blank, and the params' OriginAddress can replace it below.
            Address originAddress = BuildAddress(accountSettings.OriginAddress1, accountSettings.OriginAddress2, accountSettings.OriginAddress3, accountSettings.OriginCity, accountSettings.OriginRegion, accountSettings.OriginPostalCode, accountSettings.OriginCountry);

            // A DocDate left at DateTime.MinValue (the default) becomes today. DisableDocCommit
            // overrides the params: with it false and CommitDoc true, the request commits and
            // keeps the parsed DocType, e.g. SalesInvoice. With it true, Commit is false and
            // DocType is SalesOrder whatever was asked.
            var ret =  new GetTaxRequest()
            {
                DetailLevel = DetailLevel.Line,
                CompanyCode = accountSettings.CompanyCode,
                OriginAddress = originAddress,
                DocCode = getTaxParams.DocCode,
                DocDate = (getTaxParams.DocDate == DateTime.MinValue) ? DateTime.Today : getTaxParams.DocDate,
                Commit = (!accountSettings.DisableDocCommit && getTaxParams.CommitDoc),
                DocType = (accountSettings.DisableDocCommit || getTaxParams.DocType == DocumentType.Undefined) ? DocumentType.SalesOrder : getTaxParams.DocType,
                CustomerUsageType = getTaxParams.UseCode, 
                CustomerCode = getTaxParams.CustomerCode,
                ExemptionNo = getTaxParams.ExemptionCode,
                DestinationAddress = getTaxParams.DestinationAddress
            };

            // A blank CompanyCode in the params keeps the settings value set above.
            if (!string.IsNullOrWhiteSpace(getTaxParams.CompanyCode))
            {
                ret.CompanyCode = getTaxParams.CompanyCode;
            }
            // A null OriginAddress in the params keeps the settings address, which may itself be
            // null.
            if (getTaxParams.OriginAddress != null)
            {
                ret.OriginAddress = getTaxParams.OriginAddress;
            }

            var line = new Line()
            {
                Qty = getTaxParams.LineQty,
                Amount = getTaxParams.LineAmount,
                ItemCode = getTaxParams.LineItemCode,
                No = getTaxParams.LineItemNo
            };

            // The request always carries exactly this one line.
            ret.Lines.Add(line);

            return ret;
        }

        /// <summary>
        /// Returns null unless address1, city, region and postalCode are all non-blank; address2,
        /// address3 and country may be empty, e.g. a missing postal code alone yields null.
        /// </summary>
        public static Address BuildAddress(string address1, string address2, string address3, string city, string region, string postalCode, string country)
        {
            if (!string.IsNullOrWhiteSpace(postalCode) && !string.IsNullOrWhiteSpace(region) && !string.IsNullOrWhiteSpace(city) && !string.IsNullOrWhiteSpace(address1))
            {
                return new Address()
                {
                    Line1 = address1,
                    Line2 = address2,
                    Line3 = address3,
                    City = city,
                    Region = region,
                    PostalCode = postalCode,
                    Country = country,
                };
            }
            else return null;
        }

        /// <summary>
        /// Copies the arguments into a GetTaxParams without checking them; note that exemptionNo
        /// lands in ExemptionCode.
        /// </summary>
        public static GetTaxParams BuildParams(string lineItemNo, string lineItemCode, decimal lineAmount, int lineQty, 
            Address destAddress,
            string customerCode, string exemptionNo, string useCode, string companyCode,
            string docCode, string docTypeString, DateTime docDate, bool commitDoc,
            Address originAddress)
        {
            return new GetTaxParams()
            {
                DocCode = docCode,
                DocTypeString = docTypeString,
                DocDate = docDate,
                CommitDoc = commitDoc,
                UseCode = useCode,
                CustomerCode = customerCode,
                ExemptionCode = exemptionNo,
                LineQty = lineQty,
                LineAmount = lineAmount,
                LineItemCode = lineItemCode,
                LineItemNo = lineItemNo,
                DestinationAddress = destAddress,
                CompanyCode = companyCode,
                OriginAddress = originAddress
            };
        }


        #endregion
    }
}
