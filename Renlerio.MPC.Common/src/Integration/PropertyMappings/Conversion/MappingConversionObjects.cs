/*
 * Serializable element classes describe an entity mapping as plain strings and lists and convert
 * it into the typed mapping models. OutboundPropElement becomes MappedOutboundPropModel and
 * KeyElement becomes MappedRelationshipKeyModel, while ReferenceElement and HeaderElement become
 * entity models holding those converted lists. ReferenceElement.ToEntity recurses through nested
 * ReferenceElements, so one call on the root converts the whole tree. Two static classes hold
 * entity names as string constants equal to their own identifiers, grouped into per-system sets.
 * ReferenceEntityNames also builds a dictionary from entity name to its default relationship keys
 * once, when the type initializes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Conversion
{
    [Serializable]
    public class KeyElement
    {
        public string Name { get; set; }

        public string TargetAttribute { get; set; }
        public string SourceAttribute { get; set; }

        /// <summary>
        /// Both ids given to the key model are Guid.Empty, so only the name and the two attribute
        /// names come from this element. None of them is checked, so null strings pass straight
        /// through.
        /// </summary>
        public MappedRelationshipKeyModel ToMappedKey()
        {
            return new MappedRelationshipKeyModel(Guid.Empty, Guid.Empty, Name, TargetAttribute, SourceAttribute);
        }
    }

    [Serializable]
    public class OutboundPropElement
    {
        /// <inheritdoc cref="MappedOutboundPropModel.TargetAttributeName" />
        public string TargetAttributeName { get; set; }

        /// <summary>
        /// The three arguments fill the name, source and data type, while MaxLength, RefEntityName,
        /// the aggregates and SeriesID stay null until set.
        /// </summary>
        public OutboundPropElement(string name, string sourceProp, string targetDataType)
        {
            TargetAttributeName = name;
            SourcePropID = sourceProp;
            TargetDataType = targetDataType;
        }

        /// <inheritdoc cref="MappedOutboundPropModel.SourcePropID" />
        public string SourcePropID { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.TargetDataType" />
        public string TargetDataType { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.MaxLength" />
        public int? MaxLength { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.RefEntityName" />
        public string RefEntityName { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.LineAggregate" />
        public string LineAggregate { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.ConfigAggregate" />
        public string ConfigAggregate { get; set; }

        /// <inheritdoc cref="MappedOutboundPropModel.SeriesID" />
        public string SeriesID { get; set; }

        /// <summary>
        /// Generates a mapped outbound property from this element and returns it
        /// </summary>
        /// <returns>Returns the generated mapped outbound property from this element</returns>
        public MappedOutboundPropModel ToMappedOutboundProp()
        {
            // String fields become enums through ToEnumValue, with MappedDataType.String passed as
            // the default for the data type and AggregateFunction.NONE for both aggregates. A null
            // MaxLength becomes 0 through GetValueOrDefault, so an unset length and an explicit 0
            // give the same model.
            MappedOutboundPropModel convertedAttr = new MappedOutboundPropModel()
            {
                TargetAttributeName = TargetAttributeName,
                SourcePropID = SourcePropID,
                TargetDataType = TargetDataType.ToEnumValue(MappedDataType.String, true),
                SeriesID = SeriesID,
                MaxLength = MaxLength.GetValueOrDefault(),
                RefEntityName = RefEntityName,
                LineAggregate = LineAggregate.ToEnumValue(AggregateFunction.NONE, true),
                ConfigAggregate = ConfigAggregate.ToEnumValue(AggregateFunction.NONE, true),
            };
            return convertedAttr;
        }
    }

    /// <summary>
    /// MappingKind starts as Collection when nothing sets it, while Type and UseType start as null.
    /// </summary>
    [Serializable]
    public class ReferenceElement
    {
        /// <inheritdoc cref="MappedEntityModelBase.Type" />
        public string Type { get; set; }

        /// <inheritdoc cref="MappedEntityModelBase.UseType" />
        public string UseType { get; set; }

        /// <inheritdoc cref="MappedEntityModelBase.MappingKind" />
        public MappingKind MappingKind { get; set; } = MappingKind.Collection;

        /// <summary>
        /// The list is created with the object and can't be replaced, so it is never null and
        /// callers fill it through Add or AddRange.
        /// </summary>
        public List<OutboundPropElement> Mappings { get; } = new List<OutboundPropElement>();

        /// <summary>
        /// A collection of reference entities pertaining to attributes of the MappedEntity
        /// </summary>
        public List<ReferenceElement> ReferenceElements { get; } = new List<ReferenceElement>();

        /// <summary>
        /// A collection of keys related to this mapped entity
        /// </summary>
        public List<KeyElement> Keys { get; } = new List<KeyElement>();

        /// <summary>
        /// Converts this serialized entity to a MappedEntityModel
        /// </summary>
        /// <returns>Returns the converted mapped entity result from this entity</returns>
        public MappedReferenceEntityModel ToEntity()
        {
            MappingKind mappingKind = MappingKind;
            var attrs = Mappings.Select(m => m.ToMappedOutboundProp()).ToList();
            // Nested references are converted by calling ToEntity on each, to any depth. An empty
            // list hands null to the model rather than an empty list, and Keys below follow the
            // same rule, while attrs is always a list, possibly empty.
            var refEntities = ReferenceElements.Count > 0 ? ReferenceElements.Select(e => e.ToEntity()).ToList() : null;
            var keys = Keys.Count > 0 ? Keys.Select(k => k.ToMappedKey()).ToList() : null;
            // The second constructor argument is null, and Type and UseType are copied through the
            // initializer after construction.
            var converted = new MappedReferenceEntityModel(mappingKind, null, attrs, refEntities, keys)
            {
                Type = Type,
                UseType = UseType,
            };
            return converted;
        }

        /// <summary>
        /// Converts this reference element into a header element
        /// </summary>
        /// <returns>Returns the converted header element equivalent from this element</returns>
        public HeaderElement ToHeaderElement()
        {
            // Only Type, UseType and Mappings carry over, and MappingKind, ReferenceElements and
            // Keys are dropped.
            var header = new HeaderElement()
            {
                Type = Type,
                UseType = UseType
            };

            // AddRange copies references, so both elements share the same OutboundPropElement
            // instances and a change to one mapping shows in both.
            header.Mappings.AddRange(Mappings);

            return header;
        }
    }

    [Serializable]
    public class HeaderElement
    {
        /// <inheritdoc cref="MappedEntityModelBase.Type" />
        public string Type { get; set; }

        /// <inheritdoc cref="MappedEntityModelBase.UseType" />
        public string UseType { get; set; }

        public List<OutboundPropElement> Mappings { get; } = new List<OutboundPropElement>();

        /// <summary>
        /// Converts this element to a general value of type <see cref="MappedEntityModel" />
        /// </summary>
        public MappedEntityModel ToMappedEntity()
        {
            // Unlike ReferenceElement.ToEntity, this builds no nested references or keys. The
            // model gets a null id and the converted mappings, and an empty Mappings list still
            // yields an empty, non-null list.
            var attrs = Mappings.Select(m => m.ToMappedOutboundProp()).ToList();
            var converted = new MappedEntityModel(null, attrs)
            {
                Type = Type,
                UseType = UseType,
            };
            return converted;
        }
    }

    /// <summary>
    /// Each constant holds its own identifier as text through nameof, so NAVQuote is "NAVQuote".
    /// The set properties are arrays built once when the type initializes.
    /// </summary>
    public static class HeaderEntityNames
    {
        #region CRM Entities

        public const string Quote = nameof (Quote), SalesOrder = nameof (SalesOrder), Opportunity = nameof (Opportunity), Contract = nameof (Contract);
        public static IEnumerable<string> CrmEntities { get; } = new[] {Quote, SalesOrder, Opportunity, Contract};

        #endregion

        #region NAV Entities

        public const string NAVQuote = nameof (NAVQuote), NAVOrder = nameof (NAVOrder);

        public static IEnumerable<string> NavEntities { get; } = new[] {NAVQuote, NAVOrder};
        #endregion

        #region AX Entities

        public const string AXQuote = nameof (AXQuote), AXProjQuote = nameof (AXProjQuote), AXOrder = nameof (AXOrder);

        /// <summary>
        /// AXProjQuote is declared above but is not in this set, so a membership check against
        /// AxEntities does not match it.
        /// </summary>
        public static IEnumerable<string> AxEntities { get; } = new[] {AXQuote, AXOrder};

        public const string AxdEntity_SalesQuotationTable = nameof (AxdEntity_SalesQuotationTable);
        public const string AxdEntity_SalesTable = nameof (AxdEntity_SalesTable);
        #endregion

        #region NetSuite Entities

        public const string NSOpportunity = nameof (NSOpportunity), NSQuote = nameof (NSQuote), NSOrder = nameof (NSOrder);

        public static IEnumerable<string> NsEntities { get; } = new[] {NSOpportunity, NSQuote, NSOrder};
        #endregion

        #region Ignition Entities
        /// <summary>
        /// nameof yields the referenced identifier, so SalesOrder_NetSuite holds "SalesOrder" and
        /// Opportunity_NetSuite holds "Opportunity". These are the same strings as the CRM
        /// constants, so a comparison against either name matches both.
        /// </summary>
        public const string Estimate = nameof (Estimate), 
                            SalesOrder_NetSuite = nameof (SalesOrder),
                            Opportunity_NetSuite = nameof (Opportunity);
        #endregion
    }

    public static class ReferenceEntityNames
    {
        /// <summary>
        /// Entries are set through the indexer, so a repeated entity name would replace the earlier
        /// entry instead of throwing. In every entry the target and source attribute names are
        /// equal, so for Quote the single key maps quoteid to quoteid under the name
        /// quoteid_quotedetail.
        /// </summary>
        private static Dictionary<string, IEnumerable<KeyElement>> getKeysLookup()
        {
            var entityKeys = new Dictionary<string, IEnumerable<KeyElement>>();
            entityKeys[Quote] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "quoteid",
                    SourceAttribute = "quoteid",
                    Name = "quoteid_quotedetail"
                }
            };
            entityKeys[SalesOrder] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "salesorderid",
                    SourceAttribute = "salesorderid",
                    Name = "salesorderid_salesorderdetail"
                }
            };
            entityKeys[Opportunity] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "opportunityid",
                    SourceAttribute = "opportunityid",
                    Name = "opportunityid_opportunityproduct"
                }
            };
            entityKeys[Contract] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "contractid",
                    SourceAttribute = "contractid",
                    Name = "contractid_contractdetail"
                }
            };
            // NAV component lines are keyed on three attributes, Status, Prod_Order_No and
            // Prod_Order_Line_No, so this array holds three elements.
            entityKeys[NAVComponent] = new[]
            {
                new KeyElement
                {
                    TargetAttribute = "Status",
                    SourceAttribute = "Status",
                    Name = "Status_NAVProdLine"
                },
                new KeyElement
                {
                    TargetAttribute = "Prod_Order_No",
                    SourceAttribute = "Prod_Order_No",
                    Name = "Prod_Order_No_NAVProdLine"
                },
                new KeyElement
                {
                    TargetAttribute = "Prod_Order_Line_No",
                    SourceAttribute = "Prod_Order_Line_No",
                    Name = "Prod_Order_Line_No_NAVProdLine"
                }
            };
            // These are the same three attributes as NAVComponent, and only the third key's name
            // differs.
            entityKeys[NAVRouting] = new[]
            {
                new KeyElement
                {
                    TargetAttribute = "Status",
                    SourceAttribute = "Status",
                    Name = "Status_NAVProdLine"
                },
                new KeyElement
                {
                    TargetAttribute = "Prod_Order_No",
                    SourceAttribute = "Prod_Order_No",
                    Name = "Prod_Order_No_NAVProdLine"
                },
                new KeyElement
                {
                    TargetAttribute = "Prod_Order_Line_No",
                    SourceAttribute = "Prod_Order_Line_No",
                    Name = "Routing_Reference_No_NAVProdLine"
                }
            };
            // The Axd line names are static fields rather than constants, so they must already be
            // assigned when this method runs.
            entityKeys[AxdEntity_SalesQuotationLine] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "QuotationId",
                    SourceAttribute = "QuotationId",
                    Name = "QuotationId_SalesQuotationLine"
                }
            };
            entityKeys[AxdEntity_SalesLine] = new KeyElement[]
            {
                new KeyElement
                {
                    TargetAttribute = "SalesId",
                    SourceAttribute = "SalesId",
                    Name = "SalesId_SalesLine"
                }
            };
            return entityKeys;
        }

        #region CRM Entities

        public const string Quote = nameof (Quote), SalesOrder = nameof (SalesOrder), Opportunity = nameof (Opportunity), Contract = nameof (Contract);
        public static IEnumerable<string> CrmEntities { get; } = new[] {Quote, SalesOrder, Opportunity, Contract};

        #endregion

        #region NAV Entities

        /// <summary>
        /// NAVQuoteLine and NAVOrderLine are declared here but are not part of NavEntities.
        /// </summary>
        public const string NAVQuote = nameof (NAVQuote), NAVOrder = nameof (NAVOrder),
            NAVProdOrder = nameof (NAVProdOrder), NAVProdLine = nameof (NAVProdLine),
            NAVComponent = nameof (NAVComponent), NAVRouting = nameof (NAVRouting), NAVItem = nameof (NAVItem), NAVItemVariant = nameof (NAVItemVariant), NAVProdBom = nameof (NAVProdBom), NAVProdBomLine = nameof (NAVProdBomLine),
            NAVQuoteLine = nameof (NAVQuoteLine), NAVOrderLine = nameof (NAVOrderLine);

        public static IEnumerable<string> NavEntities { get; } = new[] {NAVQuote, NAVOrder, NAVProdOrder, NAVProdLine, NAVComponent, NAVRouting, NAVItem, NAVItemVariant, NAVProdBom, NAVProdBomLine};
        #endregion

        #region AX Entities

        public const string AXQuote = nameof (AXQuote), AXProjQuote = nameof (AXProjQuote), AXOrder = nameof (AXOrder), AXLean = nameof (AXLean), AXComponent = nameof (AXComponent), 
            AXRouting = nameof (AXRouting),
            AXItem = nameof (AXItem);

        public static IEnumerable<string> AxEntities { get; } = new[] {AXQuote, AXOrder, AXLean, AXComponent, AXRouting, AXItem};

        /// <summary>
        /// These are static fields, not const, so they get their values during type initialization
        /// in declaration order.
        /// </summary>
        public static string AxdEntity_SalesQuotationLine = nameof (AxdEntity_SalesQuotationLine), AxdEntity_SalesLine = nameof (AxdEntity_SalesLine);
        public static string AxdEntity_EntrySingle = nameof (AxdEntity_EntrySingle), AxdEntity_EntryGroup = nameof (AxdEntity_EntryGroup);
        public static string AxdEntity_BOM = nameof (AxdEntity_BOM), AxdEntity_BOMTable = nameof (AxdEntity_BOMTable), AxdEntity_BOMVersion = nameof (AxdEntity_BOMVersion);
        public static string AxdEntity_Route = nameof (AxdEntity_Route), AxdEntity_RouteTable = nameof (AxdEntity_RouteTable), AxdEntity_RouteVersion = nameof (AxdEntity_RouteVersion);
        public static string AxdEntity_InventTable = nameof (AxdEntity_InventTable);
        #endregion

        #region NetSuite Entities

        public const string NSOpportunity = nameof (NSOpportunity), NSQuote = nameof (NSQuote), NSOrder = nameof (NSOrder), NSItem = nameof (NSItem), NSProdOrder = nameof (NSProdOrder), NSComponent = nameof (NSComponent),
            NSRouting = nameof (NSRouting);
        public static IEnumerable<string> NsEntities { get; } = new[] {NSOpportunity, NSQuote, NSOrder, NSItem, NSProdOrder, NSComponent, NSRouting};
        #endregion

        #region Ignition Entities
        public const string OpportunityItem = nameof (OpportunityItem), 
            OpportunityItemList = nameof (OpportunityItemList),
            EstimateItem = nameof(EstimateItem),
            EstimateItemList = nameof(EstimateItemList),
            SalesOrderItem = nameof(SalesOrderItem),
            SalesOrderItemList = nameof(SalesOrderItemList);

        #endregion

        #region General Entities
        public const string InventoryItem = nameof(InventoryItem),
            AssemblyItem = nameof(AssemblyItem);
        #endregion

        #region NetSuiteBulk Entities
        public const string WorkOrder = nameof(WorkOrder),
            WorkOrderItem = nameof(WorkOrderItem),
            ManufacturingRoutingRoutingStep = nameof(ManufacturingRoutingRoutingStep);
        #endregion
        
        #region Great Plains Entities

        public const string GPSOP = nameof (GPSOP), GPBOM = nameof (GPBOM), GPBOMComponent = nameof (GPBOMComponent),
            GPMO = nameof(GPMO), GPRouting = nameof(GPRouting), GPItem = nameof(GPItem);

        public static IEnumerable<string> GpEntities { get; } = new[] {GPSOP, GPBOM, GPBOMComponent, GPMO, GPRouting, GPItem};

        #endregion

        /// <summary>
        /// This property stays last in the class because static initializers run in textual order.
        /// getKeysLookup reads the AxdEntity_ fields, which would still be null above their
        /// declarations, and a null dictionary key throws ArgumentNullException. The lookup is
        /// case-sensitive, and an entity with no entry, such as NAVQuote, throws
        /// KeyNotFoundException through the indexer.
        /// </summary>
        public static Dictionary<string, IEnumerable<KeyElement>> EntityKeysLookup { get; } = getKeysLookup();
    }
}
