/*
 * XML-serialized odataServiceSettings root that holds one throttleResilienceSettings element. The
 * constructor sets nothing, so ThrottleResilience stays null when that element is absent.
 */
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Configuration;
using Renlerio.Common.Utility;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Configurator;

namespace Renlerio.Common.Configuration
{
    [XmlRoot("odataServiceSettings")]
    public class OdataServiceSettings
    {
        public OdataServiceSettings()
        {
        }

        [XmlElement("throttleResilienceSettings")]
        public ThrottleResilienceSettings ThrottleResilience { get; set; }
    }
}
