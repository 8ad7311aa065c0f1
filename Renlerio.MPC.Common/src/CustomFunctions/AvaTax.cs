using System;
using System.Diagnostics;
using System.Text;

namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// AvaTax(url, account, license, five origin fields, five destination fields): returns the tax
    /// rate for a single test line, or #N/A on any failure.
    /// </summary>
    internal sealed class AvaTax : CustomFunctionBase
    {
        /// <summary>
        /// Exactly 13 arguments, matching the 13 labels in argPrint.
        /// </summary>
        const int ARGCOUNT = 13;

        public override string Name
        {
            get { return "AvaTax"; }
        }
        public override int MinArgs
        {
            get { return ARGCOUNT; }
        }
        public override int MaxArgs
        {
            get { return ARGCOUNT; }
        }


        public override object Evaluate(object[] args)
        {
            try
            {

                //AvaTax object model
                Avalara.AvaTax.Adapter.TaxService.GetTaxRequest getTaxRequest =
                    new Avalara.AvaTax.Adapter.TaxService.GetTaxRequest();

                //Create the web service object.  Supply your security credentials and the service URL.
                Avalara.AvaTax.Adapter.TaxService.TaxSvc svc = new Avalara.AvaTax.Adapter.TaxService.TaxSvc();
                // Direct casts throw on non-string arguments; the catch turns that into #N/A with
                // the arguments logged.
                svc.Configuration.Url = (string)args[0];
                svc.Configuration.Security.Account = (string)args[1];
                svc.Configuration.Security.License = (string)args[2];
                svc.Profile.Client = "Renlerio Configurator";

                //Set the origin address.  This code sets the object members individually,
                //since we're probably submitting a partial address.
                Avalara.AvaTax.Adapter.AddressService.Address originAddress = new Avalara.AvaTax.Adapter.AddressService.Address();
                // Empty fields are left unset, so a partial address can be submitted.
                if ((string)args[3] != string.Empty)
                    originAddress.Line1 = (string)args[3];
                if ((string)args[4] != string.Empty)
                    originAddress.City = (string)args[4];
                if ((string)args[5] != string.Empty)
                    originAddress.Region = (string)args[5];
                if ((string)args[6] != string.Empty)
                    originAddress.PostalCode = (string)args[6];
                if ((string)args[7] != string.Empty)
                    originAddress.Country = (string)args[7];
                getTaxRequest.OriginAddress = originAddress;

                Avalara.AvaTax.Adapter.AddressService.Address destinationAddress = new Avalara.AvaTax.Adapter.AddressService.Address();
                if ((string)args[8] != string.Empty)
                    destinationAddress.Line1 = (string)args[8];
                if ((string)args[9] != string.Empty)
                    destinationAddress.City = (string)args[9];
                if ((string)args[10] != string.Empty)
                    destinationAddress.Region = (string)args[10];
                if ((string)args[11] != string.Empty)
                    destinationAddress.PostalCode = (string)args[11];
                if ((string)args[12] != string.Empty)
                    destinationAddress.Country = (string)args[12];
                getTaxRequest.DestinationAddress = destinationAddress;
                originAddress = null;

                //Set the Lines collection, as the primary piece of data in our tax calculation request.
                //Just set one line item for this example.
                Avalara.AvaTax.Adapter.TaxService.Line line1 = new Avalara.AvaTax.Adapter.TaxService.Line
                {
                    Qty = 1,
                    Amount = 1000,
                    ItemCode = "Test",
                    No = "1"
                };
                getTaxRequest.Lines.Add(line1);

                getTaxRequest.DetailLevel = Avalara.AvaTax.Adapter.TaxService.DetailLevel.Line;
                getTaxRequest.DocCode = "Temp";
                getTaxRequest.DocType = Avalara.AvaTax.Adapter.TaxService.DocumentType.SalesOrder;
                getTaxRequest.DocDate = DateTime.Today;
                getTaxRequest.CustomerCode = "Cust";

                Avalara.AvaTax.Adapter.TaxService.GetTaxResult getTaxResult = svc.GetTax(getTaxRequest);

                //The Avalara.AvaTax.Adapter.BaseResult.ResultCode will be "Success" only if you were able to
                //make a valid web service connection.  It will not reflect the successful outcome
                //of the tax calculation, only that the request was transmitted to the AvaTax web service
                //successfully.
                if (getTaxResult.ResultCode == Avalara.AvaTax.Adapter.SeverityLevel.Success)
                {
                    // The line is fetched by the same number "1" set on line1 above.
                    Avalara.AvaTax.Adapter.TaxService.TaxLine taxLine = getTaxResult.TaxLines.GetItemByNo("1");

                    Debug.WriteLine(getTaxResult.TotalTax.ToString());
                    Debug.WriteLine(getTaxResult.TaxLines.Count.ToString());
                    // taxLine would be null if the result lacked line "1", and the resulting
                    // exception is caught as #N/A.
                    return taxLine.Rate;
                }
                //If we didn't get a valid web service method call, examine the Messages collection to see what transpired.
                foreach (Avalara.AvaTax.Adapter.Message msg in getTaxResult.Messages)
                    Renlerio.Common.Utility.Log.Write("AvaTax Service Error: " + msg.Summary + "\n" + argPrint(args));
                return FarPoint.CalcEngine.CalcError.NotAvailable;

            }
            catch (Exception ex)
            {
                Renlerio.Common.Utility.Log.Write(ex.Message + argPrint(args));
                return FarPoint.CalcEngine.CalcError.NotAvailable;
            }
        }
        /// <summary>
        /// Labels are in argument order; the license (index 2) is masked when non-empty, so it
        /// never reaches the log.
        /// </summary>
        private static string argPrint(object[] args)
        {
            StringBuilder sb = new StringBuilder();
            string[] names = { "url", "account", "license", "origin address", "origin city", "origin state", "origin zip", "origin country", "dest address", "dest city", "dest state", "dest zip", "dest country" };
            for (int i = 0; i < AvaTax.ARGCOUNT; ++i)
            {
                string val = args[i] == null ? string.Empty : args[i].ToString();
                if (i == 2 && val.Length > 0)
                    val = "****";
                sb.AppendFormat("\n{0}: {1}", names[i], val);
            }
            return sb.ToString();
        }
    }
}
