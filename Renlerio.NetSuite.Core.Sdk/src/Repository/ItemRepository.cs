/*
 * Converts NetSuite item records between the generic NsRecord form and the matching proxy item
 * classes, and describes their fields as metadata. Loading goes through the service context's item
 * lookup. Saving copies the generic record's changes onto a proxy object, then either updates it
 * when an internal id is set or adds a fresh object of the class chosen by record type. Field
 * metadata is built from the InventoryItem class plus the custom item fields that apply to
 * inventory. It is kept in a static cache shared by all instances until ResetCustomMetaData clears
 * it. Create and Save recognise the same eleven item kinds, and any other kind yields null.
 */
#region Using

using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Renlerio.MPC.Common.Integration.NetSuite;
#endregion

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// 
    /// </summary>
    internal sealed class ItemRepository : RepositoryBase
    {
        #region Private Fields

        /// <summary>
        /// Shared by every ItemRepository instance and every context; null means the metadata is
        /// rebuilt on the next GetCustomMetaData call.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData = null;

        #endregion

        #region Methods
        /// <summary>
        /// Makes the next GetCustomMetaData call rebuild the cache from that call's context, so
        /// custom item fields added since the last build are picked up.
        /// </summary>
        public static void ResetCustomMetaData()
        {
            ItemRepository._nsRecordCustomMetaData = null;
        }
        /// <summary>
        /// Fetches the item through the context's item lookup and wraps it, together with the
        /// requested reference, as a generic record.
        /// </summary>
        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            var record = context.GetItem(baseRef);

            return record.ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // An update needs an internalId field whose value is a non-empty string. A missing
            // field, a null or empty value, or a value that isn't a string (the as cast gives
            // null) sends the record down the add path instead.
            if (record["internalId"] != null && !String.IsNullOrEmpty(record["internalId"].Value as string))
            {
                // Changes are applied to the proxy object held as the record's original, and that
                // same object is what Save sends.
                var result = record.OriginalRecord as Record;
                
                record.CopyChangesTo(result);
                return context.Save(result);
            }
            else
            {
                // A new record gets a fresh proxy object of the class matching its type. For
                // example, a record typed serviceSaleItem becomes a ServiceSaleItem, receives the
                // record's changes and is passed to Add.
                switch (record.RecordRef.RecordType)
                {
                    case NsRecordType.assemblyItem:
                        {
                            var result = new AssemblyItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.nonInventorySaleItem:
                        {
                            var result = new NonInventorySaleItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.inventoryItem:
                        {
                            var result = new InventoryItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.descriptionItem:
                        {
                            var result = new DescriptionItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.lotNumberedAssemblyItem:
                        {
                            var result = new LotNumberedAssemblyItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.serializedAssemblyItem:
                        {
                            var result = new SerializedAssemblyItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.serviceSaleItem:
                        {
                            var result = new ServiceSaleItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.servicePurchaseItem:
                        {
                            var result = new ServicePurchaseItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.serviceResaleItem:
                        {
                            var result = new ServiceResaleItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.lotNumberedInventoryItem:
                        {
                            var result = new LotNumberedInventoryItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                    case NsRecordType.serializedInventoryItem:
                        {
                            var result = new SerializedInventoryItem();

                            record.CopyChangesTo(result);
                            return context.Add(result);
                        }
                }
            }

            // Reached only for a new record whose type is none of the listed item kinds; nothing
            // is sent to the service.
            return null;
        }

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the cache is filled,
        /// and the second test inside the lock stops two threads that both saw null from building
        /// it twice. The context of whichever call builds the cache decides its content, and later
        /// contexts are not consulted.
        /// </summary>
        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            if (_nsRecordCustomMetaData == null)
            {
                lock(_syncRoot)
                {
                    if (_nsRecordCustomMetaData == null)
                    {
                        _nsRecordCustomMetaData = createCustomMetaData(context);
                    }
                }
            }

            return _nsRecordCustomMetaData;
        }

        /// <summary>
        /// Builds an item member line for the given item with a quantity of 1. Under the
        /// XmlSerializer Specified-flag convention, quantitySpecified must be true or the quantity
        /// would be left out of the request.
        /// </summary>
        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            return new ItemMember()
            {
				item = nsRecordRef.ToRecordRef(),
				quantity = 1,
				quantitySpecified = true
			}.ToNsProperty(propertyName);
        }

		#endregion

		#region Private Methods

		/// <summary>
		/// Standard fields come from the InventoryItem class alone, so properties found only on
		/// other item classes are absent, even though the metadata is labelled with the generic
		/// item type.
		/// </summary>
		private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            var properties = new List<NsMetaDataProperty>();

            var record = new InventoryItem();
            foreach (PropertyInfo property in record.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var name = property.Name;
                // GetSetMethod() without arguments returns only a public setter, so a property
                // with no setter or a non-public one is marked read-only.
                var readOnly = property.GetSetMethod() == null;
                var nsProperty = new NsMetaDataProperty(name, name, property.PropertyType.GetConvertedNsPropType(), NsMetaPropType.nonCustom, null, null, false, readOnly);

                properties.Add(nsProperty);
            }

            // Only custom item fields flagged as applying to inventory are added, matching the
            // InventoryItem class used for the standard fields above.
            foreach (var customItem in context.ServiceData.CustomItemFieldsBag
                                              .Where(n => n.appliesToInventory)
                                              .ToArray())
            {
                // The script id is preferred as the field name, with the internal id as the
                // fallback when no script id is set.
                var fieldName = (customItem.scriptId) ?? (customItem.internalId);
                string fieldTypeStr;
                NsPropType fieldType;

                // Fields whose name starts with CUSTBODYEXP_ in any letter case are left out. So
                // are fields for which tryParseCustomType returns false, and its parsed fieldType
                // becomes the property type.
                if (!fieldName.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase) &&
                   tryParseCustomType(context, customItem.fieldType, fieldName, customItem.selectRecordType, out fieldTypeStr, out fieldType))
                {
                    var label = (customItem.label) ?? (customItem.internalId);
                    var mandatory = customItem.isMandatory;
                    var internalId = customItem.internalId;
                    // Stays an empty string, not null, when the field selects no record type.
                    var recordType = string.Empty;
                    if (customItem.selectRecordType != null) recordType = customItem.selectRecordType.internalId;

                    // Custom fields are never marked read-only, while mandatory follows the field
                    // definition.
                    properties.Add(new NsMetaDataProperty(fieldName, label, fieldType, NsMetaPropType.custom, internalId, recordType, mandatory, false));
                }
            }

            // The metadata is labelled with the generic item type rather than inventoryItem,
            // although its standard fields are those of InventoryItem.
            return new NsMetaDataRecord(NsRecordType.item, properties.ToArray(), null);
        }

        /// <summary>
        /// An empty inventory item, the kind whose fields the metadata describes.
        /// </summary>
        public override NsRecord Create(ServiceContext context)
        {
            return Create(context, NsRecordType.inventoryItem);
        }

        /// <summary>
        /// Wraps an empty proxy object of the class matching the requested item kind; this is the
        /// same set of kinds Save can add.
        /// </summary>
        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            switch (recordType)
            {
                case NsRecordType.assemblyItem:
                    return new AssemblyItem().ToNsRecord<AssemblyItem>(new NsRecordRef(recordType));
                case NsRecordType.nonInventorySaleItem:
                    return new NonInventorySaleItem().ToNsRecord<NonInventorySaleItem>(new NsRecordRef(recordType));
                case NsRecordType.inventoryItem:
                    return new InventoryItem().ToNsRecord<InventoryItem>(new NsRecordRef(recordType));
                case NsRecordType.descriptionItem:
                    return new DescriptionItem().ToNsRecord<DescriptionItem>(new NsRecordRef(recordType));
                case NsRecordType.lotNumberedAssemblyItem:
                    return new LotNumberedAssemblyItem().ToNsRecord<LotNumberedAssemblyItem>(new NsRecordRef(recordType));
                case NsRecordType.serializedAssemblyItem:
                    return new SerializedAssemblyItem().ToNsRecord<SerializedAssemblyItem>(new NsRecordRef(recordType));
                case NsRecordType.serviceSaleItem:
                    return new ServiceSaleItem().ToNsRecord<ServiceSaleItem>(new NsRecordRef(recordType));
                case NsRecordType.servicePurchaseItem:
                    return new ServicePurchaseItem().ToNsRecord<ServicePurchaseItem>(new NsRecordRef(recordType));
                case NsRecordType.serviceResaleItem:
                    return new ServiceResaleItem().ToNsRecord<ServiceResaleItem>(new NsRecordRef(recordType));
                case NsRecordType.lotNumberedInventoryItem:
                    return new LotNumberedInventoryItem().ToNsRecord<LotNumberedInventoryItem>(new NsRecordRef(recordType));
                case NsRecordType.serializedInventoryItem:
                    return new SerializedInventoryItem().ToNsRecord<SerializedInventoryItem>(new NsRecordRef(recordType));
                // Any kind not listed yields null rather than an exception, so callers must check
                // the result.
                default:
                    return null;
            }
        }
        #endregion
    }
}
