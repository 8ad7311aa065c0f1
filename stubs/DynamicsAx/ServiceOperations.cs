// Stands for a Dynamics AX 7 / Dynamics 365 server: the custom service operations of the
// RenlerioServices service group, working on the records of the data service.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DynamicsAx
{
    internal static class ServiceOperations
    {
        /// <summary>
        /// Runs an operation on its JSON arguments. The activations return null (an empty reply)
        /// when they succeed and the error text otherwise, as the service does.
        /// </summary>
        public static object Invoke(string operation, JObject args, AxServer server)
        {
            switch (operation.ToLowerInvariant())
            {
                case "activatebomversion":
                    return activate(server, "ExpBomVersions", "BOMId", (string)args["bomId"], args);
                case "activaterouteversion":
                    return activate(server, "ExpRouteVersions", "RouteId", (string)args["routeId"], args);
                case "getconfigdimensiontableid":
                    return server.ConfigDimensionTableId;
                case "getavailableroles":
                    return string.Join("|", server.lookup("SecurityRoles").Records.Select(r =>
                        b64((string)r["SecurityRoleName"]) + "," + b64((string)r["Description"])));
                default:
                    throw new AxException(404, $"Service operation {operation} not found.");
            }
        }

        /// <summary>
        /// Makes the version of the item with the id active and the item's other versions for the
        /// same dimensions inactive; an unknown version is reported back as text.
        /// </summary>
        private static object activate(AxServer server, string setName, string idField, string id, JObject args)
        {
            var set = server.lookup(setName);
            var itemId = (string)args["itemId"];
            // A BOM version names its item ManufacturedItemNumber where the entity has that field.
            var itemField = set.Properties.ContainsKey("ManufacturedItemNumber") ? "ManufacturedItemNumber" : "ItemNumber";
            var dims = new[] { ("ProductConfigurationId", "configId"), ("ProductColorId", "colorId"), ("ProductSizeId", "sizeId"), ("ProductStyleId", "styleId"), ("ProductionSiteId", "siteId") };
            bool sameDims(JObject r) => dims.All(d => string.Equals((string)r[d.Item1] ?? string.Empty, (string)args[d.Item2] ?? string.Empty, StringComparison.OrdinalIgnoreCase));

            var version = set.Records.FirstOrDefault(r => string.Equals((string)r[idField], id, StringComparison.OrdinalIgnoreCase)
                                                          && string.Equals((string)r[itemField], itemId, StringComparison.OrdinalIgnoreCase));
            if (version == null)
                return $"{idField} {id} has no version for item {itemId}.";

            foreach (var other in set.Records.Where(r => string.Equals((string)r[itemField], itemId, StringComparison.OrdinalIgnoreCase) && sameDims(r)))
                other["IsActive"] = "No";
            version["IsActive"] = "Yes";
            return null;
        }

        private static string b64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }
}
