/*
 * Runs AvaTaxUtil against a local rates file named as the service URL. Each test builds settings
 * and one line through BuildParams and BuildAddress, then checks the result code and the tax per
 * line or in total. The rates file is written in the constructor and removed in Dispose.
 */
using System;
using System.IO;
using Avalara.AvaTax.Adapter;
using Renlerio.MPC.Common.Utility;
using Xunit;
using AvalaraSettings = Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> AvaTax (M21): AvaTaxUtil's request against the tax-service replacement, whose rates come from the service URL. </summary>
    public class AvaTaxTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own rates file.
        /// </summary>
        private readonly string _rates = Path.Combine(Path.GetTempPath(), "avatax-rates-" + Guid.NewGuid().ToString("N") + ".txt");

        public AvaTaxTests()
        {
            // Two rates apply to the destination address: one for region WA and one for postal
            // code 98101.
            File.WriteAllText(_rates, "# state and city rates\nregion:WA = 0.065\npostal:98101 = 0.0375\n");
        }

        public void Dispose() => File.Delete(_rates);

        private AvalaraSettings settings(string licenseKey = "key") => new AvalaraSettings
        {
            EnableTaxCalculation = true,
            AccountNo = "1100000000",
            LicenseKey = licenseKey,
            ServiceUrl = new Uri(_rates).AbsoluteUri,
            OriginAddress1 = "1 Main St", OriginCity = "Spokane", OriginRegion = "WA", OriginPostalCode = "99201",
        };

        /// <summary>
        /// The amount 200 is the value that is taxed, since 20.50 = 200 × 0.1025. The quantity 2 is
        /// passed separately.
        /// </summary>
        private static AvaTaxUtil.GetTaxParams line(string exemptionNo = null) => AvaTaxUtil.BuildParams(
            "1", "WIDGET", 200m, 2,
            AvaTaxUtil.BuildAddress("400 Pine St", null, null, "Seattle", "WA", "98101", "US"),
            "CUST-7", exemptionNo, null, null, "Q-1001", "SalesOrder", new DateTime(2024, 5, 1), false, null);

        [Fact]
        public void LineTaxIsTheAmountTimesTheDestinationRate()
        {
            var result = AvaTaxUtil.GetAvaTaxResult(settings(), line());

            Assert.Equal(SeverityLevel.Success, result.ResultCode);
            var taxLine = result.TaxLines.GetItemByNo("1");
            // The rate is the sum of both matching rates, 0.065 + 0.0375 = 0.1025. Applied to 200,
            // that gives 20.50.
            Assert.Equal(0.1025m, taxLine.Rate);
            Assert.Equal(20.50m, taxLine.Tax);
        }

        [Fact]
        public void ExemptCustomersAndBadCredentialsPayNoTax()
        {
            // A line with an exemption number comes out with a total tax of 0.
            Assert.Equal(0m, AvaTaxUtil.GetAvaTaxResult(settings(), line("EX-55")).TotalTax);

            // Refused credentials come back as an Error result with no tax lines, not as an
            // exception.
            var refused = AvaTaxUtil.GetAvaTaxResult(settings(licenseKey: ""), line());
            Assert.Equal(SeverityLevel.Error, refused.ResultCode);
            Assert.Empty(refused.TaxLines);

            var disabled = settings();
            disabled.EnableTaxCalculation = false;
            // With calculation disabled, no result object is returned at all.
            Assert.Null(AvaTaxUtil.GetAvaTaxResult(disabled, line()));
        }
    }
}
