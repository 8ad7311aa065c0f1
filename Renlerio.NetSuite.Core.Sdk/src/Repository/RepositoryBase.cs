/*
 * Defines what each repository subclass must provide (load, save, field metadata, line creation
 * and blank-record creation) plus helpers they share. tryParseCustomType maps a custom field's
 * type to an SDK property type and a service type name, and a false result tells callers to leave
 * the field out. createConfigRelatedCustomFieldRefs builds the tracking custom fields placed on
 * new line items, choosing their shape by version. The custom-record and delete methods pass
 * straight through to the ServiceContext. _syncRoot is one static lock shared by every subclass.
 */
using System;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Proxy = Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using CustomFieldRef = Renlerio.NetSuite.Core.Sdk.Svc.Proxy.CustomFieldRef;

namespace Renlerio.NetSuite.Core.Sdk.Repository
{
    internal abstract class RepositoryBase
    {
        /// <summary>
        /// Because it is static, locking on it serializes work across all repository types, so one
        /// subclass building its cache blocks another doing the same.
        /// </summary>
        protected static object _syncRoot = new object();
        
        public abstract NsRecord Load(ServiceContext context, NsBaseRef baseRef);
        public abstract NsRecordRef Save(ServiceContext context, NsRecord record);
        public abstract NsMetaDataRecord GetCustomMetaData(ServiceContext context);
        public abstract NsProperty CreateLineItem(ServiceContext context, NsRecordRef nsRecordRef, long expLineNumber, string expNestedLineNumber, string expRecordId, string propertyName, NsVersion version);
        public abstract NsRecord Create(ServiceContext context);
        public abstract NsRecord Create(ServiceContext context, NsRecordType recordType);

        /// <summary>
        /// For the two listed older versions the fields are addressed by internal id and the nested
        /// line number is left out, giving three entries. Any other version addresses them by
        /// script id and sends four. The work order select field always gets an empty reference.
        /// </summary>
        protected Proxy.CustomFieldRef[] createConfigRelatedCustomFieldRefs(long expLineNumber, string expNestedLineNumber, string expRecordId, NsVersion version)
        {
            if (version == NsVersion.Prehemies_UI_2014 || version == NsVersion.Prehemies_UI_2016)
            {
                return new Proxy.CustomFieldRef[] {
                        new Proxy.LongCustomFieldRef {  internalId = "custcolexp_linenumber", value = expLineNumber},
                        new Proxy.StringCustomFieldRef {  internalId = "custcolexp_recordid", value = expRecordId},
                        new Proxy.SelectCustomFieldRef { internalId = "custcolexp_workorder", value=new ListOrRecordRef()}
                    };
            }

            return new Proxy.CustomFieldRef[] {
                        new Proxy.LongCustomFieldRef {  scriptId = "custcolexp_linenumber", value = expLineNumber},
                        new Proxy.StringCustomFieldRef {  scriptId = "custcolexp_nestedlinenumber", value = expNestedLineNumber},
                        new Proxy.StringCustomFieldRef  { scriptId = "custcolexp_recordid", value = expRecordId},
                        new Proxy.SelectCustomFieldRef { scriptId = "custcolexp_workorder", value = new ListOrRecordRef()}
                };

        }

        /// <summary>
        /// Both outputs start as String and the string service type, so the text-like types in the
        /// empty case group keep those defaults. For example, _percent yields Double and
        /// _phoneNumber yields String.
        /// </summary>
        protected bool tryParseCustomType(ServiceContext context, CustomizationFieldType customizationFieldType, string propertyName, RecordRef selectRecordType, out string serviceTypeName, out NsPropType propType)
        {
            serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.StringCustomFieldRef";
            propType = NsPropType.String;

            switch (customizationFieldType)
            {
                case CustomizationFieldType._checkBox:
                    propType = NsPropType.Boolean;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.BooleanCustomFieldRef";
                    break;

                case CustomizationFieldType._integerNumber:
                    propType = NsPropType.Long;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.LongCustomFieldRef";
                    break;

                // Currency, decimal and percent all map to Double.
                case CustomizationFieldType._currency:
                case CustomizationFieldType._decimalNumber:
                case CustomizationFieldType._percent:
                    propType = NsPropType.Double;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.DoubleCustomFieldRef";
                    break;

                // Date, date-time and time-of-day all share the Date type.
                case CustomizationFieldType._date:
                case CustomizationFieldType._datetime:
                case CustomizationFieldType._timeOfDay:
                    propType = NsPropType.Date;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.DateCustomFieldRef";
                    break;

                case CustomizationFieldType._listRecord:
                    propType = NsPropType.SelectRef;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.SelectCustomFieldRef";
                    break;

                case CustomizationFieldType._multipleSelect:
                    propType = NsPropType.MultiSelectRef;
                    serviceTypeName = "Renlerio.NetSuite.Core.Sdk.Svc.MultiSelectCustomFieldRef";
                    break;

                case CustomizationFieldType._eMailAddress:
                case CustomizationFieldType._freeFormText:
                case CustomizationFieldType._hyperlink:
                case CustomizationFieldType._inlineHTML:
                case CustomizationFieldType._longText:
                case CustomizationFieldType._password:
                case CustomizationFieldType._phoneNumber:
                case CustomizationFieldType._richText:
                case CustomizationFieldType._textArea:
                    break;

                // Returns false so the caller drops the field. The outputs still hold the string
                // defaults, and callers must not use them.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the raw proxy record from the context, with no conversion to NsRecord.
        /// </summary>
        public Renlerio.NetSuite.Core.Sdk.Svc.Proxy.Record LoadCustom(ServiceContext context, CustomRecordRef customRef)
        {
            return context.LoadCustom(customRef);
        }

        /// <summary>
        /// isCreate is passed to the context unchanged and defaults to false.
        /// </summary>
        public void SaveCustom(ServiceContext context, CustomRecord record, bool isCreate = false)
        {
            context.SaveCustom(record, isCreate);
        }

        public void Delete(ServiceContext context, BaseRef recordRef)
        {
            context.Delete(recordRef);
        }
    }
}
