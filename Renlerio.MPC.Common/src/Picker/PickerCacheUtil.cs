/*
 * Turns picker column values into HTML display text and builds the property descriptors shown
 * beside a category's options. FormatOptionProperty and FormatListColumn choose between
 * master-property formatting, an override format with a culture, or plain string conversion. They
 * move date values into the user's time zone first, and encode anything that is not already HTML.
 * GetDisplayProperties gathers an optional count pseudo-property and the category's Quantity
 * property from the database. It then fills defaults and range limits for each category-level
 * entry with a second query and the compat engine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.Picker
{
    static class PickerCacheUtil
    {
        #region Static members

        /// <summary>
        /// Maps the category's selectability to the client select-mode token. A runtime category
        /// set to MultipleInstances is downgraded to SingleInstance, so it yields "singopt". Any
        /// selectability other than the two named cases yields "solo".
        /// </summary>
        internal static string GetSelectMode(UserCategory cat)
        {
            OptionSelectability selectability = cat.Selections.Selectability;
            if (cat.IsRuntimeCategory && selectability == OptionSelectability.MultipleInstances)
                selectability = OptionSelectability.SingleInstance;

            switch (selectability)
            {
                case OptionSelectability.MultipleInstances:
                    return "multopt";
                case OptionSelectability.SingleInstance:
                    return "singopt";
                default:
                    return "solo";
            }
        }

        #endregion //Static members

        #region Utilities

        /// <summary>
        /// With no override format and a master property, a price-format property uses the engine's
        /// price format and is always encoded; any other property reports whether its output is
        /// already HTML and is then returned unencoded. With no property, the value goes through
        /// date conversion and then either applyFormat (override present) or plain string.Format,
        /// which turns null into an empty string.
        /// </summary>
        internal static string FormatOptionProperty(PickerColumn col, object val, PickerCacheState state)
        {
            // Create HTML of option with given properties' values.
            if (col.OverrideFormat == null)
            {
                // col.Property COULD BE NULL:
                if (col.Property != null)
                {
                    bool isHtmlFormat;
                    string result;
                    if (col.Property.HasPriceFormat)
                    {
                        result = col.Property.ApplyFormat(val, UserState.Get(true).CompatEngineGraph.CompatEngine.PriceFormat);
                        isHtmlFormat = false;
                    }
                    else
                        result = col.Property.ApplyFormat(val, out isHtmlFormat);
                    // Only property formats that declared HTML output skip encoding; everything
                    // else gets encoding plus optional line-break replacement.
                    return isHtmlFormat ? result : htmlEncodeAndApplyLineBreakReplacement(result, state);
                }
                else
                {
                    val = checkConvertDate(val);
                    return htmlEncodeAndApplyLineBreakReplacement(string.Format("{0}", val), state);
                }
            }
            //if we have the datatype (with the format) but column, PickerColumn, doesn't have Property for it has or rather is not new.
            if (col.Property == null)
            {
                val = checkConvertDate(val, col);
                return htmlEncodeAndApplyLineBreakReplacement(applyFormat(val, col), state);
            }
            else
                return htmlEncodeAndApplyLineBreakReplacement(col.Property.ApplyFormat(val, col.OverrideFormat), state);
        }

        /// <summary>
        /// The culture comes from the override format's culture, falling back to the user's
        /// property-formatting culture when parsing returns null. Any exception falls back to plain
        /// string conversion, so a bad format or culture never propagates to the caller.
        /// </summary>
        private static string applyFormat(object val, PickerColumn col)
        {
            try
            {
                CultureInfo culture = (PickerUtil.ParseCulture(col.OverrideFormat.Culture, col) ?? UserState.Util.GetPropertyFormattingCulture(null));
                return MasterProperty.ApplyFormat(val, col.OverrideFormat, culture, col.DataType);
            }
            catch
            {
                return string.Format("{0}", val);
            }
        }

        /// <summary>
        /// Replaces val with a DateTime only when the column is DateTime by data type or by display
        /// data type. Otherwise, or when no parse succeeds, the original value is returned
        /// unchanged.
        /// </summary>
        private static object checkConvertDate(object val, PickerColumn col = null)
        {
            var dt = default(DateTime);
            var v = val?.ToString();
            var fs = col?.OverrideFormat?.FormatString;
            var datatype = col?.DataType;
            var displayDataType = (col?.DisplaySettings != null) ? col.DisplaySettings.DisplayDataType : null;
            var isTimeZoneIndependent = (col?.DisplaySettings != null) ? col.DisplaySettings.IsTimeZoneIndependent : false;
            if ((datatype == PropertyDataType.DateTime)
                || displayDataType.AreEqual(Renlerio.MPC.Common.Integration.PropertyMappings.Objects.PropertyDataType.DateTime.ToString()))
            {
                bool isDate;
                // Parse order: exact parse against the override format string in invariant
                // culture, then a general parse. The general parse is used only when the text is
                // not a decimal, so a numeric string such as "12.5" is not read as a date. As a
                // last step, a general parse runs only if the column info marks it as date/time.
                if (!string.IsNullOrEmpty(fs) && DateTime.TryParseExact(v, fs, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    isDate = true;
                else if (!decimal.TryParse(v, out decimal dec) && DateTime.TryParse(v, out dt))
                    isDate = true;
                else
                    isDate = col.ColumnInfo.IsDateTime && DateTime.TryParse(v, out dt);

                if (isDate)
                {
                    //set the timezone if specified
                    if (isTimeZoneIndependent is false && !DateTimeKind.Local.Equals(dt.Kind))
                    {
                        var tz = UserState.Get(true).TimeZone;
                        dt = TimeZoneInfo.ConvertTimeFromUtc(dt, tz);
                    }
                    val = dt;
                }
            }
            return val;
        }

        /// <summary>
        /// Formats a list-picker cell. Without an override format the text is always encoded and
        /// line breaks are never replaced. With one, the culture may be null here, because there is
        /// no fallback as in applyFormat.
        /// </summary>
        internal static string FormatListColumn(PickerColumn col, object val, PickerCacheState state, TimeZoneInfo userTimeZoneInfo)
        {
            string result;
            if (col.OverrideFormat == null)
            {
                result = HttpUtility.HtmlEncode(string.Format("{0}", val));
            }
            else
            {
                CultureInfo culture = PickerUtil.ParseCulture(col.OverrideFormat.Culture, col);
                PropertyFormatBase format = col.OverrideFormat;
                try
                {
                    object oVal = val;
                    // Date/time columns that are not time-zone independent are shifted to the
                    // caller-supplied user zone. The original value is kept if the helper returns
                    // null or no zone is given.
                    if (!col.ColumnInfo.IsTimeZoneIndependent
                        && col.ColumnInfo.IsDateTime
                        && userTimeZoneInfo != null)
                    {
                        DateTime? userValue = DateTimeUtil.GetUserLocalDateTime(val, userTimeZoneInfo);
                        if (userValue != null)
                            oVal = userValue;
                    }
                    result = MasterProperty.ApplyFormat(oVal, format, culture, col.DataType);
                    if (!format.IsHtmlFormat)
                    {
                        result = HttpUtility.HtmlEncode(result);
                        if (state.PreserveLineBreaks)
                            result = WebCommon.ReplaceLineBreaksWithBR(result);
                    }
                }
                catch (Exception ex)
                {
                    // On failure the raw value and the format string (or the default format
                    // string, or "NULL") are logged, and the cell renders as an empty string.
                    Log.WriteException(ex, "Error applying format to list value.\r\n" + "Value:  " + ((val != null) ? val.ToString() : null) + "\r\n" + "Format: " + (format.FormatString ?? format.DefaultFormatString ?? "NULL"));
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null rather than an empty array when no properties were added. Defaults are
        /// filled only for entries with AssignLevel 'C'.
        /// </summary>
        internal static PickerDisplayProperty[] GetDisplayProperties(IUserCategory cat, PickerCacheState state)
        {
            // Get qty and other props, (user in/not) setable property-level info, see PickerDisplayProperty:
            List<PickerDisplayProperty> result = new List<PickerDisplayProperty>();
            // The count pseudo-property appears only for multi-option categories that allow count
            // input. Its defaults run from 1 to MaxCountInput starting at "1", and its level 'S'
            // keeps it out of the defaults loop below.
            if (cat.IsMultiOption && state.AllowCountInput)
            {
                // Add special count property
                PickerDisplayProperty countProp = new PickerDisplayProperty
                {
                    PropId = "$count",
                    ClientId = "$count",
                    Caption = ":PK_PROP_COUNT",
                    DataType = "R",
                    ListSource = null,
                    AssignLevel = 'S',
                    Defaults = new PickerDisplayPropertyValue
                    {
                        Min = 1,
                        Max = state.MaxCountInput,
                        Value = "1"
                    }
                };
                result.Add(countProp);
            }

            string legacyPropId;
            // Reads the category's Quantity property when its source is Input, Range or List. The
            // CASE maps source and type to a one-letter data type: List gives L, and a Number with
            // Range source gives R before the plain Number case gives N.
            LoadUserQtyProp();
            void LoadUserQtyProp()
            {
                using (DataCommand cmd = new DataCommand(@"SELECT cp.PropID, ISNULL(p.PropLabel, cp.PropID) AS Label, cp.V1 AS ListSource, cp.ModelSpecific AS AssignLevel, CASE
    WHEN cp.Source = N'List' THEN N'L'
    WHEN ( p.TypeData = N'Number' AND cp.Source = N'Range' ) THEN N'R'
    WHEN p.TypeData = N'Number' THEN N'N'
    WHEN p.TypeData = N'Text' THEN N'T'
    WHEN p.TypeData = N'Boolean' THEN N'B'
END AS DataType
FROM dbo.CT_CatProp cp
INNER JOIN dbo.CT_Property p ON cp.PublishSetID = p.PublishSetID AND cp.PropID = p.PropID
WHERE cp.PublishSetID = @PublishSetID
  AND cp.CatID = @CatID
  AND cp.PropID = N'Quantity'
  AND cp.Source IN(N'Input', N'Range', N'List')"))
                {
                    cmd.AddParameter("@PublishSetID", DataType.Int).Value = cat.PublishSetId;
                    cmd.AddParameter("@CatID", DataType.VarChar, 30).Value = cat.Id;
                    using (var reader = Data.GetDataReader(cmd))
                        while (reader.Read())
                        {
                            legacyPropId = reader.GetString(0);
                            string propertyDataType = reader.GetString(4);
                            // The client id is derived from the property's row index in the
                            // category, so it matches the property sheet's naming.
                            int propertyRowIndex = cat.GetPropertyRowIndex(legacyPropId);
                            PickerDisplayProperty pdp = new PickerDisplayProperty
                            {
                                PropId = legacyPropId,
                                ClientId = PropSheet.GetPropertyClientId(propertyRowIndex),
                                Caption = HttpUtility.HtmlEncode(reader.GetString(1)),
                                DataType = propertyDataType,
                                ListSource = ("L" == propertyDataType) ? !reader.IsDBNull(2) ? ListCompilerInfo.GetListVariableName(cat.PublishSetId, reader.GetString(2)) : null : null,
                                AssignLevel = reader.GetString(3)[0]
                            };
                            result.Add(pdp);
                        }
                }
            }

            //Model base options do not have own language
            bool isLanguageInvariant = cat.CategoryOptionInfo.IsLanguageInvariant;
            // For language-dependent categories the init value prefers the row joined for the
            // current language and falls back to the base value. The WHERE clause matches only the
            // All/All/All row, that is, the category-wide default.
            string selectInitValueClause = !isLanguageInvariant ? "ISNULL(opl.InitValue, op.InitValue) AS [InitValue]" : "op.InitValue";
            string query = @"SELECT " + selectInitValueClause + @", op.IsCalcDefault
FROM dbo.CT_CatProp cp
INNER JOIN dbo.CT_OptionProp op ON cp.PublishSetID = op.PublishSetID
  AND cp.CatID = op.CatID
  AND cp.PropID = op.PropID"
   + (!isLanguageInvariant ? @"
LEFT OUTER JOIN CT_OptionProp_Lang opl ON op.PublishSetID = opl.PublishSetID AND op.SeriesID = opl.SeriesID
  AND op.ModelID = opl.ModelID AND op.OptionID = opl.OptionID AND op.PropID = opl.PropID
  AND op.CatID = opl.CatID AND opl.LangID = @LangID" : string.Empty) + @"
WHERE cp.PublishSetID = @PublishSetID
  AND cp.CatID = @CatID
  AND cp.PropID = @PropID
  AND ( op.SeriesID = N'All'
  AND op.ModelID = N'All'
  AND op.OptionID = N'All' )";

            CompatEngine ce = cat.CompatEngine;
            foreach (var p in result.Where(p => p.AssignLevel == 'C'))
                using (DataCommand cmd = new DataCommand(query))
                {
                    cmd.AddParameter("@PublishSetID", DataType.Int).Value = cat.PublishSetId;
                    cmd.AddParameter("@CatID", DataType.VarChar, 30).Value = cat.Id;
                    cmd.AddParameter("@PropID", DataType.VarChar, 100).Value = p.PropId;
                    if (!isLanguageInvariant)
                        cmd.AddParameter("@LangID", DataType.VarChar, 15).Value = cat.CategoryOptionInfo.Language.Name;

                    try
                    {
                        using (var reader = Data.GetDataReader(cmd))
                            if (reader.Read())
                            {
                                p.Defaults = new PickerDisplayPropertyValue();
                                // Min and Max come from the compat engine's range for this
                                // property, refreshed first when the range uses a property lookup.
                                // Without a range, both are null.
                                if (ce.CategoryOptionInfo.TryGetRangeC(cat.Id, p.PropId, out var rng))
                                {
                                    if (rng.HasPropertyLookup)
                                        ce.UpdateRangeConstraints(cat, rng, null);
                                    p.Defaults.Min = rng.Min;
                                    p.Defaults.Max = rng.Max;
                                }
                                else
                                    p.Defaults.Min = p.Defaults.Max = null;

                                if (!reader.IsDBNull(0))
                                {
                                    // Get initial property value for category:
                                    string initValue = reader.GetString(0);

                                    // A numeric init value is clamped when the property has the
                                    // BoundRange flag. For example, with range 1..10 an init value
                                    // "25" becomes "10". A missing Min or Max means no limit on
                                    // that side.
                                    if (null != rng && double.TryParse(initValue, out var initValueNumeric)) // If is a valid number, it could be a property.
                                    {
                                        // Range init values get bounded, set CF_BOUND_RANGE bits to use.
                                        UserProperty prop = cat.GetProperty(p.PropId);
                                        if (ce.Fps.HasFlag(prop.Row, PropFuncFlags.BoundRange))
                                            initValue = initValueNumeric.ToRange(rng.Min ?? double.MinValue, rng.Max ?? double.MaxValue).ToString();
                                    }
                                    p.Defaults.Value = initValue;
                                }

                                if (!reader.IsDBNull(1))
                                    p.Defaults.IsCalcDefault = reader.GetBoolean(1);
                            }
                    }
                    catch (Exception ex)
                    {
                        // After logging, Defaults is reset to an empty object so the property is
                        // still returned to the client.
                        Log.WriteException(ex, "Unable to load property settings for Picker (" + cat.Id + "." + p.PropId + ").");
                        p.Defaults = new PickerDisplayPropertyValue();
                    }
                }

            return (result.Count > 0) ? result.ToArray() : null;
        }

        static string htmlEncodeAndApplyLineBreakReplacement(string s, PickerCacheState state)
        {
            // Encoding must come before the line-break replacement; reversing the order would
            // escape the inserted BR tags.
            string es = HttpUtility.HtmlEncode(s);
            if (state.PreserveLineBreaks)
                es = WebCommon.ReplaceLineBreaksWithBR(es);
            return es;
        }
        #endregion //Utilities
    }
}
