using System.Xml;
using Renlerio.MPC.Common.ConfigurationParsing;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Transforms a parser element into the configuration xml tree.
    /// </summary>
    /// <param name="configurationRoot">The root element of the configuration with correct namespace uri and prefix.</param>
    /// <param name="currentItem">Current &lt;Category&gt; or &lt;Property&gt; element.</param>
    /// <param name="currentItemRemoved">Indicates the item has been removed from in-memory config.</param>
    public delegate void ConfigTransformDelegate(
        XmlNode configurationRoot,
        XmlNode currentItem,
        bool currentItemRemoved = false);
}
