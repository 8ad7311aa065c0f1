/*
 * Maps mapping definitions to actual values. On the outbound side, a property id becomes an XPath
 * expression, which is evaluated against a configuration option or header XML node. On the inbound
 * side, values come from system properties or bracketed input properties on the current user
 * state's property sheet. Both sides apply the same missing-value rules (Error, DefaultValue,
 * Skip) and the same MaxLength truncation.
 */
using System;
using System.Xml.XPath;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using static Renlerio.MPC.Common.StateManagement.UserState;
using JetBrains.Annotations;
using UserState = Renlerio.MPC.Common.StateManagement.UserState;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{
	public static class Helpers
	{
        [NotNull]
        public static string GetPropertyQueryCriteria(string propId)
        {
            switch (propId.ToLowerInvariant())
            {
                case "description":
                    return "description";

                case "price":
                case "unitprice":
                    return "unitprice";

                case "quantity":
                    return "quantity";

                case "salescode":
                    return "@id";

                default:
                    return "property[@id='" + propId + "']";
            }
        }

#region Outbound

        [CanBeNull]
        public static object GetConfigurationValue([NotNull] MappedOutboundProp mapInfo, [CanBeNull] XPathNavigator optionNavigator)
        {
            if (mapInfo == null) throw new ArgumentNullException("mapInfo");
            // LongDescription is not read from the XML. It is looked up from the engine's category
            // option info, using the option node's id attribute.
            if ("LongDescription".IsEqualTo(mapInfo.PropID) && optionNavigator != null)
            {
                string id = XmlCommon.GetAttributeValue(optionNavigator, "id", string.Empty);
                UserOption option = UserState.Util.GetEngineDirect().CategoryOptionInfo.GetOptionById(id);
                return option.LongDescription;
            }
            string propCriteria = GetPropertyQueryCriteria(mapInfo.PropID);
            // With no option node the lookup node is null, so the mapping's MissingBehavior
            // decides the result.
            XPathNavigator optionPropNode = optionNavigator != null ? optionNavigator.SelectSingleNode(propCriteria) : null;
            return mapNodeValue(mapInfo, optionPropNode);
        }

        private static object mapNodeValue([NotNull] MappedOutboundProp mapInfo, [CanBeNull] XPathNavigator node)
        {
            if (node == null)
            {
                // Error throws, DefaultValue returns the mapping default, and Skip returns a
                // SkipPropertyValue marker. Any other behavior falls through and returns null.
                switch (mapInfo.MissingBehavior)
                {
                    case MissingBehavior.Error:
                        throw new MissingPropertyException(string.Format("Attempted to locate property: '{0}' with missing behavior: '{1}'. The property was not found, please check your mappings and try again.", mapInfo.SourcePropID, mapInfo.MissingBehavior));

                    case MissingBehavior.DefaultValue:
                        return mapInfo.DefaultValue;

                    case MissingBehavior.Skip:
                        return new SkipPropertyValue();
                }
                return null;
            }
            // Despite its name, isNull holds the node text, or null when the node has isnull="1".
            string isNull = XmlCommon.GetAttributeValue(node, "isnull", 0) == 1 ? null : node.Value; // RemoteDataAccess added isnull for sql nulls....
            // A node marked isnull="1" yields the mapping's DefaultValue. Any other node yields
            // its text.
            string value = (isNull != null || mapInfo.DefaultValue != null) ? isNull ?? mapInfo.DefaultValue : null;

            // A MaxLength of zero or less means no limit. For example, MaxLength 5 turns "Widgets"
            // into "Widge".
            if (value != null && mapInfo.MaxLength > 0 && value.Length > mapInfo.MaxLength)
            {
                value = value.Substring(0, mapInfo.MaxLength);
            }

            return value;
        }

        /// <summary>
        /// Applies the same missing-value and truncation rules as option values, but to a header
        /// node the caller has already selected.
        /// </summary>
        [CanBeNull]
        public static object GetConfigurationHeaderValue([NotNull] MappedOutboundProp mapInfo, [CanBeNull] XPathNavigator headerNode)
        {
            if (mapInfo == null) throw new ArgumentNullException("mapInfo");
            return mapNodeValue(mapInfo, headerNode);
        }

#endregion Outbound

#region Inbound

        [CanBeNull]
        public static object GetMpcPropValue([NotNull] MappedOutboundProp mapInfo)
        {
            if (mapInfo == null) throw new ArgumentNullException("mapInfo");
            // Only mappings whose CatID is exactly "MPC" are allowed here.
            if (mapInfo.CatID != "MPC") throw new InvalidOperationException(string.Format("'{0}' does not appear to be a system or an input property.", mapInfo.SourcePropID));

            SystemProperty sysProp;
            // The system property is matched on PropID, while the input property fallback below is
            // looked up by SourcePropID.
            if (isSystemProperty(mapInfo.PropID, out sysProp))
            {
                return getSystemProperty(sysProp);
            }

            string inputProp = getInboundProperty(mapInfo.SourcePropID);
            if (inputProp == null)
            {
                // Unlike mapNodeValue, any other MissingBehavior reaches the length check with a
                // null value and returns null.
                switch (mapInfo.MissingBehavior)
                {
                    case MissingBehavior.Error:
                        throw new MissingPropertyException(string.Format("Attempted to locate property: '{0}' with missing behavior: '{1}'. The property was not found, please check your mappings and try again.", mapInfo.SourcePropID, mapInfo.MissingBehavior));

                    case MissingBehavior.DefaultValue:
                        return mapInfo.DefaultValue;

                    case MissingBehavior.Skip:
                        return new SkipPropertyValue();
                }
            }
            if (inputProp != null && mapInfo.MaxLength > 0 && inputProp.Length > mapInfo.MaxLength)
            {
                inputProp = inputProp.Substring(0, mapInfo.MaxLength);
            }
            return inputProp;
        }

        /// <summary>
        /// The enum name is matched after lowercasing the id. For a blank id, totalprice is only a
        /// value for the out parameter, and the method returns false.
        /// </summary>
        private static bool isSystemProperty(string propId, out SystemProperty sysProp)
        {
            if (!string.IsNullOrWhiteSpace(propId))
                return Enum.TryParse(propId.ToLowerInvariant(), out sysProp);

            sysProp = SystemProperty.totalprice;
            return false;
        }

        private static string getSystemProperty(SystemProperty sysProp)
        {
            return UserState.Util.GetPropSheetDirect().GetSystemProperty(sysProp);
        }

        private static string getInboundProperty(string inboundPropId)
        {
            if (string.IsNullOrWhiteSpace(inboundPropId))
                return null;

            // Property sheet ids are bracketed, so "Color" becomes "[Color]". An id that already
            // starts with "[" is passed as is.
            if (!inboundPropId.StartsWith("[")) inboundPropId = "[" + inboundPropId + "]";
            return UserState.Util.GetPropSheetDirect().GetPropTextUnformatted(inboundPropId);
        }

#endregion Inbound
	}
}
