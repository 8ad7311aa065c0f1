// Stands for the codeunits of Microsoft Dynamics NAV / Business Central published as SOAP web services:
// Renlerio's integration codeunit (configurations, settings, users and licence, reservations), an
// after-save codeunit, and NAV's SystemService (company list).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Renlerio.Stubs.NavServer
{
    /// <summary>One parameter of a codeunit function; VAR parameters travel in the request and back in the result.</summary>
    public sealed class NavParam
    {
        public NavParam(string name, string xsdType, bool isVar = false) { Name = name; XsdType = xsdType; IsVar = isVar; }
        public string Name { get; }
        public string XsdType { get; }
        public bool IsVar { get; }
    }

    /// <summary>A call of a codeunit function: the company, the calling user and the arguments (VAR ones are written back).</summary>
    public sealed class NavCall
    {
        internal NavCall(NavCompany company, string userId, Dictionary<string, string> args) { Company = company; UserId = userId; Args = args; }
        public NavCompany Company { get; }
        public string UserId { get; }
        public Dictionary<string, string> Args { get; }
        public string this[string name] { get => Args.TryGetValue(name, out var v) ? v : ""; set => Args[name] = value; }
        public int Int(string name) => int.Parse(this[name], CultureInfo.InvariantCulture);
    }

    public sealed class NavFunction
    {
        public NavFunction(string name, string returnType, Func<NavCall, object> body, params NavParam[] parameters)
        { Name = name; ReturnType = returnType; Body = body; Parameters = parameters; }
        public string Name { get; }
        /// <summary>XSD type of return_value (string[] for a repeated element), or null for none.</summary>
        public string ReturnType { get; }
        public NavParam[] Parameters { get; }
        public Func<NavCall, object> Body { get; }
    }

    public sealed class NavCodeunitDef
    {
        public NavCodeunitDef(string name, string ns, params NavFunction[] functions) { Name = name; Namespace = ns; Functions = functions.ToList(); }
        public string Name { get; }
        public string Namespace { get; }
        public List<NavFunction> Functions { get; }
        public NavFunction Function(string name) => Functions.FirstOrDefault(f => f.Name == name);
    }

    /// <summary>The codeunits this replacement publishes and what each function does to the company's data.</summary>
    public static class NavCodeunits
    {
        public const string IntegrationNs = "urn:microsoft-dynamics-schemas/codeunit/RenlerioIntegrationService";
        public const string SystemNs = "urn:microsoft-dynamics-schemas/nav/system/";

        /// <summary>Production order pages by NAV's status option (Simulated, Planned, Firm Planned, Released, Finished).</summary>
        internal static readonly string[] ProdOrderPages =
            { "RenlerioSimulatedProdOrder", "RenlerioPlannedProdOrder", "RenlerioFirmPlannedProdOrder", "RenlerioReleasedProdOrder", "RenlerioFinishedProdOrder" };

        public static NavCodeunitDef Integration() => new NavCodeunitDef("RenlerioIntegrationService", IntegrationNs,
            new NavFunction("WhoAmI", null, c => { c["outCompanyName"] = c.Company.Name; c["outUserId"] = c.UserId; return null; },
                new NavParam("outCompanyName", "string", true), new NavParam("outUserId", "string", true)),
            new NavFunction("ReadConfig", null, c => { c["configurationXml"] = c.Company.Configurations.TryGetValue(configKey(c.Int("type"), c["id"]), out var x) ? x : ""; return null; },
                new NavParam("type", "int"), new NavParam("id", "string"), new NavParam("configurationXml", "string", true)),
            new NavFunction("SaveConfig", null, c => { c.Company.Configurations[configKey(c.Int("type"), c["id"])] = c["configurationXml"]; return null; },
                new NavParam("type", "int"), new NavParam("id", "string"), new NavParam("configurationXml", "string")),
            new NavFunction("DeleteConfig", "boolean", c => c.Company.Configurations.TryRemove(configKey(c.Int("type"), c["id"]), out _),
                new NavParam("type", "int"), new NavParam("id", "string")),
            new NavFunction("CopyConfiguration", "boolean", c =>
                {
                    if (!c.Company.Configurations.TryGetValue(configKey(c.Int("srcDocType"), c["srcDocNo"]), out var x)) return false;
                    c.Company.Configurations[configKey(c.Int("dstDocType"), c["dstDocNo"])] = x;
                    return true;
                },
                new NavParam("srcDocType", "int"), new NavParam("srcDocNo", "string"), new NavParam("dstDocType", "int"), new NavParam("dstDocNo", "string")),
            new NavFunction("UpdateDocType", "boolean", c =>
                {
                    var from = configKey(c.Int("oldType"), c["oldId"]);
                    if (!c.Company.Configurations.TryGetValue(from, out var x)) return false;
                    c.Company.Configurations.TryRemove(from, out _);
                    c.Company.Configurations[configKey(c.Int("newType"), c["newId"])] = x;
                    return true;
                },
                new NavParam("oldType", "int"), new NavParam("oldId", "string"), new NavParam("newType", "int"), new NavParam("newId", "string")),
            new NavFunction("ReadSetting", null, c => { c["value"] = c.Company.Settings.TryGetValue(c["name"], out var v) ? v : ""; return null; },
                new NavParam("name", "string"), new NavParam("value", "string", true)),
            new NavFunction("TryReadSetting", "boolean", c => { var found = c.Company.Settings.TryGetValue(c["name"], out var v); c["value"] = v ?? ""; return found; },
                new NavParam("name", "string"), new NavParam("value", "string", true)),
            new NavFunction("SaveSetting", null, c => { c.Company.Settings[c["name"]] = c["value"]; return null; },
                new NavParam("name", "string"), new NavParam("value", "string")),
            new NavFunction("DeleteSetting", "boolean", c => c.Company.Settings.TryRemove(c["name"], out _), new NavParam("name", "string")),
            new NavFunction("CountNavUsers", "int", c => c.Company.Server.Users.Count),
            new NavFunction("CountRoleMembers", "int", c => c.Company.Server.Users.Values.Count(r => r.Contains(c["roleId"], StringComparer.OrdinalIgnoreCase)),
                new NavParam("roleId", "string")),
            new NavFunction("CheckRoleMember", "boolean", c => c.Company.Server.Users.TryGetValue(c["loginId"], out var roles) && roles.Contains(c["roleId"], StringComparer.OrdinalIgnoreCase),
                new NavParam("loginId", "string"), new NavParam("roleId", "string")),
            new NavFunction("GetNavLicenseCount", "int", c => c.Company.Server.LicensedUsers),
            new NavFunction("GetExtensionVersion", "string", c => c.Company.Server.ExtensionVersion),
            new NavFunction("CreateReservation", "boolean", c =>
                {
                    var order = c.Company.Page("RenlerioSalesOrder").Read(new Dictionary<string, string> { { "No", c["salesOrderNo"] } });
                    var line = order?.Lines["SalesLines"].FirstOrDefault(l => l["Line_No"] == c["salesLineNo"]);
                    var prodOrder = prodOrderStore(c).Read(new Dictionary<string, string> { { "No", c["prodOrderNo"] } });
                    if (line == null || prodOrder == null) return false;
                    c.Company.Reservations.Add($"{c["salesOrderNo"]}/{c["salesLineNo"]} <- {ProdOrderPages[c.Int("prodOrderStatus")]} {c["prodOrderNo"]}/{c["prodOrderLineNo"]}");
                    return true;
                },
                new NavParam("salesOrderNo", "string"), new NavParam("salesLineNo", "int"), new NavParam("prodOrderStatus", "int"),
                new NavParam("prodOrderNo", "string"), new NavParam("prodOrderLineNo", "int")),
            new NavFunction("RecalculateProdOrder", null, c =>
                {
                    var store = prodOrderStore(c);
                    var order = store.Read(new Dictionary<string, string> { { "No", c["prodOrderNo"] } })
                                ?? throw new NavFaultException($"The Production Order does not exist. Identification fields and values: Status='{c["prodOrderStatus"]}',No.='{c["prodOrderNo"]}'");
                    var lines = order.Lines.Values.SelectMany(l => l).ToList();
                    // Refresh: the due date moves to the given date, and the header quantity is the sum of its lines.
                    var values = new Dictionary<string, string> { { "Due_Date", c["dueDate"] } };
                    // Refreshing a production order in Business Central also rebuilds its lines,
                    // components and routing from the item's BOM and routing. This stub leaves
                    // every line as it is and only writes the header's due date and quantity.
                    if (lines.Count > 0)
                        values["Quantity"] = lines.Sum(l => decimal.Parse(l["Quantity"], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                    store.Update(order.Key, values, null);
                    return null;
                },
                new NavParam("prodOrderStatus", "int"), new NavParam("prodOrderNo", "string"), new NavParam("dueDate", "date")));

        /// <summary>An after-save codeunit: logs each saved document and answers how many saves the document has had.</summary>
        public static NavCodeunitDef AfterSave(string name, string function) => new NavCodeunitDef(name, "urn:microsoft-dynamics-schemas/codeunit/" + name,
            new NavFunction(function, "string", c =>
                {
                    c.Company.AfterSaveLog.Add(c["documentType"] + " " + c["documentNo"]);
                    return c.Company.AfterSaveLog.Count(e => e == c["documentType"] + " " + c["documentNo"]).ToString(CultureInfo.InvariantCulture);
                },
                new NavParam("documentType", "string"), new NavParam("documentNo", "string")));

        public static NavCodeunitDef SystemService() => new NavCodeunitDef("SystemService", SystemNs,
            new NavFunction("Companies", "string[]", c => c.Company.Server.Companies.Select(x => x.Name).ToArray()));

        private static string configKey(int type, string id) => type.ToString(CultureInfo.InvariantCulture) + "|" + id;

        private static NavPageStore prodOrderStore(NavCall c)
        {
            var status = c.Int("prodOrderStatus");
            if (status < 0 || status >= ProdOrderPages.Length) throw new NavFaultException($"Production order status {status} is not valid.");
            return c.Company.Page(ProdOrderPages[status]);
        }
    }
}
