using Renlerio.Core.Utility.Xml;
using System;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.Utility
{
    /// <summary>
    /// Common utility class for reading Configuration Display Name values.
    /// </summary>
    public static class ConfigurationDisplayNameHelper
    {
        /// <summary>
        /// The property id is matched anywhere under lineitem/category, so a display name nested in
        /// any category counts.
        /// </summary>
        public const string ConfigDisplayNamePropId = "ConfigurationDisplayName";
        private const string DefaultDisplayNameFormat = "{0} - {1}";
        /// <summary>
        /// The default format joins empty series and model into " - ", which trims to this marker,
        /// so an all-empty name is recognised and discarded.
        /// </summary>
        private const string EmptyDisplayNameTrimmed = "-";

        /// <summary>
        /// Returns True if the ConfigurationDisplayName property was explicitly populated in the configuration for the specified lineItem; otherwise, returns False.
        /// </summary>
        public static bool HasConfigLineDisplayName(string configXml, int lineItemId)
        {
            if (string.IsNullOrWhiteSpace(configXml))
                return false;

            // Only the chosen line item is read, so display names on other line items in the same
            // configuration are ignored.
            var xmlLineItem = Documents.Configuration.ExtractLineItemXml(configXml, lineItemId, false);
            return HasConfigDisplayName(XmlCommon.GetNavigator(xmlLineItem));
        }

        /// <summary>
        /// Returns True if the ConfigurationDisplayName property was explicitly populated in the configuration for the specified lineItem; otherwise, returns False.
        /// </summary>
        public static bool HasConfigDisplayName(string lineItemXml)
        {
            if (string.IsNullOrWhiteSpace(lineItemXml))
                return false;

            return HasConfigDisplayName(XmlCommon.GetNavigator(lineItemXml));
        }

        /// <summary>
        /// Returns True if the ConfigurationDisplayName property was explicitly populated in the configuration for the specified lineItem; otherwise, returns False.
        /// </summary>
        public static bool HasConfigDisplayName(XPathNavigator navLineItem)
        {
            if (string.IsNullOrWhiteSpace(navLineItem?.OuterXml))
                return false;

            // This checks only that the node exists, so an empty property still returns true here
            // while GetConfigDisplayName falls back to a default for it.
            var result = XmlCommon.NodeExists(navLineItem, string.Format("lineitem/category//property[@id='{0}']", ConfigDisplayNamePropId));
            
            return result;
        }
        
        /// <summary>
        /// Gets the ConfigurationDisplayName property value from the specified configuration for the specified lineItem.
        /// If a value is not defined, this method returns a formatted string containing the Series Description and the Model Description.
        /// If a custom defaultValue is using passing to this method, it will be returned instead of the formatted Series / Model descriptions.
        /// </summary>
        public static string GetConfigLineDisplayName(string configXml, int lineItemId, string defaultValue = "")
        {
            if (string.IsNullOrWhiteSpace(configXml))
                return defaultValue;

            var xmlLineItem = Documents.Configuration.ExtractLineItemXml(configXml, lineItemId, false);

            return GetConfigDisplayName(XmlCommon.GetNavigator(xmlLineItem), defaultValue);
        }

        /// <summary>
        /// Gets the ConfigurationDisplayName property value from the specified lineItem.
        /// If a value is not defined, this method returns a formatted string containing the Series Description and the Model Description.
        /// If a custom defaultValue is using passing to this method, it will be returned instead of the formatted Series / Model descriptions.
        /// </summary>
        public static string GetConfigDisplayName(string lineItemXml, string defaultValue = "")
        {
            if (string.IsNullOrWhiteSpace(lineItemXml))
                return defaultValue;

            return GetConfigDisplayName(XmlCommon.GetNavigator(lineItemXml), defaultValue);
        }

        /// <summary>
        /// Gets the ConfigurationDisplayName property value from the specified xpath navigator.
        /// If a value is not defined, this method returns a formatted string containing the Series Description and the Model Description.
        /// If a custom defaultValue is using passing to this method, it will be returned instead of the formatted Series / Model descriptions.
        /// </summary>
        public static string GetConfigDisplayName(XPathNavigator navLineItem, string defaultValue = "")
        {
            if (string.IsNullOrWhiteSpace((navLineItem == null) ? null : navLineItem.OuterXml))
                return defaultValue;
            
            // A missing property yields an empty string, which falls through to the default logic
            // below.
            var configDisplayName = XmlCommon.GetNodeValue(navLineItem, string.Format("lineitem/category//property[@id='{0}']", ConfigDisplayNamePropId), string.Empty);
            // The fallback is passed as a delegate so the series and model lookup runs only when
            // it is needed.
            var displayName = populateOrDefaultDisplayName(configDisplayName, () => getDefaultConfigDisplayName(navLineItem), defaultValue);
            return displayName;
        }
        
        /// <summary>
        /// Gets the ConfigurationDisplayName property value from the specified IPropSheetCalc implementation.
        /// If a value is not defined, this method returns a formatted string containing the Series Description and the Model Description.
        /// If a custom defaultValue is using passing to this method, it will be returned instead of the formatted Series / Model descriptions.
        /// </summary>
        public static string GetConfigDisplayName(CompatEngine engine, string defaultValue = "")
        {
            // A null engine passes a null sheet on, which returns defaultValue.
            return GetConfigDisplayName(engine?.Fps, defaultValue);
        }

        /// <summary>
        /// Gets the ConfigurationDisplayName property value from the specified IPropSheetCalc implementation.
        /// If a value is not defined, this method returns a formatted string containing the Series Description and the Model Description.
        /// If a custom defaultValue is using passing to this method, it will be returned instead of the formatted Series / Model descriptions.
        /// </summary>
        public static string GetConfigDisplayName(IPropSheetCalc fps, string defaultValue = "")
        {
            if (fps == null)
                return defaultValue;

            return populateOrDefaultDisplayName(fps.GetConfigDisplayName(), () => getDefaultConfigDisplayName(fps), defaultValue);
        }

        /// <summary>
        /// An explicit value wins first; a non-blank defaultValue comes next and suppresses the
        /// series/model fallback; a blank result from every source returns defaultValue as given.
        /// </summary>
        private static string populateOrDefaultDisplayName(string initialValue, Func<string> getDisplayNameFunc, string defaultValue)
        {
            string displayName = initialValue;
            if (string.IsNullOrWhiteSpace(displayName) && string.IsNullOrWhiteSpace(defaultValue))
            {
                // This runs only when both the stored value and defaultValue are blank, so a
                // caller default never triggers the lookup.
                displayName = getDisplayNameFunc.Invoke();
            }
            return string.IsNullOrWhiteSpace(displayName) ? defaultValue : displayName;
        }

        private static string formatDefaultDisplayName(string series, string model)
        {
            // For example, "Chairs" and "C100" give "Chairs - C100", while "Chairs" and "" give
            // "Chairs - ", which is kept as is.
            string displayName = string.Format(DefaultDisplayNameFormat, series, model);

            // Only a fully empty pair, " - ", turns into an empty string.
            return displayName.Trim() != EmptyDisplayNameTrimmed ? displayName : string.Empty;
        }

        /// <summary>
        /// Helper function to generate the descriptions in a single line.
        /// </summary>
        private static string getDefaultConfigDisplayName(XPathNavigator configNav)
        {
            if (configNav == null || string.IsNullOrWhiteSpace(configNav.OuterXml))
                    return string.Empty;

            // The leading // searches the whole document, so the first lineitem's values win if
            // the navigator holds more than one.
            var series = XmlCommon.GetNodeValue(configNav, "//lineitem/seriesdesc", string.Empty);
            var model = XmlCommon.GetNodeValue(configNav, "//lineitem/modeldesc", string.Empty);
            // Each description falls back to its id on its own, so a name can mix one description
            // with one id.
            if (string.IsNullOrWhiteSpace(series))
                series = XmlCommon.GetNodeValue(configNav, "//lineitem/@seriesid", string.Empty);
            if (string.IsNullOrWhiteSpace(model))
                model = XmlCommon.GetNodeValue(configNav, "//lineitem/@modelid", string.Empty);

            return formatDefaultDisplayName(series, model);
        }
        
        /// <summary>
        /// Helper function to generate the descriptions in a single line.
        /// </summary>
        private static string getDefaultConfigDisplayName(IPropSheetCalc fps)
        {
            if (fps == null) return string.Empty;

            var series = fps.GetSystemProperty<string>(SystemProperty.seriesdesc);
            var model = fps.GetSystemProperty<string>(SystemProperty.modeldesc);
            if (string.IsNullOrWhiteSpace(series))
                series = fps.GetSystemProperty<string>(SystemProperty.seriesid);
            if (string.IsNullOrWhiteSpace(model))
                model = fps.GetSystemProperty<string>(SystemProperty.modelid);

            return formatDefaultDisplayName(series, model);
        }
    }
}
