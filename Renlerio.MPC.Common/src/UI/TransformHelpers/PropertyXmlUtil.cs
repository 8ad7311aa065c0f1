/*
 * Formats property values and reports HTML formats, looking up property definitions per publish
 * set. Definition sets are loaded through MasterCacheUtil on first use. They are kept in a
 * per-instance dictionary keyed by publish set Guid, so each set is fetched at most once per
 * instance, even when loading failed. The public overloads differ only in how the set is chosen:
 * by publish set, by series, or by the constructor's default identifier. All of them funnel into
 * two private implementations.
 */
using System;
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.UI.TransformHelpers {
    public class PropertyXmlUtil {
        private readonly IPublishSetIdentifier _defaultIdentifier;

        private readonly Dictionary<Int32, PropertyFormatBase> _priceFormats;

        /// <summary>
        /// Stays unassigned until a date format needs the user's time zone; see userState.
        /// </summary>
        private UserState _userState;

        private readonly Dictionary<Guid, MasterPropertySet> _propertySets = new Dictionary<Guid, MasterPropertySet>();

        /// <summary>
        /// No set is preloaded and the default identifier is Unspecified, which the overloads
        /// without a series or publish set then look up.
        /// </summary>
        public PropertyXmlUtil(Dictionary<Int32, PropertyFormatBase> priceFormats) {
            _defaultIdentifier = PublishSetIdentifier.Unspecified;
            _priceFormats = priceFormats;
        }

        /// <summary>
        /// Loads and caches the set immediately. No price overrides are given, so each property's
        /// own format is used.
        /// </summary>
        public PropertyXmlUtil(PublishSetIdentifier publishSetIdentifier) {
            _defaultIdentifier = publishSetIdentifier;
            getPropertySet(publishSetIdentifier);
        }

        public PropertyXmlUtil(PublishSetIdentifier publishSetIdentifier, Dictionary<Int32, PropertyFormatBase> priceFormats) {
            _defaultIdentifier = publishSetIdentifier;
            getPropertySet(publishSetIdentifier);
            _priceFormats = priceFormats;
        }
        #region MasterPropertySet Caching

        /// <summary>
        /// Any exception while loading is swallowed and null is cached for that Guid. Later calls
        /// do not retry and treat the set as missing.
        /// </summary>
        private MasterPropertySet getPropertySet(IPublishSetIdentifier publishSetIdentifier) {
            MasterPropertySet result;
            if(! _propertySets.TryGetValue(publishSetIdentifier.PublishSetGuid, out result)) {
                try {
                    result = MasterCacheUtil.GetProperties(publishSetIdentifier);
                } catch {
                    result = null;
                }

                _propertySets.Add(publishSetIdentifier.PublishSetGuid, result);
            }

            return result;
        }

        #endregion MasterPropertySet Caching
        #region Public Properties (for use in XSL transformations)

        public bool HasHtmlFormat(string publishSetGuid, string propId) {
            var props = getPropertySet(IdentifiersUtil.GetPublishSetFromCache(new Guid(publishSetGuid)));
            return hasHtmlFormatImpl(props, propId);
        }

        public bool HasHtmlFormat(string propId) {
            return hasHtmlFormatImpl(getPropertySet(_defaultIdentifier), propId);
        }

        /// <summary>
        /// True only when the property exists and carries a conditional format marked valid on
        /// reports. A missing set or property gives false.
        /// </summary>
        private static bool hasHtmlFormatImpl(MasterPropertySet props, string propId) {
            if(props == null)
                return false;

            if(props.TryGetProperty(propId, out var prop))
                return (prop.HasFormat && prop.InternalFormat is IConditionalFormat condFormat && condFormat.IsValidOnReports);

            return false;
        }

        private UserState userState => _userState ?? (_userState = UserState.Get(true));

        public string FormatProperty(string seriesId, string propId, string value) {
            var props = getPropertySet(IdentifiersUtil.GetSeriesFromCache(seriesId));
            return formatPropertyImpl(props, propId, value, false);
        }

        public string FormatProperty(string propId, string value) {
            return formatPropertyImpl(getPropertySet(_defaultIdentifier), propId, value, false);
        }

        public string FormatPropertyNoEscaping(string seriesId, string propId, string value) {
            var props = getPropertySet(IdentifiersUtil.GetSeriesFromCache(seriesId));
            return formatPropertyImpl(props, propId, value, true);
        }

        public string FormatPropertyNoEscaping(string propId, string value) {
            return formatPropertyImpl(getPropertySet(_defaultIdentifier), propId, value, true);
        }

        /// <summary>
        /// Returns the input unchanged when the set is missing, the value is null or empty, or the
        /// property is unknown. With allowHtmlFormats false, boolean graphical formats and HTML
        /// element text formats also pass the value through unformatted.
        /// </summary>
        private string formatPropertyImpl(MasterPropertySet props, string propId, string value, bool allowHtmlFormats) {
            if(props == null || string.IsNullOrEmpty(value))
                return value;

            if(props.TryGetProperty(propId, out var prop)){
                if(!allowHtmlFormats) {
                    if(prop.DataType == PropertyDataType.Boolean && prop.HasFormat && prop.InternalFormat is BooleanGraphicalPropertyFormat)
                        return value;

                    if(prop.DataType == PropertyDataType.String && prop.HasFormat && prop.InternalFormat is TextHtmlElementPropertyFormat)
                        return value;
                }

                // Date values are normalized before formatting. They are coerced to UTC, shifted
                // to the user's zone unless the format is time-zone independent, and rewritten in
                // the ISO sortable yyyy-MM-ddTHH:mm:ss pattern, which ApplyFormat then receives.
                if(prop.InternalFormat is NumberDateTimePropertyFormat dateFormat) {
                    try {
                        var userTimeZone = userState.TimeZone;
                        var dateValue = DateTimeUtil.CoerceToUtcDateValue(value, 65536L, dateFormat.TimeZoneIndependent, userTimeZone, false);

                        if(!dateFormat.TimeZoneIndependent)
                            dateValue = DateTimeUtil.GetUserLocalDateTime(dateValue, userTimeZone);

                        value = dateValue.ToString("s"); // ISO Sortable Format
                    } catch(Exception) {
                        // Don't format if value isn't a proper DateTime
                    }
                }
                var priceFormat = prop.InternalFormat;

                // An override keyed by the set's PublishSetId replaces the property's format, and
                // a null entry falls back to the property's own. The chosen format is applied only
                // when the property has a price format.
                if(_priceFormats != null && _priceFormats.ContainsKey(props.PublishSetIdentifier.PublishSetId)) {
                   priceFormat = _priceFormats[props.PublishSetIdentifier.PublishSetId] ?? prop.InternalFormat;
                }
                return prop.HasPriceFormat? prop.ApplyFormat(value, priceFormat) : prop.ApplyFormat(value);
            } else
                return value;
        }

        #endregion Public Properties (for use in XSL transformations)
    }
}
