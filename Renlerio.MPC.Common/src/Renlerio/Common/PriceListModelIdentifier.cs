/*
 * Pairs a model identifier with the price list that applies to it and an optional variant id, and
 * finds which series and models are tied to price lists. Price lists come from a per-identifier
 * cache. A mapped name is first tried as an "[MPC.…]" reference to a configurator context variable
 * of the current web request. It is then tried as a direct key into the cache's price-list table,
 * ending at PriceListInfo.Unspecified when neither matches. The two availability checks pair that
 * lookup with SQL built against CT_Model and CT_PriceListModel, with text values quoted through
 * escapeSqlLiteral, and equality and hashing add the price-list id to the inherited identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Renlerio.Common.Configuration;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Microsoft.Data.SqlClient;

namespace Renlerio.Common
{
    /// <summary>
    /// A model identity extended with its price list and an optional variant id; the debugger
    /// display shows the inherited ids alongside the price list.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{SeriesId}.{ModelId}.{ModelVariantId} ({PublishSetId}:{PublishSetName}:{PublishSetGuid}, {PriceList})")]
    public class PriceListModelIdentifier : ModelIdentifier
    {
        /// <summary>
        /// Starts as PriceListInfo.Unspecified, which the private constructor, and so the
        /// Unspecified instance, keep.
        /// </summary>
        public PriceListInfo PriceList { get; } = PriceListInfo.Unspecified;

        static public PriceListModelIdentifier Unspecified { get; } = new PriceListModelIdentifier();

        /// <summary>
        /// Null, empty and whitespace-only variant ids all count as no variant.
        /// </summary>
        public bool IsModelVariant => !string.IsNullOrWhiteSpace( ModelVariantId );

        public string ModelVariantId { get; }

        private PriceListModelIdentifier()
        { }

        /// <summary>
        /// Resolves the price list from the series and model ids, as a variant when modelVariantId
        /// is non-null, including any context-variable override of the current request.
        /// </summary>
        public PriceListModelIdentifier(ModelIdentifier modelId, string modelVariantId = null)
            : base(modelId, modelId.ModelId)
        {
            PriceList = GetPriceList(modelId.SeriesId, modelId.ModelId, modelVariantId);
            ModelVariantId = modelVariantId;
        }

        /// <summary>
        /// Takes the price list as given, with no cache or context lookup.
        /// </summary>
        public PriceListModelIdentifier(ModelIdentifier modelId, PriceListInfo priceListInfo, string modelVariantId = null)
            : base(modelId, modelId.ModelId)
        {
            PriceList = priceListInfo;
            ModelVariantId = modelVariantId;
        }

        /// <summary>
        /// Resolves the price list from the variant identifier itself, so the variant-specific
        /// mapping is used and context variables are consulted.
        /// </summary>
        public PriceListModelIdentifier(ModelVariantIdentifier modelVariantId)
            : base(modelVariantId, modelVariantId.ModelId)
        {
            PriceList = GetPriceList(modelVariantId, true);
            ModelVariantId = modelVariantId.ModelVariantId;

        }

        public PriceListModelIdentifier(ModelVariantIdentifier modelVariantId, PriceListInfo priceListInfo)
            : base(modelVariantId, modelVariantId.ModelId)
        {
            PriceList = priceListInfo;
            ModelVariantId = modelVariantId.ModelVariantId;
        }

        /// <summary>
        /// Copies the identity, price list and variant id without resolving anything again.
        /// </summary>
        public PriceListModelIdentifier(PriceListModelIdentifier priceListModelId)
            : base(priceListModelId, priceListModelId.ModelId)
        {
            PriceList = priceListModelId.PriceList;
            ModelVariantId = priceListModelId.ModelVariantId;
        }

        /// <summary>
        /// Returns every cached series of the publish set when the CPQ IncludeEmptySeries setting
        /// is on. Otherwise it returns the series that have at least one CT_Model row with no
        /// matching CT_PriceListModel row for the price list that series resolves to. It returns an
        /// empty list when no series resolves to a usable price list.
        /// </summary>
        public static IEnumerable<string> GetSeriesAvailableForPriceList(Guid publishSetGuid)
        {
            IEnumerable<string> allSeries = IdentifiersUtil.GetAllSeriesFromCache( publishSetGuid ).Select( s => s.SeriesId );
            if( Configuration.Settings.ExpSettings.Site.CPQ.IncludeEmptySeries )
                return allSeries;

            var emptySeries = new List<string>();
            var seriesWithPriceList = new List<Tuple<string, PriceListInfo>>();
            foreach( string seriesId in allSeries )
            {
                PriceListInfo priceList = PriceListModelIdentifier.GetPriceList( seriesId );
                // Unresolved and Unspecified results both mean the series has no usable price
                // list, so it takes no part in the query.
                if( !priceList.IsUnresolved && priceList != PriceListInfo.Unspecified )
                    seriesWithPriceList.Add( new Tuple<string, PriceListInfo>( seriesId, priceList ) );
            }
            if( !seriesWithPriceList.Any() )
                return emptySeries;
            string[] seriesInPS = allSeries
                                     .Select( i =>  string.Format( "'{0}'", escapeSqlLiteral( i ) ) ).ToArray();

            // One OR-term per resolved series, so a price-list row only counts when series, price
            // list and publish set all match that series' own resolution; e.g. series S1 with
            // price list 4 in publish set 2 gives (SeriesID = N'S1' AND PriceListID = 4 AND
            // PublishSetID = 2).
            string[] seriesInPriceLists = seriesWithPriceList
                                            .Select( i => string.Format( "(SeriesID = N'{0}' AND PriceListID = {1} AND PublishSetID = {2})",
                                                            escapeSqlLiteral( i.Item1 ), i.Item2.Id, i.Item2.PublishSetIdentifier.PublishSetId ) ).ToArray();
            // Limits the models scanned to the publish sets the resolved price lists belong to,
            // each listed once.
            string[] publishSetsInPriceLists = seriesWithPriceList
                                            .Select( i => i.Item2.PublishSetIdentifier.PublishSetId.ToString() ).Distinct().ToArray();
            // The left join leaves the price-list columns null for models without a matching row,
            // and the final filter keeps only those, so a series appears once if any of its models
            // lacks a row.
            string exceptStatement = @"SELECT DISTINCT(m.SeriesID) as rows FROM (SELECT m.SeriesID, m.ModelID, m.PublishSetID 
                FROM CT_Model m WHERE m.SeriesID IN (" + string.Join( ",", seriesInPS ) + @") AND m.PublishSetID IN (" + string.Join( ",", publishSetsInPriceLists ) + @") ) m " +
                @"LEFT JOIN (SELECT PublishSetID, PriceListId, SeriesID, ModelID, ModelVariantID, IsDefaultModelForPriceList, IsModelUnassignedForPriceList 
            FROM CT_PriceListModel WHERE (" + string.Join( " OR ", seriesInPriceLists ) + @") ) plm " +
            @"ON plm.SeriesID = m.SeriesID AND m.ModelID = plm.ModelID AND m.PublishSetID = plm.PublishSetID
            WHERE plm.PublishSetID IS NULL ";
            using( DataCommand comm = new DataCommand( exceptStatement ) )
            {
                using( SqlDataReader reader = Data.GetDataReader( comm ) )
                {
                    while( reader.Read() )
                        emptySeries.Add( reader.GetString( 0 ) );
                }
            }
            return emptySeries;
        }

        public static bool IsModelAvailableForPriceList( string seriesId, string modelId, string variantId = null )
        {
            return isModelAvailableForPriceList( seriesId, modelId, variantId );
        }

        private static bool isModelAvailableForPriceList( string seriesId, string modelId = null, string variantId = null )
        {
            // A null modelId uses the series-level mapping instead of a model-level one.
            PriceListInfo priceList = modelId == null ? GetPriceList( seriesId ) : GetPriceList( seriesId, modelId, variantId );

            if( priceList.IsUnresolved || priceList == PriceListInfo.Unspecified )
            {
                return false; // wrong series/model id
            }
            // A missing variant is matched against the literal id "(Base Model)" in
            // CT_PriceListModel.
            if( string.IsNullOrEmpty( variantId ) ) variantId = "(Base Model)";

            // A model counts as available unless a row marks it unassigned for its price list;
            // having no row at all also counts as available.
            string query = @"SELECT TOP 1 * FROM dbo.CT_PriceListModel " +
                           $"WHERE PublishSetID = {priceList.PublishSetIdentifier.PublishSetId} " +
                           $"AND PriceListID = {priceList.Id} AND SeriesID = N'{escapeSqlLiteral( seriesId )}' " +
                           "AND ModelID = N'" + escapeSqlLiteral( modelId ) + "' AND ModelVariantID = '" + escapeSqlLiteral( variantId ) + "' AND IsModelUnassignedForPriceList = 1";
            using( DataCommand comm = new DataCommand( query ) )
            {
                using( SqlDataReader reader = Data.GetDataReader( comm ) )
                {
                    return !reader.HasRows;
                }
            }


        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL string literal, e.g. a'b becomes
        /// a''b; null passes through as null.
        /// </summary>
        private static string escapeSqlLiteral( string value ) => value?.Replace( "'", "''" );

        /// <summary>
        /// Should no be used from anywhere except from Renlerio.MPC.Common.StateManagement.IdentifiersUtil
        /// </summary>
        public static PriceListInfo GetPriceList( string seriesId )
        {
            SeriesIdentifier seriesIdentifier = IdentifiersUtil.GetSeriesFromCache( seriesId );
            return GetPriceList( seriesIdentifier );
        }

        /// <summary>
        /// Should no be used from anywhere except from Renlerio.MPC.Common.StateManagement.IdentifiersUtil
        /// </summary>
        public static PriceListInfo GetPriceList( string seriesId, string modelId, string variantId = null )
        {
            ModelIdentifier modelIdentifier = IdentifiersUtil.GetModelFromCache( seriesId, modelId );
            // An empty but non-null variantId still wraps the model as a variant.
            if( variantId != null )
                modelIdentifier = new ModelVariantIdentifier( modelIdentifier, variantId );

            return GetPriceList( modelIdentifier );
        }


        /// <summary>
        /// Yields Unspecified when the cache is missing or has no mapping for the series; otherwise
        /// a context-variable match wins over a direct key lookup of the mapped name.
        /// </summary>
        public static PriceListInfo GetPriceList( SeriesIdentifier seriesIdentifier, bool includeContextProp = true )
        {
            PriceListInfo priceList = PriceListInfo.Unspecified;
            PriceListInfoCache priceListInfoCache = MasterCache.GetPriceListInfoCache( seriesIdentifier );
            if( priceListInfoCache != null && priceListInfoCache.TryGetPriceListMappingForSeries( seriesIdentifier, out string name ) )
            {
                if( includeContextProp )
                { // the value of "name" may start with "[MPC.", which may be overridden by a context-property
                    priceList = getPriceListInfoFromContextProp( name, priceListInfoCache );
                }
                // If the value of "name" starts with "[MPC.", but the property doesn't exist, the value will be null, so we want to put back the ID in name
                if( priceList.IsUnresolved || priceList == PriceListInfo.Unspecified ) // Then name is still unresolved and we couldn't find it in the context-props
                {
                    // The direct lookup covers names that are plain price-list keys, and also lets
                    // an unmatched "[MPC.…]" reference hit a key of that exact text.
                    if( priceListInfoCache.PriceLists.ContainsKey( name ) )
                    {
                        priceList = priceListInfoCache.PriceLists[name];
                    }
                }
            }
            return priceList;
        }

        /// <summary>
        /// Same order as the series overload, but the mapping is looked up per model, or per
        /// variant.
        /// </summary>
        public static PriceListInfo GetPriceList( ModelIdentifier modelIdentifier, bool includeContextProp = true )
        {
            PriceListInfo priceList = PriceListInfo.Unspecified;
            PriceListInfoCache priceListInfoCache = MasterCache.GetPriceListInfoCache( modelIdentifier );
            if( priceListInfoCache != null && tryGetPriceListMappingForModel( out string name ) )
            {
                // If the value of "name" starts with "[MPC.", but the property doesn't exist, the value will be null, so we want to put back the ID in name
                if( includeContextProp )
                { // resolve property-string-value from context
                    priceList = getPriceListInfoFromContextProp( name, priceListInfoCache );
                }
                if( priceList.IsUnresolved || priceList == PriceListInfo.Unspecified ) // Then name is still unresolved and we couldn't find it in the context-props
                {
                    if( priceListInfoCache.PriceLists.ContainsKey( name ) )
                    {
                        priceList = priceListInfoCache.PriceLists[name];
                    }
                }
            }

            // Picks the mapping overload by runtime type, so a variant passed as a ModelIdentifier
            // still gets its variant-specific mapping; it reads the outer priceListInfoCache,
            // which the && above has already checked for null.
            bool tryGetPriceListMappingForModel( out string mappedName )
            {
                return modelIdentifier is ModelVariantIdentifier variantIdentifier
                    ? priceListInfoCache.TryGetPriceListMappingForModel( variantIdentifier, out mappedName )
                    : priceListInfoCache.TryGetPriceListMappingForModel( modelIdentifier, out mappedName );
            }

            return priceList;
        }

        private static PriceListInfo getPriceListInfoFromContextProp( string contextVariableName, PriceListInfoCache priceListInfoCache )
        {
            PriceListInfo priceList = PriceListInfo.Unspecified;
            // Outside a web request there is no user state to read, so the result stays
            // Unspecified.
            if( HttpContext.Current != null )
            {
                if( contextVariableName.StartsWith( "[MPC.", StringComparison.OrdinalIgnoreCase ) )
                {
                    // Strips the prefix and the last character, e.g. "[MPC.Region]" yields
                    // "Region".
                    var actualContextVariableName = contextVariableName.Substring( "[MPC.".Length, contextVariableName.Length - "[MPC.".Length - 1 );
                    WebConfiguratorContext ctx = UserState.Get().ConfigContext;
                    if( ctx.TryGetContextVariable( actualContextVariableName, out var keyValue ) )
                    {
                        // The variable's value, not its name, is the key into the price-list
                        // table.
                        string id = keyValue.Value;
                        if( priceListInfoCache.PriceLists.ContainsKey( id ) )
                        {
                            priceList = priceListInfoCache.PriceLists[id];
                        }
                    }
                }
            }
            // The ?? also turns a null entry stored under the key into Unspecified.
            return priceList ?? PriceListInfo.Unspecified;
        }

        /// <summary>
        /// Equal when the inherited identity matches and both price lists share an id; the variant
        /// id plays no part.
        /// </summary>
        public bool Equals(PriceListModelIdentifier other) {
            return base.Equals(other) && PriceList.Id == other.PriceList.Id;
        }

        public override string ToString() {
            return base.ToString() + ":" + PriceList;
        }

        #region  Explicit comparer: == and != 

        /// <summary>
        /// ReferenceEquals is used instead of == so the null checks don't recurse into this
        /// operator.
        /// </summary>
        public static bool operator ==(PriceListModelIdentifier a, PriceListModelIdentifier b) {
            if (ReferenceEquals(a, null) && ReferenceEquals(b, null)) {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(PriceListModelIdentifier a, PriceListModelIdentifier b) {
            return !(a == b);
        }

        public override bool Equals( Object obj )
        {
            if( ReferenceEquals( null, obj ) ) return false;
            var other = obj as PriceListModelIdentifier;
            // other != null goes through the operators above, which handle null without recursing.
            return other != null && Equals( other );
        }
        #endregion

        /// <summary>
        /// Combines publish set, series, model and price-list id with multiply-by-397 and xor,
        /// skipping null series or model ids; the variant id is left out, as in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = PublishSetId.GetHashCode();
            if( SeriesId != null )
                hashCode = ( hashCode * 397 ) ^ SeriesId.GetHashCode();
            if( ModelId != null )
                hashCode = ( hashCode * 397 ) ^ ModelId.GetHashCode();
            return ( hashCode * 397 ) ^ PriceList.Id.GetHashCode();
        }
    }
}
