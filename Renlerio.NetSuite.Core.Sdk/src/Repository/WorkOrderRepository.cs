/*
 * Reads, writes and describes NetSuite work orders and their item lines. Save uses the same
 * three-way choice as the routing repository: an existing wrapper, a new wrapped work order when
 * there is no internal id, or a server load. It then copies changes onto the Updated side and
 * calls SaveChanges. GetCustomMetaData lazily builds and statically caches header and line
 * metadata, combining proxy-type properties with the assembly-build body and column custom fields;
 * ResetCustomMetaData clears that cache. CreateLineItem builds one WorkOrderItem pointing at a
 * given item with its configuration custom fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    /// <summary>
    /// NetSuite Work Order Action.
    /// </summary>
    internal sealed class WorkOrderRepository : RepositoryBase
    {
        /// <summary>
        /// Static and shared by all instances; it is rebuilt only after ResetCustomMetaData sets it
        /// to null.
        /// </summary>
        private static NsMetaDataRecord _nsRecordCustomMetaData;

        /// <summary>
        /// Call this in case of custom field update for work-order recrods to ensure the repository is properly refreshed.
        /// </summary>
        public static void ResetCustomMetaData()
        {
            _nsRecordCustomMetaData = null;
        }

        public override NsRecord Load(ServiceContext context, NsBaseRef baseRef)
        {
            return context.Load<WorkOrder>(baseRef.InternalId).ToNsRecord(baseRef);
        }

        public override NsRecordRef Save(ServiceContext context, NsRecord record)
        {
            // Prefers the wrapper already attached to the record, so edits apply to that loaded
            // copy.
            RecordWrapper<WorkOrder> updateObject = record.OriginalRecord as RecordWrapper<WorkOrder>;
            if (updateObject == null)
            {
                // With no internal id, the record is treated as new and an empty work order is
                // wrapped; otherwise the current version is loaded before changes are copied.
                if (record.RecordRef.InternalId == null)
                {
                    updateObject = new RecordWrapper<WorkOrder>(new WorkOrder(), true);
                }
                else
                {
                    updateObject = context.Load<WorkOrder>(record.RecordRef.InternalId);
                }
            }

            record.CopyChangesTo(updateObject.Updated);
            return context.SaveChanges(updateObject);
        }
        public override NsMetaDataRecord GetCustomMetaData(ServiceContext context)
        {
            // Double-checked locking on _syncRoot, so the metadata is built at most once between
            // resets even under concurrent calls.
            if (_nsRecordCustomMetaData == null)
            {
                lock (_syncRoot)
                {
                    if (_nsRecordCustomMetaData == null)
                    {
                        _nsRecordCustomMetaData = createCustomMetaData(context);
                    }
                }
            }

            return _nsRecordCustomMetaData;
        }

        public override NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version)
        {
            // The line references the item given by nsRecordRef. Its custom fields come from the
            // base helper, filled from the line number, nested line number, record id and version
            // passed in.
            var workOrderItem = new Svc.Proxy.WorkOrderItem
            {
                item = nsRecordRef.ToRecordRef(),
                customFieldList = this.createConfigRelatedCustomFieldRefs(expLineNumber, expNestedLineNumber, expRecordId, version)
            };
            return workOrderItem.ToNsProperty(propertyName);
        }

        private NsMetaDataRecord createCustomMetaData(ServiceContext context)
        {
            List<NsMetaDataProperty> commonProperties = new List<NsMetaDataProperty>();

            WorkOrder workOrder = new WorkOrder();

            // Each public instance property of WorkOrder becomes a Normal header property, marked
            // read-only when it has no public setter.
            foreach (PropertyInfo oProperty in workOrder.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var propName = oProperty.Name;
                var isReadOnly = oProperty.GetSetMethod() == null;
                var property = new NsMetaDataProperty(propName, propName, oProperty.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Normal, null, null, false, isReadOnly);
                commonProperties.Add(property);
            }

            // collecting custom fields
            foreach (var field in context.ServiceData.CustomTransBodyFieldsBag.Where(n => n.bodyAssemblyBuild).ToArray())
            {
                // Only body fields flagged bodyAssemblyBuild reach this point; an id falls back to
                // internalId and is skipped when it starts with CUSTBODYEXP_ in any letter case.
                var scriptId = field.scriptId ?? field.internalId;
                if (!scriptId.StartsWith("CUSTBODYEXP_", StringComparison.InvariantCultureIgnoreCase))
                {
                    string netsuiteType;
                    NsPropType propType;
                    if (this.tryParseCustomType(context, field.fieldType, scriptId, field.selectRecordType, out netsuiteType, out propType))
                    {
                        var label = field.label ?? field.internalId;
                        var isMandatory = field.isMandatory;
                        // Unlike the reflected properties, custom properties carry the field's
                        // internalId. For select-type fields they also carry the internal id of
                        // the source record type; otherwise that value is an empty string.
                        var internalValue = field.internalId;
                        var sourceName = string.Empty;
                        if (field.selectRecordType != null)
                        {
                            sourceName = field.selectRecordType.internalId;
                        }
                        commonProperties.Add(new NsMetaDataProperty(scriptId, label, propType, NsMetaPropType.Custom, internalValue, sourceName, isMandatory, false));
                    }
                }
            }

            // Line metadata follows the same pattern: reflected WorkOrderItem properties first,
            // then matching custom column fields.
            List<NsMetaDataProperty> lineProperties = new List<NsMetaDataProperty>();
            WorkOrderItem workOrderItem = new WorkOrderItem();

            foreach (PropertyInfo oProperty in workOrderItem.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty))
            {
                var propName = oProperty.Name;
                var isReadOnly = oProperty.GetSetMethod() == null;
                var property = new NsMetaDataProperty(propName, propName, oProperty.PropertyType.GetConvertedNsPropType(), NsMetaPropType.Normal, null, null, false, isReadOnly);
                lineProperties.Add(property);
            }

            // collecting custom fields
            foreach (var field in context.ServiceData.CustomTransColumnFieldsBag.Where(n => n.colBuild).ToArray())
            {
                // Column fields come only from those flagged colBuild; ids starting with
                // CUSTCOLEXP_ are excluded from the line metadata.
                var scriptId = field.scriptId ?? field.internalId;
                if (!scriptId.StartsWith("CUSTCOLEXP_", StringComparison.InvariantCultureIgnoreCase))
                {
                    string netsuiteType;
                    NsPropType propType;
                    // Column fields whose type tryParseCustomType cannot map are dropped silently.
                    if (this.tryParseCustomType(context, field.fieldType, scriptId, field.selectRecordType, out netsuiteType, out propType))
                    {
                        var label = field.label ?? field.internalId;
                        var isMandatory = field.isMandatory;
                        var internalValue = field.internalId;
                        var sourceName = string.Empty;
                        if (field.selectRecordType != null)
                        {
                            sourceName = field.selectRecordType.internalId;
                        }
                        lineProperties.Add(new NsMetaDataProperty(scriptId, label, propType, NsMetaPropType.Custom, internalValue, sourceName, isMandatory, false));
                    }
                }
            }

            // Header and line lists are returned together, so the header array always comes before
            // any line array.
            return new NsMetaDataRecord(NsRecordType.WorkOrder, commonProperties.ToArray(), lineProperties.ToArray());
        }
        /// <summary>
        /// This overload leaves itemList null, while the typed overload below sets up an empty item
        /// list.
        /// </summary>
        public override NsRecord Create(ServiceContext context)
        {
            var obj = new Svc.Proxy.WorkOrder();
            return obj.ToNsRecord(new NsRecordRef(NsRecordType.WorkOrder));
        }

        public override NsRecord Create(ServiceContext context, NsRecordType recordType)
        {
            if (recordType == NsRecordType.WorkOrder)
            {
                WorkOrder workOrder = new Svc.Proxy.WorkOrder();
                workOrder.itemList = new WorkOrderItemList();
                // An empty, non-null item array lets callers add lines without creating the
                // container.
                workOrder.itemList.item = new WorkOrderItem[]
                {

                };

                return workOrder.ToNsRecord(new NsRecordRef(NsRecordType.WorkOrder));
            }
            else
            {
                // Any record type other than WorkOrder is rejected with an ApplicationException
                // naming the requested type.
                throw new ApplicationException(string.Format("Cannot create new instance of {0}", recordType.ToString()));
            }
        }
    }
}
