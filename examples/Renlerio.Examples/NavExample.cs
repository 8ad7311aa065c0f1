using System;
using System.IO;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Stubs.NavServer;

namespace Renlerio.Examples
{
    /// <summary>
    /// nav [CONFIG.xml|XML] [DOCUMENT-NO]: stores a configuration for a sales order through 011's integration-codeunit
    /// client, reads it back, records a UI button state through the RenlerioUiSetup page client, and lists the
    /// button states - all against the NAV replacement (stubs/NavServer) started on loopback.
    /// </summary>
    public static class NavExample
    {
        public static int Run(string[] args)
        {
            var xml = args.Length > 0 ? (File.Exists(args[0]) ? File.ReadAllText(args[0]) : args[0]) : "<Configuration Model=\"Chair\"><Option Name=\"Color\" Value=\"Red\"/></Configuration>";
            var documentNo = args.Length > 1 ? args[1] : "SO00001";
            using (var nav = new NavServer())
            using (var integration = new RenlerioIntegrationService { Url = nav.CompanyUrl() + "/Codeunit/RenlerioIntegrationService" })
            using (var uiSetup = new RenlerioUiSetup_Service { Url = nav.CompanyUrl() + "/Page/RenlerioUiSetup" })
            {
                Console.WriteLine("NAV replacement at " + nav.CompanyUrl());
                string company = "", user = "";
                integration.WhoAmI(ref company, ref user);
                Console.WriteLine($"WhoAmI: company={company} user={user}; extension {integration.GetExtensionVersion()}, licence {integration.GetNavLicenseCount()} users");

                const int salesOrderType = 1;
                integration.SaveConfig(salesOrderType, documentNo, xml);
                var stored = "";
                integration.ReadConfig(salesOrderType, documentNo, ref stored);
                Console.WriteLine($"Configuration of {documentNo} ({stored.Length} chars): {stored}");

                var button = new RenlerioUiSetup
                {
                    ObjectType = ObjectType.Page, ObjectTypeSpecified = true, ObjectID = 42, ObjectIDSpecified = true,
                    ButtonID = 1, ButtonIDSpecified = true, IsUIEnabled = true, IsUIEnabledSpecified = true
                };
                uiSetup.Create(ref button);
                foreach (var b in uiSetup.ReadMultiple(null, null, 0))
                    Console.WriteLine($"UI button: {b.ObjectType} {b.ObjectID} button {b.ButtonID} enabled={b.IsUIEnabled} key={b.Key}");
                return stored == xml ? 0 : 1;
            }
        }
    }
}
