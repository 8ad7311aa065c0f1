using System;
using System.IO;
using System.Net;
using DynamicsAx;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MSAx.Core;

namespace Renlerio.Examples
{
    /// <summary>
    /// ax CONFIG.xml [ORDER-NO]: stores the file's configuration XML for a sales order in AX through 005's
    /// AxRenlerioConfigurationServiceProxy (the AX 2009 Renlerio configuration web service), reads it back and
    /// deletes it - against the AX replacement (stubs/DynamicsAx) started on loopback.
    /// </summary>
    public static class AxExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ax CONFIG.xml [ORDER-NO]");
                return 2;
            }
            var xml = File.ReadAllText(args[0]);
            var orderNo = args.Length > 1 ? args[1] : "SO-001";
            using (var server = new AxConfigurationServer())
            {
                var identifier = new AxIdentifier(MSAxVersion.Ax2009, "DynamicsAx/Services", "127.0.0.1", server.BaseUri.Port, 8201, false, AxCompanyIdentifier.Unspecified, null);
                using (var proxy = new AxRenlerioConfigurationServiceProxy(identifier, new NetworkCredential("ax", "secret"), MSAxConfigurableType.SalesOrder))
                {
                    Console.WriteLine("AX replacement at " + identifier.GetWebServiceUrl("RenlerioOrderService"));
                    Console.WriteLine($"Saved for {orderNo}: {proxy.SaveConfigurationXml(MSAxConfigurableType.SalesOrder, orderNo, xml)}");
                    var stored = proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, orderNo);
                    Console.WriteLine($"Read back {stored?.Length ?? 0} chars, {(stored == xml ? "the same" : "different")}");
                    Console.WriteLine($"Deleted: {proxy.DeleteConfiguration(MSAxConfigurableType.SalesOrder, orderNo)}; read after delete: {proxy.LoadConfigurationXml(MSAxConfigurableType.SalesOrder, orderNo) ?? "nothing"}");
                    return stored == xml ? 0 : 1;
                }
            }
        }
    }
}
