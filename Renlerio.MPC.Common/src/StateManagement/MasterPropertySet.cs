/*
 * Loads the property definitions one publish set can use in configurations, optionally with labels
 * in one language, and answers lookups on them by ID without regard to case. The constructor runs
 * its loaders in a fixed order: validators, then properties from the database, then mapped inbound
 * context properties, then built-in system properties. Context and system properties are stored
 * under an "mpc." prefix, and their add step skips any key that is already present. Properties
 * whose format refers to another property are collected while loading and resolved only after all
 * loaders finish. Last, the price-list property and category pairs are read and cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Set of pre-defined master properties used within configurations.
    /// </summary>
    public sealed class MasterPropertySet
    {
        // Internal dictionary of master properties.
        private readonly CaseInsensitiveDictionary<MasterProperty> _masterProperties;

        // Validators, if any, which are used by master properties.
        private readonly CaseInsensitiveDictionary<PropertyValidatorBase> _validators;

        // Cache of property IDs that are used within the pricing lists at atleast one level.
        private readonly List<string> _priceListPropIds;
        /// <summary>
        /// Pairs of property ID (First) and category ID, read from category-property rows flagged
        /// 'P'.
        /// </summary>
        private readonly List<Pair<string>> _priceListPropAndCatIds;

        /// <summary>
        /// The load order matters: later loaders read what earlier ones stored, and format
        /// references need the full set of properties.
        /// </summary>
        internal MasterPropertySet(IPublishSetIdentifier publishSetIdentifier, string langId)
        {
            PublishSetIdentifier = publishSetIdentifier;
            LangID = langId;
            _masterProperties = new CaseInsensitiveDictionary<MasterProperty>();
            // One shared format table serves every loader, and its GetFormatIndex is handed to
            // each property it builds.
            var formats = MasterCache.Global<GlobalFormats>(GlobalCacheKey.Formats);
            // Validators are loaded first because loadMasterProperties looks each one up by its
            // ValidationID.
            _validators = loadPropertyValidators(publishSetIdentifier);
            List<MasterProperty> propRefFormatProperties;
            // Database properties must come before the system properties, because
            // loadSystemProperties reads the "Price" property to format totalprice.
            loadMasterProperties(publishSetIdentifier, formats, out propRefFormatProperties);
            // Context properties are added before system properties, so a name clash keeps the
            // context entry. For example, a mapped "UserID" takes the key "mpc.UserID", and the
            // later "mpc.userid" matches it without regard to case and is skipped.
            loadContextProperties(publishSetIdentifier, formats);
            loadSystemProperties(formats);

            foreach (var property in propRefFormatProperties)
            {
                // Runs only now, so a property-reference format can point at any database, context
                // or system property; getProperty is the lookup used to find the target.
                property.ResolveFormat(getProperty, formats.GetFormatIndex);
            }
            // ToList runs the lazy query here, once, and the reader closes before the constructor
            // returns.
            _priceListPropAndCatIds = loadPriceListPropAndCatIds(publishSetIdentifier).ToList();
            // For example, the pairs (Color,A), (Color,B) and (Size,A) give [Color, Size].
            // Distinct uses the default string comparer, so it is case-sensitive.
            _priceListPropIds = _priceListPropAndCatIds.Select(pair => pair.First).Distinct()
                .ToList();
        }

        /// <summary>
        /// Publish set associated with the set of master properties.
        /// </summary>
        public IPublishSetIdentifier PublishSetIdentifier
        {
            get;
        }

        /// <summary>
        /// Language ID associated with the set of master properties.
        /// If <see langword="null"/>, it indicates that master properties
        /// are associated with default language settings.
        /// </summary>
        public string LangID
        {
            get;
        }

        /// <summary>
        /// Number of loaded properties.
        /// </summary>
        public int PropertyCount => _masterProperties.Count;

        /// <summary>
        /// Gets a property by ID. Throws if the property cannot be found.
        /// </summary>
        /// <param name="propId">Property ID to retrieve.</param>
        /// <returns>Returns master property.</returns>
        public MasterProperty GetProperty(string propId)
        {
            // Unlike TryGetProperty, a missing ID is an error here, and the message shows "[NULL]"
            // for a null ID.
            var result = getProperty(propId);
            if (result == null)
                throw new Exception("Unable to retrieve MasterProperty for ID: " + (propId ?? "[NULL]"));

            return result;
        }

        /// <summary>
        /// Gets the value indicating whether the master property corresponding to the
        /// specified ID exists and writes it out.
        /// Returns true if and only if the respective master property is found.
        /// </summary>
        /// <param name="propId">Property ID to retrieve.</param>
        /// <param name="result">If successful, the respective master property.</param>
        /// <returns>Returns true if the master property exists.</returns>
        public bool TryGetProperty(string propId, out MasterProperty result)
        {
            result = getProperty(propId);
            return result != null;
        }

        /// <summary>
        /// When system properties are excluded, every entry whose ID starts with "MPC." in any case
        /// is dropped: all context and system entries, and any database property that happens to
        /// use that prefix. All context and system entries have SeqNo 0. OrderBy is stable, so ties
        /// keep dictionary order. The result is lazy and is read again on each enumeration.
        /// </summary>
        public IEnumerable<MasterProperty> EnumProperties(bool sorted = false, bool includeSystemProperties = false)
        {
            return includeSystemProperties
                ? sorted
                    ? _masterProperties.OrderBy(kvp => kvp.Value.SeqNo)
                        .Select(kvp => kvp.Value)
                    : _masterProperties.Select(kvp => kvp.Value)
                : sorted
                    ? _masterProperties
                    .Where(kvp => !kvp.Value.Id.StartsWith("MPC.", StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(kvp => kvp.Value.SeqNo)
                    .Select(kvp => kvp.Value)
                    : _masterProperties
                        .Where(kvp => !kvp.Value.Id.StartsWith("MPC.", StringComparison.InvariantCultureIgnoreCase))
                        .Select(kvp => kvp.Value);
        }

        /// <summary>
        /// Returns the cached list itself, so a change made by one caller is seen by every later
        /// caller.
        /// </summary>
        public List<string> GetPriceListPropIds()
        {
            return _priceListPropIds;
        }
        /// <summary>
        /// Returns the cached list itself, not a copy.
        /// </summary>
        public List<Pair<string>> GetPriceListPropAndCatIds()
        {
            return _priceListPropAndCatIds;
        }

        /// <summary>
        /// Returns null instead of throwing. The public lookups, loadSystemProperties and
        /// ResolveFormat all go through it.
        /// </summary>
        MasterProperty getProperty(string propId)
        {
            return _masterProperties.TryGetValue(propId, out var result) ? result : null;
        }

        void loadMasterProperties(
            IPublishSetIdentifier publishSetIdentifier,
            GlobalFormats formats,
            out List<MasterProperty> propRefFormatProperties)
        {
            propRefFormatProperties = new List<MasterProperty>();
            string sql;
            // An empty LangID counts as no language, the same as null: the plain query is used and
            // @langID is never added.
            var langIdIsNull = string.IsNullOrEmpty(LangID);
            if (langIdIsNull)
            {
                // ISNULL covers only a NULL label; an empty label is handled after the read.
                sql = $"SELECT p.PropID AS ID, " +
                      $"p.TypeData AS DataType, " +
                      $"ISNULL(p.PropLabel, p.PropID) AS Label, " +
                      $"p.[Format] AS [Format], " +
                      $"p.[FormatDescriptor] AS [FormatDescriptor], " +
                      $"p.[FormatCulture] AS [FormatCulture], " +
                      $"p.PropSeqNo AS SeqNo, " +
                      $"p.ValidationID " +
                      $"FROM dbo.CT_Property p " +
                      $" WHERE p.PublishSetID = @pubSetID";
            }
            else
            {
                // The LEFT JOIN keeps properties that have no translation. COALESCE then tries the
                // language label first, then the default label, then the ID.
                sql = $"SELECT p.PropID AS ID, " +
                      $"p.TypeData AS DataType, " +
                      $"COALESCE(pl.PropLabel, p.PropLabel, p.PropID) AS Label, " +
                      $"p.[Format] AS [Format], " +
                      $"p.[FormatDescriptor] AS [FormatDescriptor], " +
                      $"p.[FormatCulture] AS [FormatCulture], " +
                      $"p.PropSeqNo AS SeqNo, " +
                      $"p.ValidationID " +
                      $"FROM dbo.CT_Property p " +
                      $"LEFT OUTER JOIN dbo.CT_Property_Lang pl ON p.PublishSetID = pl.PublishSetID AND p.PropID = pl.PropID AND pl.LangID = @langID " +
                      $"WHERE p.PublishSetID = @pubSetID";
            }

            using (var cm = new DataCommand(sql))
            {
                cm.Parameters.AddWithValue("@pubSetID", publishSetIdentifier.PublishSetId);
                // Only the language query mentions @langID, so the parameter is added only in that
                // case.
                if (!langIdIsNull)
                    cm.Parameters.AddWithValue("@langID", LangID);

                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        var id = dr.GetString(0);
                        var description = (string)null; // Not Supported
                        var dataType = dr.GetString(1);
                        var label = dr.GetString(2);
                        var format = dr.IsDBNull(3) ? null : dr.GetString(3);
                        var formatDescriptor = dr.IsDBNull(4) ? null : dr.GetString(4);
                        var formatCulture = dr.IsDBNull(5) ? null : dr.GetString(5);
                        // Column positions follow the SELECT list: ValidationID is at 7 and SeqNo
                        // at 6, so the order of these reads does not matter.
                        var validator = dr.IsDBNull(7) ? null : dr.GetString(7);
                        var seqno = dr.GetInt32(6);
                        PropertyValidatorBase validatorBase = null;
                        if (validator != null)
                        {
                            // An ID with no loaded validator leaves retval at its default of null,
                            // so the property gets no validation.
                            _validators.TryGetValue(validator, out var retval);
                            validatorBase = retval;
                        }

                        // A data type string that names no enum value falls back to Text.
                        var type = dataType.ToEnumValue(PropertyDataType.Text);
                        var internalFormat = MasterProperty.GetFormat(type, format, formatDescriptor, formatCulture);
                        // A Number property with no usable format stored gets the default number
                        // format, so numbers always carry one.
                        if (internalFormat == null && PropertyDataType.Number == type)
                        {
                            internalFormat = NumberCustomPropertyFormat.DefaultNumberFormat;
                        }

                        // The SQL fallback covers only NULL labels, so an empty label is replaced
                        // with the ID here.
                        if (label.Length == 0)
                        {
                            label = id;
                        }
                        var property = new MasterProperty(
                            id,
                            description,
                            type,
                            label,
                            internalFormat,
                            seqno,
                            formats.GetFormatIndex,
                            validatorBase);

                        // Database rows are stored before any "mpc." entry, so the "mpc." loaders
                        // can check for existing keys.
                        _masterProperties.Add(id, property);
                        if (PropertyFormatUtil.IsPropRefFormat(internalFormat))
                        {
                            // Collected for the constructor, which resolves these formats after
                            // every property is loaded.
                            propRefFormatProperties.Add(property);
                        }
                    }
                }
            }
        }

        void loadSystemProperties(GlobalFormats formats)
        {
            // For example, SystemProperty.userid becomes the key "mpc.userid" with the label
            // "userid". Each entry has SeqNo 0, no description and no validator.
            var add = new Action<SystemProperty, PropertyDataType, PropertyFormatBase>((pid, dataType, fmt) =>
            {
                var id = pid.ToString();
                var key = "mpc." + id;
                var prop = new MasterProperty(
                    key,
                    null,
                    dataType,
                    id,
                    fmt,
                    0,
                    formats.GetFormatIndex,
                    null);

                // Keeps an entry loaded earlier under the same key, such as a context property
                // whose name matches a system property.
                if (!_masterProperties.ContainsKey(key))
                    _masterProperties.Add(key, prop);
            });

            // These properties are not in the DB, they are dynamically handled.
            var priceProp = getProperty("Price");
            // totalprice takes the format of the database property "Price" if it exists, and
            // otherwise has no format.
            add(SystemProperty.totalprice, PropertyDataType.Number, priceProp?.InternalFormat);
            add(SystemProperty.userid, PropertyDataType.Text, null);
            add(SystemProperty.userculture, PropertyDataType.Text, null);
            add(SystemProperty.userlanguage, PropertyDataType.Text, null);
            add(SystemProperty.seriesid, PropertyDataType.Text, null);
            add(SystemProperty.seriesdesc, PropertyDataType.Text, null);
            add(SystemProperty.modelid, PropertyDataType.Text, null);
            add(SystemProperty.modeldesc, PropertyDataType.Text, null);
            add(SystemProperty.nomenclature, PropertyDataType.Text, null);
            add(SystemProperty.headertype, PropertyDataType.Text, null);
            add(SystemProperty.headerid, PropertyDataType.Text, null);
            add(SystemProperty.configno, PropertyDataType.Number, null);
            add(SystemProperty.newconfigno, PropertyDataType.Number, null);
            add(SystemProperty.nestedconfigno, PropertyDataType.Text, null);
            add(SystemProperty.portaluserid, PropertyDataType.Text, null);
            add(SystemProperty.portalcompanyid, PropertyDataType.Text, null);
            add(SystemProperty.hostsystem, PropertyDataType.Text, null);
            add(SystemProperty.orgname, PropertyDataType.Text, null);
            add(SystemProperty.publishsetid, PropertyDataType.Number, null);
            add(SystemProperty.publishsetguid, PropertyDataType.Text, null);
            add(SystemProperty.publishsetname, PropertyDataType.Text, null);
            // Date properties are stored as Number with a date-time format, and each one gets its
            // own format instance.
            add(SystemProperty.configcreatedon, PropertyDataType.Number, new NumberDateTimePropertyFormat());
            add(SystemProperty.configmodifiedon, PropertyDataType.Number, new NumberDateTimePropertyFormat());
            add(SystemProperty.configupdatedon, PropertyDataType.Number, new NumberDateTimePropertyFormat());
            add(SystemProperty.configeffectiveon, PropertyDataType.Number, new NumberDateTimePropertyFormat());
            add(SystemProperty.configrevision, PropertyDataType.Number, null);
            add(SystemProperty.documentrevision, PropertyDataType.Number, null);
            add(SystemProperty.haserrors, PropertyDataType.Boolean, null);
            add(SystemProperty.renleriourl, PropertyDataType.Text, null);
            add(SystemProperty.hostsystemurl, PropertyDataType.Text, null);
            add(SystemProperty.loadcomplete, PropertyDataType.Boolean, null);
            add(SystemProperty.configpricelistid, PropertyDataType.Number, null);
            add(SystemProperty.isdraft, PropertyDataType.Boolean, null);
            add(SystemProperty.ischildconfig, PropertyDataType.Boolean, null);
            add(SystemProperty.isuserinteractive, PropertyDataType.Boolean, null);
            add(SystemProperty.environmentname, PropertyDataType.Text, null);
            add(SystemProperty.parentcategoryid, PropertyDataType.Text, null);
            add(SystemProperty.parentoptionid, PropertyDataType.Text, null);
            add(SystemProperty.modelvariantid, PropertyDataType.Text, null);
            add(SystemProperty.modelvariantdesc, PropertyDataType.Text, null);
            add(SystemProperty.isbasemodel, PropertyDataType.Boolean, null);
            add(SystemProperty.configdepth, PropertyDataType.Number, null);
            add(SystemProperty.currency, PropertyDataType.Text, null);
            add(SystemProperty.lockstate, PropertyDataType.Number, null);
            add(SystemProperty.forwardstate, PropertyDataType.Text, null);
        }

        void loadContextProperties(IPublishSetIdentifier publishSetIdentifier, GlobalFormats formats)
        {
            // Retrieve details of all the DISTINCT mapped properties that have been set up for this publish set.
            var sql = "SELECT DISTINCT iProp.PropID, iProp.DataType, iProp.Format FROM CT_MappedInboundProp iProp" +
                      " WHERE iProp.PublishSetID = @publishSetID";
            // Same shape as the system helper, but the label is the inbound ID as stored, with its
            // case kept.
            var add = new Action<string, PropertyDataType, PropertyFormatBase>((pid, dataType, fmt) =>
            {
                var key = "mpc." + pid;
                var prop = new MasterProperty(
                    key,
                    null,
                    dataType,
                    pid,
                    fmt,
                    0,
                    formats.GetFormatIndex,
                    null);

                if (!_masterProperties.ContainsKey(key))
                    _masterProperties.Add(key, prop);
            });
            using (var cm = new DataCommand(sql))
            {
                cm.AddParameter("@publishSetID", publishSetIdentifier.PublishSetId);
                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        var id = dr.GetString(0);
                        var dataType = dr.GetString(1);
                        var format = dr.IsDBNull(2) ? null : dr.GetString(2);
                        // A clash only logs a warning. The entry is still added, and since it
                        // comes first, the system property of that name is skipped later.
                        if (System.Enum.TryParse(id.ToLower(), out SystemProperty sysProp))
                            Log.WriteWarning(id + " collides with a system property, it is recommended to pick a new ID.");

                        var type = dataType.ToEnumValue(PropertyDataType.Text);
                        // Mapped inbound rows have no descriptor or culture column, so only the
                        // format text shapes the result.
                        var fmt = MasterProperty.GetFormat(type, format, null, null);
                        add(id, type, fmt);
                    }
                }
            }
        }

        /// <summary>
        /// An iterator: the query runs only when it is enumerated, and the reader stays open until
        /// enumeration ends.
        /// </summary>
        IEnumerable<Pair<string>> loadPriceListPropAndCatIds(IPublishSetIdentifier publishSetIdentifier)
        {
            // The INNER JOIN keeps only property IDs that are defined in the same publish set.
            using (var cm = new DataCommand(
                "SELECT DISTINCT cp.PropID, cp.CatID " +
                "FROM dbo.CT_CatProp cp " +
                "INNER JOIN dbo.CT_Property p ON p.PublishSetID = cp.PublishSetID AND p.PropID = cp.PropID " +
                $"WHERE cp.PublishSetID = @publishSetID AND cp.ModelSpecific = 'P'"))
            {
                cm.AddParameter("@publishSetID", publishSetIdentifier.PublishSetId);
                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        var propId = dr.GetString(0);
                        var catId = dr.GetString(1);
                        yield return new Pair<string>(propId, catId);
                    }
                }
            }
        }

        CaseInsensitiveDictionary<PropertyValidatorBase> loadPropertyValidators(IPublishSetIdentifier publishSetIdentifier)
        {
            // The language comes from the publish set's culture, not from LangID, so validator
            // messages and property labels can use different languages.
            var langId = LocalizationHelper.GetLanguageCulture(publishSetIdentifier, out _, null).Name;

            // Load validators, if any.
            var validators = new CaseInsensitiveDictionary<PropertyValidatorBase>();
            // The subquery limits the rows to validations that at least one property of the
            // publish set uses. The LEFT JOIN falls back to the base message when no translation
            // exists.
            var sql = $@"
SELECT v.ValidationID, v.RegexPattern, v.RegexOptions, coalesce(cvl.Message, v.Message) AS Message
FROM CT_Validation v
INNER JOIN (
	SELECT DISTINCT
		p.PublishSetID,
		p.ValidationID
	FROM CT_Property p
	WHERE p.PublishSetID = @publishSetID
) x ON x.PublishSetID = v.PublishSetID AND x.ValidationID = v.ValidationID
LEFT JOIN CT_Validation_Lang cvl
	ON v.PublishSetID = cvl.PublishSetID
	AND v.ValidationID = cvl.ValidationID
	AND cvl.LangID = @langID
WHERE v.PublishSetID = @publishSetID
";
            using (var cm = new DataCommand(sql))
            {
                cm.AddParameter("@publishSetID", publishSetIdentifier.PublishSetId);
                cm.AddParameter("@langID", langId);
                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        var id = dr.GetString("ValidationID");
                        // A missing pattern becomes an empty string before it goes to the factory.
                        var regexPattern = dr.IsDBNull("RegexPattern") ? string.Empty : dr.GetString("RegexPattern");
                        // The column holds RegexOptions flags as an integer; for example, 1 means
                        // IgnoreCase. It is read through its text form.
                        var regexOptions = (RegexOptions)int.Parse(dr["RegexOptions"].ToString());
                        var message = dr.IsDBNull("Message") ? null : dr.GetString("Message");

                        var validator = PropertyValidatorFactory.Create(id, regexPattern, regexOptions, message);
                        // Keyed without regard to case, so the lookup in loadMasterProperties
                        // ignores case.
                        validators.Add(id, validator);
                    }
                }
            }

            // The result becomes _validators, which loadMasterProperties reads next.
            return validators;
        }
    }
}
