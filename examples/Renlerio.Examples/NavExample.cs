using System;
using System.IO;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core;
using Renlerio.MSNav.Core.RenlerioServiceProxies;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Stubs.NavServer;

namespace Renlerio.Examples
{
    /// <summary>
    /// nav [CONFIG.xml|XML] [DOCUMENT-NO]: stores a configuration for a sales order through 011's IntegrationServiceProxy,
    /// reads it back, records a UI button state through its UISetupServiceProxy, and lists the
    /// button states - all against the NAV replacement (stubs/NavServer) started on loopback.
    /// </summary>
    public static class NavExample
    {
        public static int Run(string[] args)
        {
            var xml = args.Length > 0 ? (File.Exists(args[0]) ? File.ReadAllText(args[0]) : args[0]) : "<Configuration Model=\"Chair\"><Option Name=\"Color\" Value=\"Red\"/></Configuration>";
            var documentNo = args.Length > 1 ? args[1] : "SO00001";
            using (var nav = new NavServer())
            {
                // as a NAV target site is set up: the identifier from the company's URL as NAV writes it
                var context = new NavContext(NavIdentifier.FromURL(MSNavVersion.BCv14, nav.CompanyUrl()));
                using (var integration = new IntegrationServiceProxy(context))
                using (var uiSetup = new UISetupServiceProxy(context))
                {
                    Console.WriteLine("NAV replacement at " + nav.CompanyUrl());
                    var me = integration.WhoAmI();
                    Console.WriteLine($"WhoAmI: company={me.CompanyName} user={me.UserId}; licence {integration.GetNavLicenseCount()} users");

                    integration.SaveConfigurationXml(MSNavEntityType.SalesOrder, documentNo, xml);
                    var stored = integration.LoadConfigurationXml(MSNavEntityType.SalesOrder, documentNo);
                    // an empty record reads back as null, as a missing one does
                    Console.WriteLine(stored == null ? $"Configuration of {documentNo}: nothing came back" : $"Configuration of {documentNo} ({stored.Length} chars): {stored}");

                    uiSetup.CreateButtonState(new RenlerioUiSetup
                    {
                        ObjectType = ObjectType.Page, ObjectTypeSpecified = true, ObjectID = 42, ObjectIDSpecified = true,
                        ButtonID = 1, ButtonIDSpecified = true, IsUIEnabled = true, IsUIEnabledSpecified = true
                    });
                    foreach (var b in uiSetup.GetButtonStates())
                        Console.WriteLine($"UI button: {b.ObjectType} {b.ObjectID} button {b.ButtonID} enabled={b.IsUIEnabled} key={b.Key}");
                    return (stored ?? "") == xml ? 0 : 1;
                }
            }
        }
    }
}
