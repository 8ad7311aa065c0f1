/*
 * Holds the immutable master data for one configurable option, along with its price list property
 * values keyed by property ID. Most option fields are fixed at construction. Description, long
 * description and image URL can instead be loaded from the option table, in the current user's
 * language, the first time any of them is read. CreateUserOption builds the per-user option, whose
 * price comes from the given price calculator applied to the list price and price factors.
 */
using Renlerio.MPC.Common.Rules;
using System.Collections.Generic;
using System.Diagnostics;
using Renlerio.MPC.Common.CalcEngine;

namespace  Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Helper class holding price list property values by property ID.
	/// </summary>
	public sealed class PriceListPropertyValueSet
    {
		/// <summary>
		/// Keys use the default ordinal comparer, so property IDs that differ only in case are
		/// separate entries.
		/// </summary>
		private readonly Dictionary<string, string> _propValuesById = new Dictionary<string, string>();

        /// <summary>Gets the value of the specified property.</summary>
		public string this[string propId] => _propValuesById[propId];

        /// <summary>Adds the specified property and value.</summary>
        /// <param name="propId">The property.</param>
        /// <param name="propValue">The value.</param>
        public void Add(string propId, string propValue)
        {
            // Assigning through the indexer instead of calling Add means a repeated property ID
            // replaces its earlier value rather than throwing.
            _propValuesById[propId] = propValue;
        }
    }

	/// <summary>
	/// Immutable master option object. This represents an option within a <see cref="MasterCategory"/>, and
	/// can be retrieved via one of the methods in <see cref="MasterCategory"/>.
	/// </summary>
	[DebuggerDisplay("MasterOption: {ClientId} ({Id}) - {Description}")]
	public sealed class MasterOption : MasterConfigObjectBase, IMasterOption
    {
        /// <summary>
        /// May be null, in which case GetPriceListPropValue returns null for every property.
        /// </summary>
        private readonly PriceListPropertyValueSet _priceListPropValues;

		/// <summary>Client ID Length Max supported.</summary>
		public const int ClientIdLength = 4;

		/// <summary>
		/// Preloads the text fields. With a non-null description, checkDesc never queries. With a
		/// null description, all three fields are loaded, and overwritten, on first access.
		/// </summary>
		internal MasterOption(IMasterCategory category, string id, string clientId, string hostOptionId, SubCategory subCategory,
            decimal listPrice, PriceFactors priceFactors, PriceListPropertyValueSet priceListPropValues,
            bool isBaseStandard, IList<string> variantStandardIds,
            bool isInRule, int seqNo, bool isPreloadOption,
            bool isSearchable, bool hasXRef, string description, string longDescription,
            string imageUrl)
            : this(category, id, clientId, hostOptionId, subCategory, listPrice, priceFactors, priceListPropValues,
                  isBaseStandard, variantStandardIds, isInRule, seqNo, isPreloadOption, isSearchable, hasXRef)
        {
            _description = description;
            _longDescription = longDescription;
            _imageUrl = imageUrl;
        }

        /// <summary>
        /// Leaves description, long description and image URL null, so the first read of any of
        /// them runs checkDesc.
        /// </summary>
        internal MasterOption(IMasterCategory category, string id, string clientId, string hostOptionId, SubCategory subCategory,
            decimal listPrice, PriceFactors priceFactors, PriceListPropertyValueSet priceListPropValues,
            bool isBaseStandard, IList<string> variantStandardIds,
            bool isInRule, int seqNo, bool isPreloadOption, bool isSearchable, bool hasXref)
            : base(id, clientId)
        {
            HostOptionId = hostOptionId;
            // A null sub category becomes SubCategory.Unassigned, so the property is never null.
            SubCategory = subCategory ?? SubCategory.Unassigned;
            Category = category;
            ListPrice = listPrice;
            PriceFactors = priceFactors;
            SeqNo = seqNo;
            _priceListPropValues = priceListPropValues;
            IsBaseStandard = isBaseStandard;
            VariantStandardIds = variantStandardIds;
            IsInRule = isInRule;
            HasXref = hasXref;
            IsPreloadOption = isPreloadOption;
            IsSearchable = isSearchable;
        }

		/// <summary>Gets a value indicating whether this instance is a preload option.</summary>
		public bool IsPreloadOption { get; }

		/// <summary>Gets a value indicating whether this instance is searchable.</summary>
		public bool IsSearchable { get; }

		/// <summary>Gets the option's category.</summary>
		public IMasterCategory Category { get; }

		/// <summary>Gets the option's sub category.</summary>
		public SubCategory SubCategory { get; }

		/// <summary>
		/// Gets the host option identifier.
		/// </summary>
		/// <value>The host option identifier.</value>
		public string HostOptionId { get; }

		/// <summary>
		/// Double-checked lazy load. The test outside the lock skips locking once the fields are
		/// loaded. The test inside the lock stops two threads that both saw null from querying
		/// twice. _description alone serves as the loaded flag for all three fields.
		/// </summary>
		private void checkDesc()
        {
            if (_description != null)
                return;
            lock (this)
            {
                if (_description != null)
                    return;
                var langId = UserState.Util.GetLanguageCulture(out bool isDefaultLangId).Name;
                // For the default language only the base columns are read. Otherwise the language
                // table is left-joined and ISNULL falls back to the base text column by column.
                // For example, a translated Description with no translated LongDescription yields
                // the translated description and the base long description.
                var sql = $@"SELECT {(isDefaultLangId ? "o.Description, o.LongDescription" : "ISNULL(ol.Description, o.Description) [Description], ISNULL(ol.LongDescription, o.LongDescription) [LongDescription]")}, o.PictureFile FROM CT_Option o {(isDefaultLangId ? string.Empty : "LEFT OUTER JOIN CT_Option_Lang ol ON ol.PublishSetID = o.PublishSetID AND ol.OptionID = o.OptionID AND ol.LangID = @langId ")}WHERE o.PublishSetID = {Category.Model.PublishSetId} AND o.OptionID = @optionId";
                using (var dc = new Renlerio.Common.DataAccess.DataCommand(sql))
                {
                    dc.AddParameter("@optionId", Id ?? string.Empty);
                    if (!isDefaultLangId)
                        dc.AddParameter("@langId", langId ?? string.Empty);
                    using (var dr = Renlerio.Common.DataAccess.Data.GetDataReader(dc))
                    {
                        dr.Read();
                        // A database null falls back to the option ID, which also keeps
                        // _description non-null so the load does not repeat.
                        _description = dr.IsDBNull(0) ? Id : dr.GetString(0);
                        _longDescription = Renlerio.Common.MiscUtil.DrGetString(dr, 1);
                        _imageUrl = Renlerio.Common.MiscUtil.DrGetString(dr, 2);
                    }
                }
            }
        }

		private string _description;
		private string _longDescription;
		private string _imageUrl;

		public string Description
        {
            get
            {
                checkDesc();
                return _description;
            }
        }

        public string LongDescription
        {
            get
            {
                checkDesc();
                return _longDescription;
            }
        }

        public decimal ListPrice { get; }
        
        public PriceFactors PriceFactors { get; }

        public bool IsBaseStandard { get; }

        public IList<string> VariantStandardIds { get; }

        public bool IsInRule { get; }

        public bool HasXref { get; }

        public int SeqNo { get; }

        public string ImageUrl
        {
            get
            {
                checkDesc();
                return _imageUrl;
            }
        }

        /// <summary>
        /// Returns null when no value set was supplied. Otherwise an unknown property ID throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        public string GetPriceListPropValue(string propId)
        {
            return _priceListPropValues?[propId];
        }

        /// <summary>
        /// Options that take part in rules get a UserRuleOption bound to the rule manager. In both
        /// branches the price is computed once here from ListPrice and PriceFactors.
        /// </summary>
        internal UserOption CreateUserOption(UserCategory category, IPriceCalculator priceCalculator, RuleSetMgr ruleMgr)
        {
            return IsInRule
                ? new UserRuleOption(this, category, priceCalculator.Calc(ListPrice, PriceFactors), ruleMgr)
                : new UserOption(this, category, priceCalculator.Calc(ListPrice, PriceFactors));
        }
	}
}
