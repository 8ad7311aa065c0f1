/*
 * Parses each lineitem element that follows the reader's position as a child configuration. A line
 * item's id attribute picks a parent selection from the shared ParentSelections map. A match gets
 * a new engine from the graph, its own proxy and a nested ConfigurationParser. An unmatched id is
 * logged and skipped. Whitespace nodes are stepped over, and any other node ends the loop.
 */
using Renlerio.Common;
using Renlerio.Common.Utility;
using System.Xml;

namespace Renlerio.MPC.Common.ConfigurationParsing.Parsers
{
    /// <summary>
    /// Parser for child configs
    /// </summary>
    public class ChildConfigsParser
    {
        private readonly EngineParseContext _engineContext;

        /// <summary>
        /// Constructor of the ChildConfigsParser
        /// </summary>
        /// <param name="engineContext"></param>
        public ChildConfigsParser(EngineParseContext engineContext)
        {
            _engineContext = engineContext;
        }

        /// <summary>
        /// Parses the child configurations.
        /// </summary>
        /// <param name="configXmlTextReader">The document position to begin parsing from.</param>
        public void ParseChildConfigs(XmlTextReader configXmlTextReader)
        {
            _engineContext.EngineProxy.Recalculate();

            // At end of input nothing is parsed.
            if (!configXmlTextReader.Read()) //get down to the inner element either lineitem or exteneded property
                return;

            // Each branch advances the reader, so the loop stops at the first node that is neither
            // whitespace nor a lineitem element.
            while (true)
            {
                if (skipWhitespace(configXmlTextReader)) { }
                else if (configXmlTextReader.Name == "lineitem" && configXmlTextReader.NodeType == XmlNodeType.Element)
                {
                    parseChildLineItemElement(configXmlTextReader);
                }
                else
                    break;
            }
        }

        private void parseChildLineItemElement(XmlTextReader configXmlTextReader)
        {
            string childLineItemIdString = configXmlTextReader.GetAttribute("id");

            // A missing id becomes -1, and a non-numeric id makes int.Parse throw; id="7" looks up
            // ParentSelections[7].
            int childLineItemId = (childLineItemIdString != null) ? int.Parse(childLineItemIdString) : -1;
            ConfigurableSelection parentSelection;

            _engineContext.ParentSelections.TryGetValue(childLineItemId, out parentSelection);

            // This runs before the parent check so that a skipped element is still consumed;
            // otherwise the loop would meet the same element forever.
            string childConfigXml = configXmlTextReader.ReadOuterXml();

            if (parentSelection != null)
            {
                var sheet = _engineContext.EngineProxy.GetRootConfig();
                // In a new root configuration the child gets -1 instead of its saved id, so saved
                // id 7 becomes -1.
                int targetLineItemId = sheet.IsNewConfiguration ? -1 : childLineItemId;

                ICompatEngine childConfigEngine = _engineContext.EngineProxy.Graph.AllocCompatEngine(parentSelection, targetLineItemId);
                childConfigEngine.IsCloneInProgress = _engineContext.EngineProxy.IsCloneInProgress;
                childConfigEngine.SavedConfigurationXml = childConfigXml;

                IConfigParserEngineProxy engineProxy = new ConfigParserEngineProxy(childConfigEngine);

                const bool isReadOnly = false;  // Children configs are always editable regardless of the read only flags set at the parent level.

                // The child writes into the same MissingOptions list and ParseMessages set, so
                // results from every level gather in one place.
                ConfigurationParser parser = new ConfigurationParser(engineProxy, _engineContext.MissingOptions, _engineContext.ParseMessages, isReadOnly);
                parser.Parse(childConfigXml);
            }
            else
            {
                Log.WriteError("Unable to load child configuration with id='" + childLineItemIdString + "'.  Bad id or missing parent configuration.");
            }
        }

        private static bool skipWhitespace(XmlTextReader configXmlTextReader)
        {
            // Returns true only after consuming one whitespace node, so the caller re-tests the
            // next node.
            if (configXmlTextReader.NodeType != XmlNodeType.Whitespace)
                return false;

            configXmlTextReader.Read();
            return true;
        }
    }
}
