/*
 * Holds an MPC configuration XML document in memory, edits its line items and keeps a
 * document-level revision counter on the root element. Line items are found by id under the
 * mpcconfiguration root. Delete, duplicate and write each bump the revision and may run a policy
 * transform delegate, which receives the root, the affected line item and a delete flag. Reading
 * XmlConfiguration rebuilds the root hostheader from scratch before serializing. It starts from
 * the previous header, then overlays plain values from non-held line items in modification order,
 * then line-level summary aggregates, then configuration-level aggregates. The nested node-data
 * classes carry each header entry until it is written back as XML.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Globalization;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.PropertyMappings;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Read/Write class for MPC configuration XML. Keeps track of revision of configuration handled by client.
	/// </summary>
	internal sealed class ConfigurationDocument
	{
		/// <summary>
		/// The single parsed document that every method reads and edits in place; all nodes created
		/// or moved here belong to it.
		/// </summary>
		private readonly XmlDocument _doc;

		/// <summary>
		/// Mirror of the root revision attribute; it is -1 when the loaded XML had no usable value,
		/// so the first edit writes 0.
		/// </summary>
		private int _revision;
		/// <summary>
		/// Id of the line item most recently stored by a write or duplicate; -1 means none, and
		/// delete and each header rebuild reset it.
		/// </summary>
		private int _lastSavedLineItemId = -1;

		/// <summary>
		/// LoadXml throws on malformed XML, so a bad string never yields an instance.
		/// </summary>
		internal ConfigurationDocument(String xmlConfiguration)
		{
			_doc = new XmlDocument();
			_doc.LoadXml(xmlConfiguration);
			// get the original configuration's revision
			_revision = getRevision();
		}

		/// <summary>
		/// Reading has side effects: it rebuilds the hostheader element in _doc, logs the formatted
		/// XML and clears the last-saved id, so every read rewrites the header before serializing.
		/// </summary>
		internal string XmlConfiguration
		{
			get
			{
				updateConfigurationHostHeader();
				Log.Write("Configuration to save:\r\n\r\n" + XmlCommon.FormatXml(_doc, false));
				return _doc.OuterXml;
			}
		}

		internal int Revision
		{
			get { return _revision; }
		}

		/// <summary>
		/// Returns false with a null series id when the id does not resolve. The delegate is called
		/// with the delete flag true after the node is already detached, so it sees the document
		/// without the line.
		/// </summary>
		internal bool DeleteLineItem(int lineItemId, out string seriesId, ConfigTransformDelegate policyBasedConfigTransformDelegate = null)
		{
			bool success = false;
			var lineItemNode = GetLineItemNode(lineItemId);
			if (lineItemNode != null)
			{
				// Captured before removal so a rejected delete can put the node back in place; for
				// a first child the sibling is null, and InsertAfter with a null reference inserts
				// at the start, restoring the same position.
				var previousSibling = lineItemNode.PreviousSibling;
				var parentNode = lineItemNode.ParentNode;
				seriesId = getSeriesId(lineItemNode);
				parentNode?.RemoveChild(lineItemNode);
				_lastSavedLineItemId = -1;
				incrementRevision();

				// Only the node is restored on failure; the revision increment and the cleared
				// last-saved id stay in effect.
				try
				{
					policyBasedConfigTransformDelegate?.Invoke(GetRootNode(), lineItemNode, true);
				}
				catch
				{
					// We attempted a delete from the configuration, but the supporting runtime policies did not allow it.
					// Undo the deletion, and throw back up to Line Item/Configuration Factory.
					parentNode?.InsertAfter(lineItemNode, previousSibling);
					throw;
				}

				success = true;
			}
			else
			{
				seriesId = null;
			}

			return success;
		}

		/// <summary>
		/// The copy is built from the found node and then goes through WriteLineItem, which decides
		/// between appending and replacing from the root compat engine's LineItemId, not from the
		/// new id.
		/// </summary>
		internal bool DuplicateLineItem(int lineItemId, out int newLineItemId, out string seriesId, ConfigTransformDelegate policyBasedConfigTransformDelegate = null)
		{
			bool success = false;
			var lineItemNode = GetLineItemNode(lineItemId);
			if (lineItemNode != null)
			{
				seriesId = getSeriesId(lineItemNode);
				// Clone is a deep copy detached from the tree, so the attribute edits below do not
				// touch the source line.
				var newNode = lineItemNode.Clone();
				newLineItemId = UserState.Get().CompatEngineGraph.NextConfigId;

				XmlCommon.SetAttributeValue(newNode, "id", newLineItemId.ToString(CultureInfo.InvariantCulture));
				XmlCommon.SetAttributeValue(newNode, "revision", "0");
				XmlCommon.SetAttributeValue(newNode, "modifiedon", DateTimeExt.ToIso8601(DateTime.UtcNow));
				newNode.Attributes.Remove(newNode.Attributes["userconfigurationdate"]);
				newNode.Attributes.Remove(newNode.Attributes["islocked"]);
				newNode.Attributes.Remove(newNode.Attributes["forwardstate"]);

				var newNodeXml = newNode.OuterXml;
				success = WriteLineItem(newNodeXml, policyBasedConfigTransformDelegate);
			}
			else
			{
				seriesId = null;
				newLineItemId = -1;
			}

			// Set after the write, so on a missing source it becomes -1 and otherwise ends as the
			// new id regardless of what WriteLineItem stored.
			_lastSavedLineItemId = newLineItemId;
			return success;
		}

		private static String getSeriesId(XmlNode node)
		{
			return node?.Attributes?["seriesid"]?.Value;
		}

		/// <summary>
		/// A missing attribute, non-integer text or any exception, such as a missing root element,
		/// gives -1; for example revision="7" gives 7 and revision="x" gives -1.
		/// </summary>
		private int getRevision()
		{
			int revision;

			try
			{
				if (_doc.DocumentElement.HasAttribute("revision"))
				{
					var attrvalue = _doc.DocumentElement.Attributes["revision"].Value;

					if (!int.TryParse(attrvalue, out revision))
						revision = -1;
				}
				else
				{
					revision = -1;
				}
			}
			catch (Exception)
			{
				revision = -1;
			}

			return revision;
		}

		/// <summary>
		/// Pre-increments the field and writes it back to the root, so 7 becomes "8" and -1 becomes
		/// "0".
		/// </summary>
		private void incrementRevision()
		{
			_doc.DocumentElement.SetAttribute("revision", (++_revision).ToString(CultureInfo.InvariantCulture));
		}


		internal String GetLineItemConfiguration(int lineItemId)
		{
			var xmlConfig = getLineItemXml(lineItemId);

			return xmlConfig;
		}

		/// <summary>
		/// Ids are matched as attribute text, so only an exact string such as "5" matches. As a
		/// fallback, id 0 maps to the first line item, but only when that line has no id attribute
		/// at all; a first lineitem with id="4" is not returned for 0.
		/// </summary>
		internal XmlNode GetLineItemNode(int lineItemId)
		{
			var lineItemNode = _doc.SelectSingleNode("//mpcconfiguration/lineitem[@id=\"" + lineItemId + "\"]");
			if (lineItemNode == null && lineItemId == 0)
			{
				lineItemNode = _doc.SelectSingleNode("//mpcconfiguration/lineitem[" + (lineItemId + 1) + "]");
				if (lineItemNode?.Attributes?["id"] != null)
					lineItemNode = null; // nope, made a mistake. bad xml?
			}

			return lineItemNode;
		}

		/// <summary>
		/// Always reports true. The second value is the line's series id, or null when lineItemId
		/// is -1 or does not resolve, in which case the delegate is not invoked.
		/// </summary>
		internal ValueTuple<bool, string> TransformConfiguration(ConfigTransformDelegate transformDelegate, int lineItemId = -1)
		{
			// If a lineItemId is supplied, it needs to be valid! Failure to find it, should mean that no compat engine
			// was built, so we dont need to be transforming the configuration.
			var lineItemNode = lineItemId > -1 ? GetLineItemNode(lineItemId) : null;
			if (lineItemNode != null)
				transformDelegate(GetRootNode(), lineItemNode, false);

			return new ValueTuple<bool, string>(true, lineItemNode != null ? getSeriesId(lineItemNode) : null);
		}

		internal bool ContainsLineItems()
		{
			var nodeList = _doc.SelectNodes("//mpcconfiguration/lineitem");

			return nodeList?.Count > 0;
		}

		/// <summary>
		/// Unlike GetLineItemNode this has no fallback, so id 0 is valid only if a line actually
		/// carries id="0".
		/// </summary>
		internal bool IsValidLineItemId(int lineItemId)
		{
			XmlNode node = _doc.SelectSingleNode(String.Format("//mpcconfiguration[lineitem[@id=\"{0}\"]]", lineItemId));
			return node != null;
		}

		/// <summary>
		/// Returns false only when the fragment has no top-level lineitem element. Past that check
		/// the revision is bumped and the line is stored even if the delegate later throws, since
		/// nothing is undone here.
		/// </summary>
		internal bool WriteLineItem(string lineItemXml, ConfigTransformDelegate policyBasedConfigTransformDelegate = null)
		{
			var state = UserState.Get();

			// Parsing the fragment inside a temporary element of _doc makes the new nodes owned by
			// this document, so the line can be appended directly; appending moves it out of the
			// wrapper.
			var childNode = _doc.CreateElement("childNode");
			childNode.InnerXml = lineItemXml;

			var lineItemNode = childNode.SelectSingleNode("lineitem");
			if (lineItemNode == null)
			{
				Log.WriteError("ConfigurationDocument::WriteLineItem failed due to a missing 'lineitem' element.");
				return false;
			}

			var cengraph = state.CompatEngineGraph;
			var ce = cengraph.GetRootCompatEngine();

			// Append the localization language so calculating is only done in the specified globalization language.
			var language = cengraph.GetLanguageCulture(out var didLocalizationLanguageReturnNull);
			if (!didLocalizationLanguageReturnNull)
			{
				XmlDocumentCommon.AppendAttribute(lineItemNode, "dataLang", language.Name);
			}

			incrementRevision();

			var rootNode = GetRootNode();

			// A LineItemId of -1 on the root compat engine means the line is new. Any line already
			// holding the id found in the XML is removed first so ids stay unique, and the new
			// line then goes to the end.
			if (ce.LineItemId == -1)
			{
				// inserting new line item. remove any current item found that has the same id.
				var id = Configuration.ExtractLineItemId(lineItemXml);
				var existingLineItem = GetLineItemNode(id);
				existingLineItem?.ParentNode?.RemoveChild(existingLineItem);

				rootNode.AppendChild(lineItemNode);
				_lastSavedLineItemId = ce.ActualLineItemId;
			}
			else
			{
				// updating existing line item.
				var currentLineItemNode = GetLineItemNode(ce.LineItemId);
				if (currentLineItemNode != null)
				{
					currentLineItemNode.ParentNode?.ReplaceChild(lineItemNode, currentLineItemNode);
				}
				else
				{
					rootNode.AppendChild(lineItemNode);
				}
				_lastSavedLineItemId = ce.LineItemId;
			}

			policyBasedConfigTransformDelegate?.Invoke(rootNode, lineItemNode, false);

            return true;
		}

		/// <summary>
		/// Throws when no mpcconfiguration element exists; the // path returns the first match in
		/// document order.
		/// </summary>
		internal XmlNode GetRootNode()
		{
			var rootNode = _doc.SelectSingleNode(ConfigurationDocument.rootXpath);
			if (rootNode == null)
				throw new Exception("Invalid configuration XML; unable to identify root element with name 'mpcconfiguration'.");

			return rootNode;
		}

		private string getLineItemXml(int lineItemId)
		{
			var line = GetLineItemNode(lineItemId);

			return line?.OuterXml;
		}

		private static readonly string rootXpath = "//mpcconfiguration";

		/// <summary>
		/// Order matters because each step overwrites entries by element name in the same table.
		/// Configuration aggregates beat line aggregates, which beat plain line values, which beat
		/// the emptied placeholders.
		/// </summary>
		private void updateConfigurationHostHeader()
		{
			var hasLines = ContainsLineItems();
			var newNodeList = getEmptiedHostHeaderNodes(hasLines);

			if (hasLines)
			{
				processNonSummaryNodes(newNodeList);
				processLineAggregateNodes(newNodeList);
				processConfigAggregateNodes(newNodeList);
			}

			// The hashtable's enumeration order sets the child order of the new header, so it does
			// not follow the source order.
			replaceHeaderNode(newNodeList.Values.Cast<NodeDataBase>());

            _lastSavedLineItemId = -1;
        }

		/// <summary>
		/// Evaluates each configuration-level mapping against a navigator parsed from the current
		/// XML. The single result is stored as a FIRST summary under the host header name.
		/// </summary>
		private void processConfigAggregateNodes(Hashtable newNodeList)
		{
            var mappingsByPropName = getAggregateMappings(AggregateType.Configuration);
			var xpathNavigator = XmlCommon.GetNavigator(_doc.OuterXml);

			foreach (var keyValuePair in mappingsByPropName)
			{
				var mappedProperty = keyValuePair.Value;

				// A MaxLength of 0 or less means no limit.
				var maxLength = mappedProperty.MaxLength > 0 ? mappedProperty.MaxLength : int.MaxValue;

				// An unresolvable reference is logged, and evaluation still proceeds with whatever
				// the resolver returned.
				if (!MappedOutboundProp.TryResolvePropRef(mappedProperty.SourcePropID, out var propName, out var xpath))
				{
					Log.WriteError($"Invalid Property Reference: '{mappedProperty.SourcePropID}'{Environment.NewLine}{Environment.NewLine}HostHeaderName:{Environment.NewLine}{mappedProperty.HostHeaderName}");
				}

				var newValue = AggregateHelper.EvaluateAggregate(xpathNavigator, mappedProperty.ConfigAggregate, xpath, propName, maxLength);

				var nodeData = new SummaryNodeData(mappedProperty.HostHeaderName, SummaryNodeType.FIRST);
				nodeData.AddValue(newValue);
				newNodeList[mappedProperty.HostHeaderName] = nodeData;
			}
		}

		/// <summary>
		/// Copies the document into an XDocument for XPath over LINQ elements, then walks non-held
		/// lines from oldest to newest modifiedon, with missing dates first. For each header field
		/// the most recently modified line therefore wins; summary children are left for
		/// processLineAggregateNodes.
		/// </summary>
		private void processNonSummaryNodes(Hashtable newNodeList)
		{
			XDocument doc;
			using (var tmpReader = new XmlNodeReader(_doc))
			{
				tmpReader.MoveToContent();
				doc = XDocument.Load(tmpReader);
			}

			var nodeList = doc.XPathSelectElements("//mpcconfiguration/lineitem[not(@forwardstate=\"hold\")]").OrderBy(e => e.GetAttrValue("modifiedon", DateTime.MinValue));
			foreach (var node in nodeList)
			{
				var propNodeList = node.XPathSelectElements("lineitemhostheader/*");
				foreach (var propNode in propNodeList)
				{
					if (propNode.Name.LocalName != "summary")
					{
						// isnull="1" becomes a null value, which StandardNodeData writes back as
						// an element with the same marker.
						var isNull = propNode.GetAttrValue("isnull", 0);
						newNodeList[propNode.Name.LocalName] = new StandardNodeData(propNode.Name.LocalName, isNull == 1 ? null : propNode.Value);
					}
				}
			}
		}

		/// <summary>
		/// Seeds the table from the current header. Entries marked summarized are always kept, as
		/// EMPTY summaries. Plain entries are kept with null values only when line items exist, so
		/// with no lines the plain fields vanish from the rebuilt header.
		/// </summary>
		private Hashtable getEmptiedHostHeaderNodes(bool configDocHasLineItems)
		{
			var newNodeList = new Hashtable();

			// put all wiped-out host header nodes into the new node list
			var oldNodeList = _doc.SelectNodes("//mpcconfiguration/hostheader/*");
			foreach (XmlNode oldNode in oldNodeList)
			{
				var summarized = oldNode.Attributes["summarized"] != null;

				if (!summarized && !configDocHasLineItems)
					continue;

				newNodeList[oldNode.Name] = !summarized ? new StandardNodeData(oldNode.Name, null) : new SummaryNodeData(oldNode.Name, SummaryNodeType.EMPTY);
			}

			return newNodeList;
		}

		/// <summary>
		/// Collects every summary value of every non-held line per element name, using the
		/// mapping's LineAggregate as the function and FIRST when there is none. An existing
		/// SummaryNodeData, such as an EMPTY placeholder, gets its type updated and the value
		/// appended; any other entry under that name is replaced. Two lines with summary/price 10
		/// and 15 and a SUM mapping give one price of 25.
		/// </summary>
		private void processLineAggregateNodes(Hashtable newNodeList)
		{
			var nodeList = _doc.SelectNodes("//mpcconfiguration/lineitem[not(@forwardstate=\"hold\")]/lineitemhostheader/summary/*");
			var mappingsByPropName = getAggregateMappings(AggregateType.Line);

			foreach (XmlNode node in nodeList)
			{
				MappedOutboundProp foundProp = null;
				mappingsByPropName.TryGetValue(node.Name, out foundProp);

				string aggregateType = foundProp != null ? foundProp.LineAggregate.ToString() : null;

				if (string.IsNullOrEmpty(aggregateType))
				{
					aggregateType = Enum.GetName(typeof (SummaryNodeType), SummaryNodeType.FIRST);
					Log.Write("Summarized property " + node.Name + " does not have an aggregate function type. Defaulting to " + aggregateType +".");
				}

				if (!(newNodeList[node.Name] is SummaryNodeData nodeData))
				{
					nodeData = new SummaryNodeData(node.Name, aggregateType);
					nodeData.AddValue(node.InnerText);
					newNodeList[node.Name] = nodeData;
				}
				else
				{
					nodeData.SetSummaryTypeFromString(aggregateType);
					nodeData.AddValue(node.InnerText);
				}
			}
		}

        /// <summary>
        /// Collects the series ids of non-held lines with duplicates removed (a line without
        /// seriesid contributes null) and merges their mappings.
        /// </summary>
        private CaseInsensitiveDictionary<MappedOutboundProp> getAggregateMappings(AggregateType aggregateType)
		{
			var hostHeaderType = UserState.Get().EffectiveHostHeaderType;


            var nodeList = _doc.SelectNodes("//mpcconfiguration/lineitem[not(@forwardstate=\"hold\")]");

			var seriesIdList = new List<string>();

			foreach (XmlNode node in nodeList)
			{
				seriesIdList.Add(getSeriesId(node));
			}

			var output = getMergedMappings(hostHeaderType, seriesIdList.Distinct(), aggregateType);
			return output;
		}

        /// <summary>
        /// Keys compare case-insensitively; when two series map the same property, the later series
        /// in the sequence wins.
        /// </summary>
        private CaseInsensitiveDictionary<MappedOutboundProp> getMergedMappings(string hostHeaderType, IEnumerable<string> distinctSeries, AggregateType aggregateType)
        {
            var finalMappings = new CaseInsensitiveDictionary<MappedOutboundProp>();
            foreach (var series in distinctSeries)
            {
                var mappingsForSeries = AggregateHelper.GetAggregateHeaderMappings(hostHeaderType, series, aggregateType);

                foreach (var entry in mappingsForSeries)
                {
                    finalMappings[entry.Key] = entry.Value;
                }

            }
            return finalMappings;
        }

        /// <summary>
        /// Text that does not parse under the default culture counts as 0, so "abc" adds nothing to
        /// a sum.
        /// </summary>
        private static double parseDouble(string value)
		{
			return double.TryParse(value, NumberStyles.Number, CultureUtil.DefaultCulture, out var d) ? d : 0;
		}

		/// <summary>
		/// Builds a fresh hostheader, removes the first existing hostheader found in the document
		/// and appends the new one as the last child of the root.
		/// </summary>
		private void replaceHeaderNode(IEnumerable<NodeDataBase> nodes)
		{
			var newHeaderNode = _doc.CreateElement("hostheader");
			foreach (var data in nodes)
				data.AppendNodeTo(newHeaderNode);

			var rootNode = _doc.SelectSingleNode(ConfigurationDocument.rootXpath);
			var currentHeader = rootNode.SelectSingleNode("//hostheader");
			if (currentHeader != null)
				rootNode.RemoveChild(currentHeader);

			rootNode.AppendChild(newHeaderNode);
		}

		/// <summary>
		/// One host header entry awaiting output; subclasses decide how the stored value becomes
		/// element text.
		/// </summary>
		private abstract class NodeDataBase
		{
			protected readonly string Name;

			protected NodeDataBase(string name)
			{
				this.Name = name;
			}

			public abstract object Value { get; set; }
			public abstract XmlNode AppendNodeTo(XmlNode parent);
			protected abstract string GetValue();

			public abstract bool IncludeInOutput { get; }
		}

		/// <summary>
		/// Collects raw values for one summarized field and reduces them with the chosen function
		/// only when the value is read.
		/// </summary>
		private sealed class SummaryNodeData : NodeDataBase
		{
			public SummaryNodeType _summaryNodeType;
			private readonly List<object> _values = new List<object>();

			public SummaryNodeData(string name, string summaryNodeType)
				: base(name)
			{
				SetSummaryTypeFromString(summaryNodeType);
			}

			public SummaryNodeData(string name, SummaryNodeType summaryNodeType)
				: base(name)
			{
				_summaryNodeType = summaryNodeType;
			}

			/// <summary>
			/// Setting replaces all collected values with one; reading computes the aggregate.
			/// </summary>
			public override object Value
			{
				get { return getValueByType(); }
				set
				{
					_values.Clear();
					_values.Add(value);
				}
			}

			public void AddValue(object value)
			{
				_values.Add(value);
			}

			public SummaryNodeType SummaryNodeType
			{
				get { return _summaryNodeType; }
				set { _summaryNodeType = value; }
			}

			private object getValueByType()
			{
				// Unlisted enum values fall back to SUM; EMPTY yields null.
				switch (_summaryNodeType)
				{
					case SummaryNodeType.SUM:
						return getSumValue();
					case SummaryNodeType.COUNT:
						return getCountValue();
					case SummaryNodeType.AVG:
						return getAverageValue();
					case SummaryNodeType.MIN:
						return getMinValue();
					case SummaryNodeType.MAX:
						return getMaxValue();
					case SummaryNodeType.FIRST:
						return getFirstValue();
					case SummaryNodeType.LAST:
						return getLastValue();
					case SummaryNodeType.CONCATENATE:
						return getConcatenatedValue();
					case SummaryNodeType.EMPTY:
						return null;
					default:
						return getSumValue();
				}
			}

			/// <summary>
			/// An empty string result, as from CONCATENATE over no values, is reported as null.
			/// </summary>
			protected override string GetValue()
			{
				var val = Value;
				var output = val?.ToString();
				return String.IsNullOrEmpty(output) ? null : output;
			}

			public override bool IncludeInOutput => true;

			/// <summary>
			/// The summarized="true" marker lets getEmptiedHostHeaderNodes recognise the element as
			/// a summary on the next rebuild.
			/// </summary>
			public override XmlNode AppendNodeTo(XmlNode parent)
			{
				var node = XmlDocumentCommon.AppendSimpleNode(parent, Name, GetValue());
				XmlDocumentCommon.AppendAttribute(node, "summarized", "true");
				return node;
			}

			/// <summary>
			/// String values are parsed and all others are unboxed as double, so another boxed type
			/// such as int would throw; "2" and "3.5" sum to 5.5.
			/// </summary>
			private double getSumValue()
			{
				double output = 0.0;

				foreach (var value in _values)
				{
					var stringValue = value as string;
					if (stringValue != null)
					{
						output += ConfigurationDocument.parseDouble(value.ToString());
					}
					else
						output += (Double)value;
				}

				return output;
			}

			/// <summary>
			/// Needs at least one value; the first one seeds the result, and each later value
			/// replaces it when smaller.
			/// </summary>
			private double getMinValue()
			{
				double outputValue;

				var value = _values[0];
				var stringValue = value as string;

				if (stringValue != null)
				{
					outputValue = ConfigurationDocument.parseDouble(value.ToString());
				}
				else
				{
					outputValue = (Double)Value;
				}

				for (int i = 1; i < _values.Count; i++)
				{
					value = _values[i];
					stringValue = value as string;

					double newValue;

					if (stringValue != null)
					{
						newValue = ConfigurationDocument.parseDouble(value.ToString());
					}
					else
					{
						newValue = (Double)Value;
					}

					if (newValue < outputValue)
					{
						outputValue = newValue;
					}
				}
				return outputValue;
			}

			/// <summary>
			/// Needs at least one value; the first one seeds the result, and each later value
			/// replaces it when larger.
			/// </summary>
			private double getMaxValue()
			{
				double outputValue;

				var value = _values[0];
				var stringValue = value as string;

				if (stringValue != null)
				{
					outputValue = ConfigurationDocument.parseDouble(value.ToString());
				}
				else
				{
					outputValue = (Double)Value;
				}

				for (int i = 1; i < _values.Count; i++)
				{
					value = _values[i];
					stringValue = value as string;

					double newValue;

					if (stringValue != null)
					{
						newValue = ConfigurationDocument.parseDouble(value.ToString());
					}
					else
					{
						newValue = (Double)Value;
					}

					if (newValue > outputValue)
					{
						outputValue = newValue;
					}
				}
				return outputValue;
			}

			/// <summary>
			/// Needs at least one value and returns the raw stored object, not a parsed number.
			/// </summary>
			private object getLastValue()
			{
				return _values[_values.Count - 1];
			}

			/// <summary>
			/// Needs at least one value and returns the raw stored object, not a parsed number.
			/// </summary>
			private object getFirstValue()
			{
				return _values[0];
			}

			/// <summary>
			/// Returns an int count, such as 3 for three collected values.
			/// </summary>
			private object getCountValue()
			{
				return _values.Count;
			}

			/// <summary>
			/// Each value is followed by a line break, so "a" and "b" give "a", a newline, "b" and
			/// a newline.
			/// </summary>
			private object getConcatenatedValue()
			{
				StringBuilder sb = new StringBuilder();

				foreach (var value in _values)
				{
					sb.AppendLine(value.ToString());
				}

				return sb.ToString();
			}

			/// <summary>
			/// Sum divided by count, so "4" and "6" give 5, while no values give NaN because 0.0 /
			/// 0 is NaN.
			/// </summary>
			private object getAverageValue()
			{
				double outputValue = getSumValue();
				return outputValue / _values.Count;
			}

			/// <summary>
			/// Null or empty selects SUM. Other text is matched case-insensitively against the enum
			/// names, so "max" works, and an unknown name makes Enum.Parse throw.
			/// </summary>
			internal void SetSummaryTypeFromString(string summaryType)
			{
				if (String.IsNullOrEmpty(summaryType))
				{
					this._summaryNodeType = SummaryNodeType.SUM;
					return;
				}

				this._summaryNodeType = (SummaryNodeType)Enum.Parse(typeof(SummaryNodeType), summaryType, true);
			}
		}

		/// <summary>
		/// A plain header entry carrying one text value copied from a line item, or null.
		/// </summary>
		private sealed class StandardNodeData : NodeDataBase
		{
			private string _value;
			private bool _includeInOutput;

			public StandardNodeData(string name, string value)
				: base(name)
			{
				this._value = value;
				// An entry created with null is flagged as not for output; assigning any Value
				// flags it for output again.
				_includeInOutput = value != null;
			}

			public override object Value
			{
				get { return _value; }
				set
				{
					this._value = (string)value;
					this._includeInOutput = true;
				}
			}

			protected override string GetValue()
			{
				return _value;
			}

			public override bool IncludeInOutput
			{
				get { return _includeInOutput; }
			}

			/// <summary>
			/// A null value is written as an element carrying isnull="1", which
			/// processNonSummaryNodes turns back into null.
			/// </summary>
			public override XmlNode AppendNodeTo(XmlNode parent)
			{
				var value = this.GetValue();
				XmlElement node;
				if (value == null)
				{
					node = XmlDocumentCommon.AppendSimpleNode(parent, Name);
					XmlDocumentCommon.AppendAttribute(node, "isnull", "1");
				}
				else
				{
					node = XmlDocumentCommon.AppendSimpleNode(parent, Name, value);
				}

				return node;
			}
		}

		/// <summary>
		/// Names are parsed case-insensitively from mapping text in SetSummaryTypeFromString; EMPTY
		/// marks a placeholder carried over from an old header.
		/// </summary>
		private enum SummaryNodeType
		{
			SUM,
			COUNT,
			AVG,
			MIN,
			MAX,
			FIRST,
			LAST,
			CONCATENATE,
			EMPTY
		}
	}
}
