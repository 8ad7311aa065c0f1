/*
 * Resolves host header type codes to entity names and loads entity property mappings for an
 * integration type and series. It can also fill referenced and header entities with properties
 * from the integration's Global and GlobalHeader mappings. Each load builds an EntityMappings from
 * the direction, integration type, series, entity type and kind. Merging then walks the loaded
 * tree for entities of the same type with the Reference, Header or HeaderReference kind, and adds
 * each global property whose PropID they lack. Global lists come from DatabaseMappingsReader for
 * the series that TryLoadSeriesIdentifier resolves, and the cache-clearing methods hand off to
 * MappingsReaderBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core;
using Renlerio.Core.Mpc.DataAccess;
using Identifiers = Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration.PropertyMappings
{

    public static class EntityMappingsUtil
    {        
        public static String GetHostHeaderTypeEntityName(String hostHeaderType)
        {
            // Matching is exact and case-sensitive, and a null or unknown code falls through every
            // case to return null. The NS codes get prefixed names (NSQuote, NSOrder,
            // NSOpportunity), so no two codes share a result here.
            switch (hostHeaderType)
            {

                case "MSCRM.OPPORTUNITY":
                    return "Opportunity";
    
                case "MSCRM.QUOTE":
                    return "Quote";
                        
                case "MSCRM.SALESORDER":
                    return "SalesOrder";
                        
                case "MSCRM.CONTRACT":
                    return "Contract";
    
                case "MSNAV.SALESORDER":
                    return "NAVOrder";

                case "MSNAV.SALESQUOTE":
                    return "NAVQuote";

                case "MSAX.SALESORDER":
                    return "AXOrder";

                case "MSAX.SALESQUOTATION":
                    return "AXQuote";

                case "NS.ESTIMATE":
                    return "NSQuote";

                case "NS.SALESORDER":
                    return "NSOrder";

                case "NS.OPPORTUNITY":
                    return "NSOpportunity";
            }

            return null;
        }

        // NOTE: this method has to return type and entity in 1-1 to comply with the entity kind definition for the Mappings
        public static String GetHostHeaderTypeEntityNameForMappings(String hostHeaderType)
        {
            // This differs from GetHostHeaderTypeEntityName only for the NS codes, which map to
            // Estimate, SalesOrder and Opportunity. NS.SALESORDER and NS.OPPORTUNITY therefore
            // give the same names as MSCRM.SALESORDER and MSCRM.OPPORTUNITY, and unmatched or null
            // input again returns null.
            switch (hostHeaderType)
            {

                case "MSCRM.OPPORTUNITY":
                    return "Opportunity";

                case "MSCRM.QUOTE":
                    return "Quote";

                case "MSCRM.SALESORDER":
                    return "SalesOrder";

                case "MSCRM.CONTRACT":
                    return "Contract";

                case "MSNAV.SALESORDER":
                    return "NAVOrder";

                case "MSNAV.SALESQUOTE":
                    return "NAVQuote";

                case "MSAX.SALESORDER":
                    return "AXOrder";

                case "MSAX.SALESQUOTATION":
                    return "AXQuote";

                case "NS.ESTIMATE":

                    return "Estimate";

                case "NS.SALESORDER":
                    return "SalesOrder";

                case "NS.OPPORTUNITY":
                    return "Opportunity";
            }

            return null;
        }

        public static EntityMappings LoadMappings(MappingDirectionFlags direction, String integrationType, String seriesId, String entityType, MappingKind mappingKind, String entityUseType = null, Boolean mergeGlobalReferences = false, DiagLog log = null)
        {
            // The EntityMappings constructor does the loading for this one entity type and kind.
            var entityMappings = new EntityMappings(seriesId, entityType, integrationType, mappingKind, direction, entityUseType, log, null);

            // Globals are merged only on request and only when an entity was found. Each such call
            // re-reads the integration's global mappings through applyGlobalMappings.
            if (mergeGlobalReferences && entityMappings.Entity != null)
            {
                applyGlobalMappings(new List<EntityMappings>() { entityMappings }, direction, integrationType, seriesId, log);
            }

            return entityMappings;

        }

        public static EntityMappings LoadMappings(String integrationType, String seriesId, String entityType, MappingKind mappingKind, String entityUseType = null, Boolean mergeGlobalReferences = false, DiagLog log = null)
        {
            // This is the overload above with MappingDirectionFlags.All.
            return LoadMappings(MappingDirectionFlags.All, integrationType, seriesId, entityType, mappingKind, entityUseType, mergeGlobalReferences, log);
        }

        public static IEnumerable<EntityMappings> LoadMappings(MappingDirectionFlags direction, String integrationType, String seriesId, IEnumerable<String> entityTypes, MappingKind mappingKind, String entityUseType = null, Boolean mergeGlobalReferences = false, DiagLog log = null)
        {
            // Because this method is an iterator, nothing runs until the result is enumerated, not
            // even this null check. Each entity is then loaded as enumeration reaches it.
            if (entityTypes == null)
                throw new ArgumentNullException("entityTypes");

            // One DiagLog is shared by every load in the sequence, and it is created here when the
            // caller passes none.
            if (log == null)
                log = new DiagLog();

            foreach (var entity in entityTypes)
            {
                yield return LoadMappings(direction, integrationType, seriesId, entity, mappingKind, entityUseType, mergeGlobalReferences, log);
            }
        }

        public static IEnumerable<EntityMappings> LoadMappings(String integrationType, String seriesId, IEnumerable<String> entityTypes, MappingKind mappingKind, String entityUseType = null, Boolean mergeGlobalReferences = false, DiagLog log = null)
        {
            return LoadMappings(MappingDirectionFlags.All, integrationType, seriesId, entityTypes, mappingKind, entityUseType, mergeGlobalReferences, log);
        }

        public static IEnumerable<EntityMappings> LoadAllMappingsForIntegrationType(String integrationType, String seriesId, Boolean mergeGlobalReferences, DiagLog log = null)
        {
            // Every entity listed for the integration and series is loaded without per-entity
            // merging and sorted by kind, then merged in memory so the global lists are read only
            // once. With merging, regular mappings are followed by the Global ones and
            // GlobalHeader mappings are left out of the result. Without it, the order is regular,
            // then GlobalHeader, then Global.
            log = log ?? new DiagLog();

            var mappingsList = new List<EntityMappings>();
            var globalMappingsList = new List<EntityMappings>();
            var globalHeaderMappingsList = new List<EntityMappings>();

            Identifiers.SeriesIdentifier seriesIdent;
            // The boolean result is ignored. When the series cannot be resolved, seriesIdent is
            // Unspecified and is passed on as is.
            TryLoadSeriesIdentifier(seriesId, out seriesIdent);
            var entityMappingsInfoList = DatabaseMappingsReader.GetEntityMappingsInfoForIntegration(integrationType, seriesIdent, log, null);

            foreach (var entityMappingsInfo in entityMappingsInfoList)
            {
                // Passing false keeps LoadMappings from fetching globals itself, because they are
                // merged below from the lists built here.
                var entityMappings = LoadMappings(MappingDirectionFlags.All, integrationType, seriesId, entityMappingsInfo.EntityType, entityMappingsInfo.MappingKind, entityMappingsInfo.EntityUseType, false, log);

                if (entityMappings != null)
                {
                    switch (entityMappingsInfo.MappingKind)
                    {
                        case MappingKind.GlobalHeader:
                            globalHeaderMappingsList.Add(entityMappings);
                            break;
                        case MappingKind.Global:
                            globalMappingsList.Add(entityMappings);
                            break;
                        // Every other kind goes to the main list, whose entity trees are the merge
                        // targets.
                        default:
                            mappingsList.Add(entityMappings);
                            break;
                    }
                }
            }

            if (mergeGlobalReferences)
            {
                mergeGlobalMappings(globalMappingsList, mappingsList);
                mergeGlobalHeaderMappings(globalHeaderMappingsList, mappingsList);

                // Global mappings are appended once after merging.
                mappingsList.AddRange(globalMappingsList);
            }
            else
            {
                mappingsList.AddRange(globalHeaderMappingsList);
                mappingsList.AddRange(globalMappingsList);
            }

            return mappingsList;
        }

        private static void mergeGlobalHeaderMappings(IEnumerable<EntityMappings> globalHeaderMappings, IEnumerable<EntityMappings> mappings)
        {
            // Each GlobalHeader entry is applied to every Header and HeaderReference entity of its
            // type, wherever it sits in the trees. The filter lets a mixed Global and GlobalHeader
            // list be passed in, as applyGlobalMappings does.
            foreach (var globalHeaderMap in globalHeaderMappings.Where(e => e.Entity != null && e.Entity.MappingKind == MappingKind.GlobalHeader))
            {
                var globalHeaderMatches = getMappingByTypeAndKindRecursive(globalHeaderMap.Entity.Type, MappingKind.Header, mappings);
                globalHeaderMatches.AddRange(getMappingByTypeAndKindRecursive(globalHeaderMap.Entity.Type, MappingKind.HeaderReference, mappings));

                foreach (var match in globalHeaderMatches)
                {
                    mergeMapping(globalHeaderMap, match);
                }
            }
        }

        private static void mergeGlobalMappings(IEnumerable<EntityMappings> globalMappings, IEnumerable<EntityMappings> mappings)
        {
            // Each Global entry is applied to every Reference entity of its type, including nested
            // reference and collection entities. Entries of any other kind are skipped by the
            // filter.
            foreach (var globalMap in globalMappings.Where(e => e.Entity != null && e.Entity.MappingKind == MappingKind.Global))
            {
                var globalMatches = getMappingByTypeAndKindRecursive(globalMap.Entity.Type, MappingKind.Reference, mappings);
                foreach (var match in globalMatches)
                {
                    mergeMapping(globalMap, match);
                }
            }
        }

        private static void mergeMapping(EntityMappings globalMapping, MappedEntity mapping)
        {
            // A global property is added only when no existing property has an equal PropID, so a
            // locally mapped property keeps its own definition. For example, with global PropIDs A
            // and B and a local entity mapping B and C, only A is appended, giving B, C, A.
            foreach (var mappedProp in globalMapping.Entity.Mappings)
            {
                if (mapping.Mappings.FirstOrDefault(m => m.PropID.AreEqual(mappedProp.PropID)) == null)
                {
                    mapping.Mappings.Add(mappedProp);
                }
            }
        }

        private static List<MappedEntity> getMappingByTypeAndKindRecursive(String type, MappingKind mappingKind, IEnumerable<EntityMappings> mappings)
        {
            // The live MappedEntity objects are collected, so merging into them changes the loaded
            // mappings in place. Each top-level entity is checked, and then its reference and
            // collection entities are searched. Below that level only ReferenceEntities are
            // followed.
            List<MappedEntity> matches = new List<MappedEntity>();

            foreach (EntityMappings m in mappings)
            {
                // A record loaded without an entity has no reference or collection entities either.
                if (m.Entity == null) continue;

                if (m.Entity.Type.AreEqual(type) && m.Entity.MappingKind == mappingKind)
                {
                    matches.Add(m.Entity);
                }

                matches.AddRange(getMappedReferenceByTypeAndKindRecursive(type, mappingKind, m.ReferenceEntities.ToList()));
                matches.AddRange(getMappedReferenceByTypeAndKindRecursive(type, mappingKind, m.CollectionEntities.ToList()));
            }

            return matches;
        }

        private static List<MappedEntity> getMappedReferenceByTypeAndKindRecursive(String type, MappingKind mappingKind, IEnumerable<MappedReferenceEntity> mappings)
        {
            List<MappedEntity> matches = new List<MappedEntity>();

            foreach (var m in mappings)
            {
                // A matching entity is still descended into, so nested entities of the same type
                // and kind are found as well.
                if (m.Type.AreEqual(type) && m.MappingKind == mappingKind)
                {
                    matches.Add(m);
                }

                matches.AddRange(getMappedReferenceByTypeAndKindRecursive(type, mappingKind, m.ReferenceEntities.ToList()));
            }

            return matches;
        }

        private static void applyGlobalMappings(IEnumerable<EntityMappings> mappings, MappingDirectionFlags direction, String integrationType, String seriesId, DiagLog log)
        {
            var globalMappings = getGlobalMappings(direction, integrationType, seriesId, log);

            // The whole global list goes to both merges, and each merge keeps only the entries of
            // its own kind.
            if (globalMappings != null && globalMappings.Any())
            {
                mergeGlobalMappings(globalMappings, mappings);
                mergeGlobalHeaderMappings(globalMappings, mappings);
            }
        }

        private static List<EntityMappings> getGlobalMappings(MappingDirectionFlags direction, String integrationType, String seriesId, DiagLog log)
        {
            var mappingsList = new List<EntityMappings>();

            log = log ?? new DiagLog();

            Identifiers.SeriesIdentifier seriesIdent;
            TryLoadSeriesIdentifier(seriesId, out seriesIdent);
            var entityMappingsInfoList = DatabaseMappingsReader.GetEntityMappingsInfoForIntegration(integrationType, seriesIdent, log, null);
            // The integration's mapping list is re-read, and only the Global and GlobalHeader
            // entries are loaded, for the requested direction.
            var globalEntityMappingsInfoList = entityMappingsInfoList.Where(m => m.MappingKind == MappingKind.Global || m.MappingKind == MappingKind.GlobalHeader);

            EntityMappings entityMappings;

            foreach (var entityMappingsInfo in globalEntityMappingsInfoList)
            {
                // This must pass false. With true, a found global entity would call
                // applyGlobalMappings again and recurse without end.
                entityMappings = LoadMappings(direction, integrationType, seriesId, entityMappingsInfo.EntityType, entityMappingsInfo.MappingKind, entityMappingsInfo.EntityUseType, false, log);

                if (entityMappings != null)
                {
                    mappingsList.Add(entityMappings);
                }
            }

            return mappingsList;
        }

        /// <summary>
        /// Clears the inbound cache.
        /// </summary>
        public static void ClearInboundCache()
        {
            MappingsReaderBase.ClearInboundCache();
        }

        /// <summary>
        /// Clears the outbound cache.
        /// </summary>
        public static void ClearOutboundCache()
        {
            MappingsReaderBase.ClearOutboundCache();
        }

        internal static bool TryLoadSeriesIdentifier(String seriesId, out Identifiers.SeriesIdentifier seriesIdent)
        {
            // The method returns true only when seriesId is non-blank and resolves through
            // IdentifiersUtil to something other than Unspecified. A lookup failure is logged and
            // yields Unspecified instead of propagating the exception.
            if (!String.IsNullOrWhiteSpace(seriesId))
            {
                try
                {
                    seriesIdent = IdentifiersUtil.GetSeriesFromCache(seriesId, false, (DataConnectionInfo)null);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "EntityMappings - Unable to load current series identifier.");
                    seriesIdent = Identifiers.SeriesIdentifier.Unspecified;
                }
            }
            else
            {
                seriesIdent = Identifiers.SeriesIdentifier.Unspecified;
            }

            return Identifiers.SeriesIdentifier.Unspecified != seriesIdent;
        }
    }
}
