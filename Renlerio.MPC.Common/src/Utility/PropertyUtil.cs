/*
 * Resolves property references of the form category.property into strings, either from the MPC
 * category (config context variables, system properties and series identifiers) or from a category
 * row of the engine's prop sheet. References are split by the RegProperty pattern into CATID and
 * PROPID groups. TryGetValue wraps the series-based GetValue and turns any exception into false.
 * Prop sheet values pass through convertPropValue, which reshapes numbers, dates and booleans into
 * literal text. References that cannot be resolved throw Exception with the reference in the
 * message.
 */
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Utility
{
    internal static class PropertyUtil
    {
        public static bool TryGetValue(SeriesIdentifier series, string propertyRef, out string result)
        {
            // A reference the pattern does not match gives false with a null result instead of
            // throwing.
            var match = new RegexLib.WebConfig.RegProperty().Match(propertyRef);
            if (match.Success)
            {
                return TryGetValue(series, match.Groups["CATID"].Value, match.Groups["PROPID"].Value, out result);
            }
            else
            {
                result = null;
                return false;
            }
        }

        public static bool TryGetValue(SeriesIdentifier series, string catId, string propId, out string result)
        {
            // Only the MPC category can be resolved from a series alone, since there is no prop
            // sheet here; any other category gives false.
            if (catId.IsEqualTo("MPC"))
            {
                try
                {
                    // Any exception from GetValue, including property-not-found, is caught below
                    // and reported as false.
                    result = GetValue(series, propId, UserState.Get(true));
                    return true;
                }
                catch (Exception)
                {
                    result = null;
                    return false;
                }
            }
            else
            {
                result = null;
                return false;
            }
        }

        public static string GetValue(string propertyRef, FormulaTokenResolverSettings resolver)
        {
            var match = new RegexLib.WebConfig.RegProperty().Match(propertyRef);

            // The reference is HTML-encoded before it goes into the exception message.
            if (!match.Success)
                throw new Exception("Invalid property reference: " + System.Web.HttpUtility.HtmlEncode(propertyRef) + "; contains an invalid property reference.");

            var categoryId = match.Groups["CATID"].Value;
            // A reference with no category part falls back to the resolver's current category.
            if (string.IsNullOrEmpty(categoryId))
                categoryId = resolver.CategoryId;

            var propId = match.Groups["PROPID"].Value;

            return GetValue(categoryId, propId, resolver.Engine);
        }

        public static string GetValue(string catId, string propId, CompatEngine engine)
        {
            // Reached when both the reference and the resolver supplied no category.
            if (string.IsNullOrWhiteSpace(catId))
                throw new Exception("Invalid category designation in property reference: [" + catId + "." + propId + "]; contains an unresolved category identifier.");

            if (catId.IsEqualTo("MPC"))
            {
                // The system-property path needs an engine, a recognised system property id, and a
                // row for the lower-cased id in the prop sheet, because that row's data type
                // drives the conversion.
                if (engine != null && SystemPropertyHelper.IsSystemProperty(propId) && engine.Fps.TryGetSystemPropertyRow(propId.ToLowerInvariant(), out int sysPropRow))
                {
                    // The lower-cased id is turned into a SystemProperty, with totalprice passed
                    // to ToEnumValue as the fallback value.
                    var sysPropValue = engine.Fps.GetSystemProperty(propId.ToLowerInvariant().ToEnumValue(SystemProperty.totalprice));
                    var dataType = SystemPropertyHelper.GetDataType(propId);
                    var propSheetDataType = engine.Fps.RowDataType(sysPropRow);

                    return convertPropValue(dataType, sysPropValue, propSheetDataType).ToString();
                }
                else if ((engine?.UserState ?? UserState.Get(true)).ConfigContext.TryGetContextVariable(propId, out var x))
                {
                    return x.Value;
                }
                else
                {
                    throw new Exception("Invalid property reference: [" + catId + "." + propId + "]; property not found.");
                }
            }
            else if (engine != null)
            {
                // A category other than MPC is read from the prop sheet, so it needs an engine.
                return getConvertPropValue(catId, propId, engine.Fps).ToString();
            }

            throw new Exception("Unable to resolve property references without a compatibility engine: [" + catId + "." + propId + "]");
        }

        public static string GetValue(SeriesIdentifier series, string propId, UserState userState = null)
        {
            if (userState == null)
                userState = UserState.Get(true);

            // Context variables are checked first, so a context variable named like a system
            // property takes precedence over it.
            if (userState.ConfigContext.TryGetContextVariable(propId, out var configVar))
            {
                return configVar.Value;
            }
            else if (Enum.TryParse(propId, true, out SystemProperty configProp))
            {
                switch (configProp)
                {
                    case SystemProperty.publishsetid:
                        // The publish-set cases cast series to PublishSetIdentifier. If series is
                        // another type, the cast throws InvalidCastException, which TryGetValue
                        // reports as false.
                        return ((PublishSetIdentifier)series).PublishSetId.ToString();
                    case SystemProperty.publishsetguid:
                        // The "B" format writes the GUID in braces.
                        return ((PublishSetIdentifier)series).PublishSetGuid.ToString("B");
                    case SystemProperty.publishsetname:
                        return ((PublishSetIdentifier)series).PublishSetName;
                    case SystemProperty.seriesid:
                        return series.SeriesId;
                    case SystemProperty.modelid:
                        // Gives an empty string when series is not a ModelIdentifier. The model
                        // variant case works the same way for ModelVariantIdentifier.
                        return (series as ModelIdentifier)?.ModelId ?? string.Empty;
                    case SystemProperty.modelvariantid:
                        return (series as ModelVariantIdentifier)?.ModelVariantId ?? string.Empty;
                    case SystemProperty.environmentname:
                        return Renlerio.Common.Configuration.Settings.ExpSettings.Site.EnvironmentName;
                    case SystemProperty.renleriourl:
                        return Common.Integration.WebPath.GetRenlerioUrl();
                    case SystemProperty.isuserinteractive:
                        // Only Standard interaction mode gives bool.TrueString.
                        return userState.InitSettings.InteractionMode == WebConfiguratorInteractionMode.Standard ? bool.TrueString : bool.FalseString;
                }
            }

            throw new Exception("Invalid property reference: [MPC." + propId + "]; property not found.");
        }

        private static object getConvertPropValue(string catId, string propId, IPropSheetCalc fps)
        {
            if (fps == null)
                return null;

            var row = fps.GetCellRow(catId, propId);
            var propDataType = fps.GetPropDataType(row);
            // The value is the unformatted text at column 3 of the row. The type name and the row
            // data type flag are read separately and passed to the conversion.
            var propValue = fps.GetPropTextUnformatted(row, 3);
            var dataType = fps.RowDataType(row);

            return convertPropValue(propDataType, propValue, dataType);
        }

        /// <summary>
        /// For the "Number" type, the data type flag picks the output shape. For example, flag 2L
        /// returns the text unchanged, and flag 16384L turns a value whose first ten characters are
        /// a date into 'dateT00:00:00'.
        /// </summary>
        private static object convertPropValue(string dataType, string propValue, long dataTypeFlag)
        {
            switch (dataType)
            {
                case "Number":
                    switch (dataTypeFlag)
                    {
                        case 2L:
                            return propValue;

                        case 16384L:
                            // Values shorter than ten characters are replaced by the fixed base
                            // date, so the result is always a quoted date at midnight.
                            return string.Format("'{0}T00:00:00'", propValue.Length < 10 ? "1899-12-30" : propValue.Substring(0, 10));

                        case 32768L:
                            // Substring(11) skips the date and its separator. Values of ten
                            // characters or fewer get a midnight time instead.
                            return string.Format("'{0}T{1}'", "1899-12-30", propValue.Length <= 10 ? "00:00:00" : propValue.Substring(11));

                        default:
                            // Any other flag quotes the whole value. An empty value becomes the
                            // base date at midnight.
                            return string.Format("'{0}'", string.IsNullOrEmpty(propValue) ? "1899-12-30T00:00:00" : propValue);
                    }

                case "Text":
                    return propValue;

                case "Boolean":
                    // "false" or "0" become the always-false "(1=0)"; any other text, such as
                    // "true" or "1", becomes "(1=1)".
                    return (StringExt.AreEqual("false", propValue) || ("0" == propValue)) ? "(1=0)" : "(1=1)";

                default:
                    return propValue;
            }
        }
    }
}
