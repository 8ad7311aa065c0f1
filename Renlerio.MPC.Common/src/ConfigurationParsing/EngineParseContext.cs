using System.Collections.Generic;
using System.Xml;
using Renlerio.Common;

namespace Renlerio.MPC.Common.ConfigurationParsing
{
    /// <summary>
    /// Context for parsing containing all the engine information across all
    /// levels of the parse.
    /// </summary>
    public class EngineParseContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EngineParseContext" /> class.
        /// </summary>
        /// <param name="engineProxy"></param>
        /// <param name="isReadOnly"></param>
        /// <param name="isDefaultReadOnlyBehavior"></param>
        /// <param name="missingOptions"></param>
        /// <param name="parseMessages"></param>
        public EngineParseContext(IConfigParserEngineProxy engineProxy, bool isReadOnly, bool isDefaultReadOnlyBehavior, List<string> missingOptions, ConfigurationParserMessageSet parseMessages)
        {
            EngineProxy = engineProxy;
            IsReadOnly = isReadOnly;
            IsDefaultReadOnlyBehavior = isDefaultReadOnlyBehavior;
            MissingOptions = missingOptions;
            ParseMessages = parseMessages;
            // -1 means no child line item id has been recorded yet.
            MaxChildConfigLineItemId = -1;
        }

        /// <summary>
        /// Gets the Engine
        /// </summary>
        public IConfigParserEngineProxy EngineProxy { get; }

        /// <summary>
        /// Gets or sets the Max Child Config
        /// </summary>
        public int MaxChildConfigLineItemId { get; set; }

        /// <summary>
        /// Gets the Missing Options
        /// </summary>
        public List<string> MissingOptions { get; }

        /// <summary>
        /// Gets the Parent Selections
        /// </summary>
        public IDictionary<int, ConfigurableSelection> ParentSelections = new Dictionary<int, ConfigurableSelection>();

        /// <summary>
        /// Gets the Parse Messages
        /// </summary>
        public ConfigurationParserMessageSet ParseMessages { get; }

        /// <summary>
        /// Gets the Is read only
        /// </summary>
        public bool IsReadOnly { get; }

        /// <summary>
        /// Gets a value indicating whether any flags have been set to either indicate default behavior for the readOnly state.
        /// </summary>
        public bool IsDefaultReadOnlyBehavior { get;  }

        /// <summary>
        /// Reads to end of the current element.
        /// </summary>
        /// <param name="configXmlTextReader">The text reader containing the <see cref="XmlNodeType.Element" /> to end.</param>
        public void ReadToEndOfCurrentElement(XmlTextReader configXmlTextReader)
        {
            // An empty element has no end tag, so reading on would consume the following siblings.
            if (configXmlTextReader.IsEmptyElement)
                return;

            string name = configXmlTextReader.Name;
            int depth = configXmlTextReader.Depth;

            // Name and depth are both matched so a nested element with the same name does not end
            // the scan early. The reader is left on the end tag, not after it. If the document
            // ends first, the loop stops at end of input.
            while (configXmlTextReader.Read())
            {
                if (configXmlTextReader.NodeType == XmlNodeType.EndElement && configXmlTextReader.Name == name && configXmlTextReader.Depth == depth)
                {
                    break;
                }
            }
        }
    }
}
