// Stands for a Dynamics AX 2009 AOS's custom ExpQueryService (AIF, basic HTTP SOAP): companies,
// the configuration number sequence and BOM version activation, over tables kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DynamicsAx
{
    /// <summary>
    /// A BOM version of an item for one set of dimensions, as BOMVersion holds it.
    /// </summary>
    public sealed class BomVersionRecord
    {
        public long RecId { get; set; }
        public string BomId { get; set; }
        public string ItemId { get; set; }
        public string ConfigId { get; set; }
        public string Color { get; set; }
        public string Size { get; set; }
        public string SiteId { get; set; }
        public bool Active { get; set; }
    }

    public sealed class Ax2009QueryServer : IDisposable
    {
        private readonly SoapService _service;
        private int _configNumber;

        /// <summary>
        /// Listens on a free loopback port; the WSDL is served at the service address with ?wsdl.
        /// </summary>
        public Ax2009QueryServer(params string[] companies)
        {
            Companies = companies.Length > 0 ? companies.ToList() : new List<string> { "dat" };
            _service = new SoapService("DynamicsAx/Services/expqueryservice.svc", "ExpQueryService", "http://tempuri.org", new[]
            {
                new SoapOperation("activateBomVersion", new[] { ("_recId", "long") }, false, a => activateBomVersion(long.Parse(a["_recId"]))),
                new SoapOperation("getActiveBomVersionForItem", new[] { ("color", "string"), ("company", "string"), ("configId", "string"), ("itemId", "string"), ("siteId", "string"), ("size", "string") }, true,
                    a => getActiveBomVersionForItem(a["itemId"], a["configId"], a["color"], a["size"], a["siteId"])),
                new SoapOperation("CreateConfigIfNotExist", new[] { ("configId", "string") }, true, a => CreateConfigIfNotExist(a["configId"])),
                new SoapOperation("getCompanies", new (string, string)[0], true, a => string.Join("|", Companies))
            });
        }

        public Uri ServiceUri => _service.ServiceUri;

        public List<string> Companies { get; }

        public List<BomVersionRecord> BomVersions { get; } = new List<BomVersionRecord>();

        public List<string> ConfigIds { get; } = new List<string>();

        /// <summary>
        /// Makes the version active and the other versions of its item and dimensions inactive.
        /// </summary>
        private string activateBomVersion(long recId)
        {
            var version = BomVersions.FirstOrDefault(v => v.RecId == recId)
                ?? throw new SoapFault($"No BOM version has RecId {recId}.");
            foreach (var other in BomVersions.Where(v => v.ItemId == version.ItemId && sameDims(v, version.ConfigId, version.Color, version.Size, version.SiteId)))
                other.Active = false;
            version.Active = true;
            return null;
        }

        /// <summary>
        /// The active version's BOM id, or an empty string when none is active.
        /// </summary>
        private string getActiveBomVersionForItem(string itemId, string configId, string color, string size, string siteId)
        {
            var version = BomVersions.FirstOrDefault(v => v.Active && string.Equals(v.ItemId, itemId, StringComparison.OrdinalIgnoreCase) && sameDims(v, configId, color, size, siteId));
            return version?.BomId ?? string.Empty;
        }

        /// <summary>
        /// Keeps the id given, or draws the next one from the configuration number sequence.
        /// </summary>
        private string CreateConfigIfNotExist(string configId)
        {
            var id = string.IsNullOrEmpty(configId) ? $"CFG-{++_configNumber:D6}" : configId;
            if (!ConfigIds.Contains(id, StringComparer.OrdinalIgnoreCase))
                ConfigIds.Add(id);
            return id;
        }

        private static bool sameDims(BomVersionRecord v, string configId, string color, string size, string siteId)
        {
            bool eq(string a, string b) => string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            return eq(v.ConfigId, configId) && eq(v.Color, color) && eq(v.Size, size) && eq(v.SiteId, siteId);
        }

        public void Dispose()
        {
            _service.Dispose();
        }
    }
}
