/*
 * Converts between the generated service proxy objects (records, references and their nested
 * types) and the SDK's dictionary-based NsRecord/NsObject model, in both directions, using
 * reflection over public properties. mapProperties walks a proxy object and builds one NsProperty
 * per property name, recursing into nested proxy objects and turning arrays into NsObjects keyed
 * "[0]", "[1]"… or by custom-field script id. copyProperties walks the proxy type's properties the
 * other way, finds the matching NsProperty by name and writes it back, creating child objects and
 * arrays as needed. Writes go through setPropertyAndSpecifiedValue, which also sets the companion
 * "<name>Specified" bool used by XmlSerializer to decide whether a value is emitted; both walks
 * skip those flags. getPropType classifies each property by its CLR type name, and that
 * classification picks the branch taken on both sides.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Renlerio.Common.Utility;
using Renlerio.NetSuite.Core.Sdk.Svc;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using Renlerio.Core.Utility;

namespace Renlerio.NetSuite.Core.Sdk.Repository

{
    /// <summary>
    /// Holds no state beyond a constant; everything a conversion needs lives in the NsObjectBase
    /// passed in and in the proxy object being read or mutated.
    /// </summary>
    internal static class BridgeConversionExtensions
    {
        /// <summary>
        /// Suffix of the companion flag properties. A bool property counts as a flag only when its
        /// name is longer than the suffix, so a property named exactly "Specified" would still be
        /// mapped as data.
        /// </summary>
        private const string SpecifiedSuffix = "Specified";


        /// <summary>
        /// Writes the NsRecord's properties onto an existing proxy record in place. A null record
        /// is ignored rather than created. Proxy properties with no entry in nsRecord.Properties
        /// keep their current values and flags.
        /// </summary>
        public static void CopyChangesTo(this NsRecord nsRecord, Svc.Proxy.Record record)
        {
            if (record == null)
            {
                return;
            }
            copyProperties(nsRecord, record);
        }

        #region RecordRef

        /// <summary>
        /// recordRef must be non-null. Name is passed as null here, whereas mapProperties carries
        /// recordRef.name across for nested references.
        /// </summary>
        public static NsRecordRef ToNsRecordRef(this Svc.Proxy.RecordRef recordRef)
        {
            return new NsRecordRef(recordRef.type.ToNsRecordType(), recordRef.internalId, recordRef.externalId, null);
        }

        /// <summary>
        /// typeSpecified is forced to true so the type is always serialized. The name of the
        /// NsRecordRef is not copied back.
        /// </summary>
        public static Svc.Proxy.RecordRef ToRecordRef(this NsRecordRef nsRecordRef)
        {
            return new Svc.Proxy.RecordRef
            {
                internalId = nsRecordRef.InternalId,
                externalId = nsRecordRef.ExternalId,
                type = nsRecordRef.RecordType.ToRecordType(),
                typeSpecified = true
            };
        }

        #endregion

        #region Map Types

        /// <summary>
        /// The wrapper itself becomes the NsRecord's source object, while only the wrapped
        /// source.Record is reflected into properties.
        /// </summary>
        public static NsRecord ToNsRecord<T>(this RecordWrapper<T> source, NsBaseRef baseRef) where T : Svc.Proxy.Record
        {
            return ConvertToNsRecord(source, baseRef);
        }

        /// <summary>
        /// Same as the wrapper overload, but the record itself is both the source object and the
        /// object that is reflected.
        /// </summary>
        public static NsRecord ToNsRecord<T>(this T record, NsBaseRef baseRef) where T : Svc.Proxy.Record
        {
            return ConvertToNsRecord(record, baseRef);
        }

        /// <summary>
        /// A null source returns null rather than a property holding null. Otherwise a throwaway
        /// NsRecord with a placeholder Custom reference collects the mapped properties, and only
        /// its Properties dictionary is kept in the returned Object-typed property.
        /// </summary>
        public static NsProperty ToNsProperty(this object source, string propertyName)
        {
            if (source == null)
            {
                return null;
            }
            NsRecord nsRecord = new NsRecord(new NsRecordRef(NsRecordType.Custom, "notused", null, null), null);
            mapProperties(nsRecord, source);
            var nsObject = new NsObject(nsRecord.Properties);
            return new NsProperty(NsPropType.Object, propertyName, nsObject);
        }

        #endregion

        #region CopyChanges

        /// <summary>
        /// Iterates the target's runtime properties, not the NsObject's keys, so NsProperty entries
        /// with no matching proxy property are ignored. Recursion happens through copyNsObject and
        /// copyArray for nested objects.
        /// </summary>
        private static void copyProperties(NsObjectBase nsObject, object target)
        {

            foreach (var propertyInfo in target.GetType().GetProperties())
            {
                // Flags are never copied directly; they are set as a side effect when the value
                // property they belong to is written.
                if ((propertyInfo.PropertyType == typeof(bool)) && (propertyInfo.Name.Length > SpecifiedSuffix.Length) && propertyInfo.Name.EndsWith(SpecifiedSuffix))
                {
                    continue;
                }
                NsProperty nsProperty = null;
                // A missing key and a stored null entry both leave nsProperty null, and the proxy
                // property is then left untouched.
                nsObject.Properties.TryGetValue(propertyInfo.Name, out nsProperty);

                if (nsProperty == null)
                {
                    continue;
                }

                // Array properties are copied only when the stored value is an NsObject. A
                // property named "item" is copied even when it is not, and copyArray then sets it
                // to null and marks it specified.
                if (propertyInfo.PropertyType.IsArray)
                {
                    var arrayNsObject = nsObject.Properties[propertyInfo.Name].Value as NsObject;
                    if (arrayNsObject != null || propertyInfo.Name == "item")
                    {
                        copyArray(nsProperty, arrayNsObject, target, propertyInfo);
                    }
                }
                else
                {
                    // Classification uses the declared type name. A property declared as RecordRef
                    // goes to copyNsRecordRef, one declared as StringCustomFieldRef goes to
                    // copyNsFieldRef, and string, double or DateTime goes to copySimpleProperty.
                    // Enum type names classify as Object, which is why IsEnum is checked to route
                    // enums to copySimpleProperty.
                    var nsPropType = getPropType(propertyInfo.PropertyType.Name);
                    if (nsPropType == NsPropType.Object && !propertyInfo.PropertyType.IsEnum)
                    {
                        copyNsObject(nsProperty, target, propertyInfo);
                    }
                    else if (nsPropType == NsPropType.RecordRef)
                    {
                        copyNsRecordRef(nsProperty, target, propertyInfo);
                    }
                    else if (nsPropType == NsPropType.Select)
                    {
                        copyNsFieldRef(nsProperty, target, propertyInfo);
                    }
                    else
                    {
                        copySimpleProperty(nsProperty, target, propertyInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the child object already on the target when there is one, so only the child
        /// properties present in the NsObject are overwritten. Otherwise it creates one first and
        /// marks it specified before recursing.
        /// </summary>
        private static void copyNsObject(NsProperty nsProp, object target, PropertyInfo targetInfo)
        {
            if (nsProp.Value == null)
            {
                // Clears the child and still marks it specified.
                setPropertyAndSpecifiedValue(targetInfo, target, null);
                return; //only deals with none array ns object. So if the value is null then the child object must be null,so nothing to copy
            }
            var targetChild = targetInfo.GetValue(target, null);
            if (targetChild == null)
            {
                var type = targetInfo.PropertyType;
                if (null == type)
                {
                    return;
                }
                // Requires the declared type to have a public parameterless constructor.
                targetChild = Activator.CreateInstance(type);
                setPropertyAndSpecifiedValue(targetInfo, target, targetChild);
            }
            //copying Child properties
            copyProperties(nsProp.Value as NsObjectBase, targetChild);
        }

        /// <summary>
        /// Builds a fresh reference of the declared type instead of editing the existing one. If
        /// the NsProperty value is not the matching Ns reference type (for example it is null), the
        /// target property and its flag stay as they were.
        /// </summary>
        private static void copyNsRecordRef(NsProperty nsProp, object target, PropertyInfo targetInfo)
        {
            var type = targetInfo.PropertyType;
            if (null == type)
            {
                return;
            }
            var targetRef = Activator.CreateInstance(type);
            // RecordRef targets take an NsRecordRef. Any other reference type is tried as a
            // CustomRecordRef, which takes an NsCustomRecordRef.
            if (targetRef is RecordRef)
            {
                var nsRef = nsProp.Value as NsRecordRef;
                var recordRef = targetRef as RecordRef;
                if (nsRef != null)
                {
                    recordRef.internalId = nsRef.InternalId;
                    recordRef.externalId = nsRef.ExternalId;
                    recordRef.type = nsRef.RecordType.ToRecordType();
                    recordRef.typeSpecified = true;
                    recordRef.name = nsRef.Name;
                    setPropertyAndSpecifiedValue(targetInfo, target, recordRef);
                }
            }
            else
            {
                var recordRef = targetRef as CustomRecordRef;
                if (recordRef != null)
                {
                    var customRecordRef = nsProp.Value as NsCustomRecordRef;
                    if (customRecordRef != null)
                    {
                        recordRef.externalId = customRecordRef.ExternalId;
                        recordRef.internalId = customRecordRef.InternalId;
                        // CustomTypeId fills typeId and CustomTypeName fills name; the reference
                        // name itself is not carried.
                        recordRef.typeId = customRecordRef.CustomTypeId;
                        recordRef.name = customRecordRef.CustomTypeName;
                        setPropertyAndSpecifiedValue(targetInfo, target, recordRef);
                    }
                }
            }
        }

        /// <summary>
        /// Handles custom-field references. A list-valued NsFieldListRef fills a Select or
        /// MultiSelect target. A scalar NsFieldValueRef is written by reflection into internalId,
        /// scriptId and value, so it fits any target type exposing those three properties.
        /// </summary>
        private static void copyNsFieldRef(NsProperty nsProp, object target, PropertyInfo targetInfo)
        {
            var nsFieldRef = nsProp.Value as NsFieldRef;
            if (nsFieldRef == null)
            {
                return;
            }
            var fieldListRef = nsFieldRef as NsFieldListRef;
            var type = targetInfo.PropertyType;
            if (null == type)
            {
                return;
            }
            var targetRef = Activator.CreateInstance(type);
            var selectCustomFieldRef = targetRef as SelectCustomFieldRef;
            if (selectCustomFieldRef != null && fieldListRef != null)
            {
                selectCustomFieldRef.internalId = nsFieldRef.InternalId;
                selectCustomFieldRef.scriptId = nsFieldRef.ScriptId;
                // A single select keeps only the first list entry.
                selectCustomFieldRef.value = fieldListRef.List.FirstOrDefault().toListOrRecordRef();
                setPropertyAndSpecifiedValue(targetInfo, target, selectCustomFieldRef);
                return;
            }

            var mselectCustomFieldRef = targetRef as MultiSelectCustomFieldRef;
            if (mselectCustomFieldRef != null && fieldListRef != null)
            {
                mselectCustomFieldRef.internalId = nsFieldRef.InternalId;
                mselectCustomFieldRef.scriptId = nsFieldRef.ScriptId;
                // A multi-select keeps every entry, in list order.
                mselectCustomFieldRef.value = fieldListRef.List.ToArray().toListOrRecordRef();
                setPropertyAndSpecifiedValue(targetInfo, target, mselectCustomFieldRef);
                return;
            }

            // A list ref whose target is neither select type, or any other NsFieldRef subtype,
            // leaves the target untouched.
            var fieldValueRef = nsFieldRef as NsFieldValueRef;
            if (fieldValueRef == null)
            {
                return;
            }

            targetRef.GetType().GetProperty("internalId").SetValue(targetRef, fieldValueRef.InternalId, null);
            targetRef.GetType().GetProperty("scriptId").SetValue(targetRef, fieldValueRef.ScriptId, null);
            targetRef.GetType().GetProperty("value").SetValue(targetRef, fieldValueRef.Value, null);
            setPropertyAndSpecifiedValue(targetInfo, target, targetRef);
        }

        /// <summary>
        /// Produces an array of the same length and order as the input.
        /// </summary>
        private static Svc.Proxy.ListOrRecordRef[] toListOrRecordRef(this NsListOrRecordRef[] nsListOrRecordRefs)
        {
            List<Svc.Proxy.ListOrRecordRef> listOrRecordRefs = new List<Svc.Proxy.ListOrRecordRef>();
            foreach (var nsListOrRecordRef in nsListOrRecordRefs)
            {
                listOrRecordRefs.Add(nsListOrRecordRef.toListOrRecordRef());
            }
            return listOrRecordRefs.ToArray();
        }

        /// <summary>
        /// Value becomes name and ListTypeId becomes typeId; internalId and externalId are copied
        /// directly.
        /// </summary>
        private static Svc.Proxy.ListOrRecordRef toListOrRecordRef(this NsListOrRecordRef nsListOrRecordRef)
        {
            var listOrRecordRef = new Svc.Proxy.ListOrRecordRef
            {
                internalId = nsListOrRecordRef.InternalId,
                externalId = nsListOrRecordRef.ExternalId,
                name = nsListOrRecordRef.Value,
                typeId = nsListOrRecordRef.ListTypeId
            };
            return listOrRecordRef;
        }

        /// <summary>
        /// Rebuilds the whole target array from the NsObject's values in dictionary enumeration
        /// order; existing elements are never reused. The element type comes from the declared
        /// array type, except for CustomFieldRef arrays, where getNsServiceType picks it from the
        /// array property's own PropType.
        /// </summary>
        private static void copyArray(NsProperty nsProp, NsObjectBase arrayNsObject, object target, PropertyInfo targetInfo)
        {

            // A missing or empty NsObject sets the array to null and still marks it specified.
            if (arrayNsObject != null && arrayNsObject.Properties.Count > 0)
            {
                var childNsProperties = arrayNsObject.Properties.Values.ToArray();
                // Sized to the child count, so a slot whose element type cannot be found stays
                // null.
                var array = Array.CreateInstance(targetInfo.PropertyType.GetElementType(), childNsProperties.Length);

                for (var index = 0; index < childNsProperties.Length; index++)
                {
                    var childNsProperty = childNsProperties[index];
                    var arrayType = targetInfo.PropertyType.GetElementType();
                    if (null == arrayType)
                    {
                        Log.WriteError("Unable to get Type of " + childNsProperty.PropType);
                        continue;
                    }

                    if (arrayType == typeof(CustomFieldRef))
                    {
                        // Only a starting element; for NsFieldRef children it is replaced below by
                        // the concrete field-ref type.
                        arrayType = getNsServiceType(nsProp.PropType);
                    }

                    var arrayElement = Activator.CreateInstance(arrayType);

                    // Nested proxy objects are filled recursively into the fresh element.
                    if (childNsProperty.Value is NsObjectBase)
                    {
                        copyProperties(childNsProperty.Value as NsObjectBase, arrayElement);
                    }
                    else if (childNsProperty.Value is NsFieldRef)
                    {
                        var fieldListRef = childNsProperty.Value as NsFieldListRef;
                        if (fieldListRef != null)
                        {
                            // List refs with a PropType other than Select or MultiSelect keep the
                            // element created above.
                            if (childNsProperty.PropType == NsPropType.Select)
                            {
                                arrayElement = new SelectCustomFieldRef
                                {
                                    internalId = fieldListRef.InternalId,
                                    scriptId = fieldListRef.ScriptId,
                                    value = fieldListRef.List.toListOrRecordRef().FirstOrDefault()
                                };
                            }
                            else if (childNsProperty.PropType == NsPropType.MultiSelect)
                            {
                                arrayElement = new MultiSelectCustomFieldRef
                                {
                                    internalId = fieldListRef.InternalId,
                                    scriptId = fieldListRef.ScriptId,
                                    value = fieldListRef.List.toListOrRecordRef()
                                };
                            }
                        }
                        else
                        {
                            // Worked case: an NsFieldValueRef whose PropertyType is String becomes
                            // a new StringCustomFieldRef through getNsServiceType, and its three
                            // properties are then set by name.
                            var fieldValueRef = childNsProperty.Value as NsFieldValueRef;
                            if (fieldValueRef.PropertyType == NsPropType.MultiSelect)
                            {
                                arrayElement = new MultiSelectCustomFieldRef
                                {
                                    internalId = fieldValueRef.InternalId,
                                    scriptId = fieldValueRef.ScriptId,
                                    value = new[] { new ListOrRecordRef {internalId = fieldValueRef.Value.ToString()} }
                                };
                            }
                            else
                            {
                                arrayElement = Activator.CreateInstance(getNsServiceType(fieldValueRef.PropertyType));
                                arrayElement.GetType().GetProperty("internalId").SetValue(arrayElement, fieldValueRef.InternalId, null);
                                arrayElement.GetType().GetProperty("scriptId").SetValue(arrayElement, fieldValueRef.ScriptId, null);
                                arrayElement.GetType().GetProperty("value").SetValue(arrayElement, fieldValueRef.Value, null);
                            }
                        }
                    }
                    else
                    {
                        // Plain values such as strings are stored in the array as they are.
                        arrayElement = childNsProperty.Value;
                    }

                    array.SetValue(arrayElement, index);
                }
                setPropertyAndSpecifiedValue(targetInfo, target, array);
            }
            else //The array is an empty array so set it to null.
            {
                setPropertyAndSpecifiedValue(targetInfo, target, null);
            }
        }

        /// <summary>
        /// Chooses the proxy type to instantiate for a property type. Object maps to RecordRef, and
        /// both RecordRef and Select map to SelectCustomFieldRef. Enum and any unlisted value
        /// return null.
        /// </summary>
        private static Type getNsServiceType(NsPropType nsPropType)
        {
            switch (nsPropType)
            {
                case NsPropType.Bool:
                    return typeof(BooleanCustomFieldRef);
                case NsPropType.Date:
                    return typeof(DateCustomFieldRef);
                case NsPropType.Double:
                    return typeof(DoubleCustomFieldRef);
                case NsPropType.Long:
                    return typeof(LongCustomFieldRef);
                case NsPropType.MultiSelect:
                    return typeof(MultiSelectCustomFieldRef);
                case NsPropType.Object:
                    return typeof(RecordRef);
                case NsPropType.RecordRef:
                    return typeof(SelectCustomFieldRef);
                case NsPropType.Select:
                    return typeof(SelectCustomFieldRef);
                case NsPropType.String:
                    return typeof(StringCustomFieldRef);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes primitives and enums. Properties whose NsProperty is not marked changed are not
        /// written; instead their flag is set to false. amount, quantity and rate are exempt and
        /// always written.
        /// </summary>
        private static void copySimpleProperty(NsProperty nsProperty, object target, PropertyInfo targetInfo)
        {
            var targetVal = targetInfo.GetValue(target, null);

            if (nsProperty.PropType == NsPropType.Enum)
            {
                var nsEnum = nsProperty.Value as NsEnum;
                if (nsEnum != null)
                {
                    targetVal = Enum.Parse(Type.GetType(nsEnum.TypeName), nsEnum.Value, true);
                }
            }

            // When both the incoming value and the current target value are null, nothing changes,
            // not even the flag.
            if (nsProperty.Value == null)
            {
                if (targetVal == null)
                {
                    return;
                }
                //We need to zero out amount, rate, and quantity if its double type.
                if (targetVal is double)
                {
                    targetVal = 0d;
                }
            }

            //We need to make the specified value false for all inner properties.
            //  or we need to make it true for those particular properties that are within the property changes.

            if (!"amount".AreEqual(nsProperty.Name) && !"quantity".AreEqual(nsProperty.Name) && !"rate".AreEqual(nsProperty.Name) && !nsProperty.IsChanged)
            {
                // The existing value stays on the object but is marked unspecified.
                SetSpecifiedValue(targetInfo, target, false);
                return;

            }

            // For amount, quantity and rate this runs even when unchanged, so their flag is always
            // set true.
            setPropertyAndSpecifiedValue(targetInfo, target, nsProperty.Value);
        }

        /// <summary>
        /// Enum properties go through CorrectedEmumValue, so an int or a member name can be
        /// assigned as well as the enum itself.
        /// </summary>
        private static void setPropertyValue(PropertyInfo targetInfo, object target, object value)
        {
            if (targetInfo.PropertyType.IsEnum)
            {
                var correctedValue = CorrectedEmumValue(value, targetInfo.PropertyType);
                targetInfo.SetValue(target, correctedValue, null);
                return;
            }
            targetInfo.SetValue(target, value, null);
        }

        /// <summary>
        /// Writes the value first and then sets the flag to true, even when the value written is
        /// null.
        /// </summary>
        private static void setPropertyAndSpecifiedValue(PropertyInfo targetInfo, object target, object value)
        {
            setPropertyValue(targetInfo, target, value);
            SetSpecifiedValue(targetInfo, target, true);
        }

        private static void SetSpecifiedValue(PropertyInfo targetInfo, object target, bool isSpecified)
        {
            SetSpecifiedValue(targetInfo.Name, target, isSpecified);
        }

        /// <summary>
        /// The flag is updated only if "&lt;name&gt;Specified" exists and is a bool. For a property
        /// "tranDate" it looks for "tranDateSpecified"; if that is absent, nothing else happens.
        /// </summary>
        private static void SetSpecifiedValue(string targetProperty, object target, bool isSpecified)
        {

            var specifiedPropName = $"{targetProperty}{SpecifiedSuffix}";
            var specifiedPropInfo = target.GetType().GetProperty(specifiedPropName);

            if (null != specifiedPropInfo && specifiedPropInfo.PropertyType == typeof(bool))
            {
                specifiedPropInfo.SetValue(target, isSpecified, null);
            }
        }

        #endregion



        /// <summary>
        /// Converts a value into the given enum type. A null value gives null. An int is taken as
        /// the underlying number, and anything else is parsed case-insensitively from its ToString.
        /// For AccountType, 2 gives _bank and "_BANK" also gives _bank. An empty string gives null,
        /// while an unknown name makes Enum.Parse throw.
        /// </summary>
        public static object CorrectedEmumValue(this object value, Type targetUnderlyingType)
        {
            if (value == null)
            {
                return null;
            }

            // A value already of the enum type passes through unchanged.
            if (value.GetType() == targetUnderlyingType)
            {
                return Enum.ToObject(targetUnderlyingType, value);
            }

            object returnValue = null;

            if (value is int)
            {
                returnValue = Enum.ToObject(targetUnderlyingType, (int)value);
            }
            else
            {
                var val = value.ToString();
                if (!string.IsNullOrEmpty(val))
                {
                    returnValue = Enum.ToObject(targetUnderlyingType, Enum.Parse(targetUnderlyingType, val, true));
                }
            }

            return returnValue;
        }


        #region MapProperties

        /// <summary>
        /// The wrapper is kept as the record's source, but the properties come from the wrapped
        /// record.
        /// </summary>
        private static NsRecord ConvertToNsRecord<T>(RecordWrapper<T> source, NsBaseRef baseRef) where T : Svc.Proxy.Record
        {
            NsRecord toRecord = new NsRecord(baseRef, source);
            mapProperties(toRecord, source.Record);
            return toRecord;
        }

        /// <summary>
        /// The record serves both as the source and as the object whose properties are mapped.
        /// </summary>
        private static NsRecord ConvertToNsRecord<T>(T record, NsBaseRef baseRef) where T : Svc.Proxy.Record
        {
            NsRecord toRecord = new NsRecord(baseRef, record);
            mapProperties(toRecord, record);
            return toRecord;
        }

        /// <summary>
        /// Adds one NsProperty per public property, including null ones, so the NsObject mirrors
        /// the proxy's shape and copyProperties can later find every name. Flags are not read, so a
        /// value whose flag is false is still mapped with its current value.
        /// </summary>
        private static void mapProperties(NsObjectBase nsObject, object source)
        {

            foreach (var propertyInfo in source.GetType().GetProperties())
            {
                if ((propertyInfo.PropertyType == typeof(bool)) && (propertyInfo.Name.Length > SpecifiedSuffix.Length) && propertyInfo.Name.EndsWith(SpecifiedSuffix))
                {
                    continue;
                }
                var value = propertyInfo.GetValue(source, null);
                var nsPropType = getPropType(propertyInfo.PropertyType.Name);
                // A null value keeps the PropType of its declared type.
                if (value == null)
                {
                    nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, null));
                    continue;
                }

                var type = value.GetType();
                // Arrays become an NsObject. Plain elements get keys "[0]", "[1]"… and custom
                // field refs are keyed by script id, or by internal id when the script id is null.
                // Entries whose key ends up null are dropped. The counter advances only for added
                // entries, so a string[] {"x","y"} yields "[0]" and "[1]".
                if (type.IsArray)
                {
                    var arrayValue = new NsObject();
                    var valArray = value as Array;
                    int i = 0;
                    foreach (var item in valArray)
                    {

                        var itemType = item.GetType();
                        var itemNsPropType = getPropType(itemType.Name);
                        string key = "[" + i.ToString(CultureInfo.InvariantCulture) + "]";
                        object childValue = null;
                        // Non-custom-field proxy elements are mapped recursively into their own
                        // NsObject.
                        if (itemNsPropType == NsPropType.Object)
                        {
                            childValue = new NsObject();
                            mapProperties(childValue as NsObject, item);
                        }
                        else if (itemNsPropType == NsPropType.Select)
                        {
                            if (item is SelectCustomFieldRef)
                            {
                                var selectRef = item as SelectCustomFieldRef;
                                // A single select is wrapped as a one-element list, so both select
                                // kinds use the same NsFieldListRef shape.
                                childValue = new NsFieldListRef(selectRef.internalId, selectRef.scriptId, new[] { toNsListOrRecordRef(selectRef) });
                                key = selectRef.scriptId ?? selectRef.internalId;
                            }
                            else if (item is MultiSelectCustomFieldRef)
                            {
                                var selectRef = item as MultiSelectCustomFieldRef;
                                childValue = new NsFieldListRef(selectRef.internalId, selectRef.scriptId, selectRef.toNsListOrRecordRef());
                                key = selectRef.scriptId ?? selectRef.internalId;
                            }
                            else 
                            {
                                // Scalar custom field refs are read by reflection through
                                // internalId, scriptId and value.
                                string internalId = null;
                                string scriptId = null;
                                var internalIdObj = item.GetType().GetProperty("internalId").GetValue(item, null);
                                var scriptIdObj = item.GetType().GetProperty("scriptId").GetValue(item, null);
                                if (internalIdObj != null)
                                {
                                    internalId = internalIdObj.ToString();
                                }
                                if (scriptIdObj != null)
                                {
                                    scriptId = scriptIdObj.ToString();
                                }
                                var itemValue = item.GetType().GetProperty("value").GetValue(item, null);
                                // The declared type of value is recorded, and
                                // getCustomFieldPropType gives the field kind; for a
                                // StringCustomFieldRef that is String, which copyArray later turns
                                // back into StringCustomFieldRef.
                                childValue = new NsFieldValueRef(internalId, scriptId, item.GetType().GetProperty("value").PropertyType, itemValue, getCustomFieldPropType(itemType.Name));
                                key = scriptId ?? internalId;
                            }
                        }
                        else
                        {
                            childValue = item;
                        }
                        if (key != null)
                        {
                            arrayValue.Add(new NsProperty(itemNsPropType, key, childValue));
                            i++;
                        }

                    }
                    nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, arrayValue));
                }
                else if (type.IsEnum)
                {
                    // Enums are stored as PropType Enum with an NsEnum value, regardless of the
                    // declared-type classification.
                    nsObject.Add(new NsProperty(NsPropType.Enum, propertyInfo.Name, getNsEnum(type, value)));
                }
                else if (type.Namespace.Contains(".Svc"))
                {
                    // Reached for non-array, non-enum values whose runtime namespace contains
                    // ".Svc", that is, proxy classes. References become Ns reference objects, and
                    // any other proxy object is mapped recursively.
                    if (nsPropType == NsPropType.RecordRef)
                    {
                        if (value is RecordRef)
                        {
                            RecordRef recordRef = value as RecordRef;
                            NsRecordRef nsRef = new NsRecordRef(recordRef.type.ToNsRecordType(), recordRef.internalId, recordRef.externalId, recordRef.name);
                            nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, nsRef));
                        }
                        else if (value is CustomRecordRef)
                        {
                            var recordRef = value as CustomRecordRef;
                            // The last argument is always passed as an empty string.
                            var ncustomRef = new NsCustomRecordRef(recordRef.internalId, recordRef.externalId, recordRef.typeId, recordRef.name, string.Empty);

                            nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, ncustomRef));
                        }
                    }
                    else
                    {
                        // Any other proxy object becomes a nested NsObject with the same recursive
                        // mapping.
                        var recordRef = new NsObject();
                        mapProperties(recordRef, value);
                        nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, recordRef));
                    }
                }
                else
                {
                    // Values outside the proxy namespaces, such as strings, numbers and DateTime,
                    // are stored as they are.
                    nsObject.Add(new NsProperty(nsPropType, propertyInfo.Name, value));
                }
            }
        }

        /// <summary>
        /// Records the enum's full type name, the current member name and every declared member
        /// name. AsyncStatusType.pending gives value "pending" and six allowed names.
        /// </summary>
        private static NsEnum getNsEnum(Type valType, object val)
        {
            // Uses ToString, so a combined or undefined numeric value is recorded as whatever text
            // ToString returns.
            var value = val.ToString();
            var fieldInfos = valType.GetFields(BindingFlags.Public | BindingFlags.Static);

            var allowedValues = new List<string>();
            foreach (var fieldInfo in fieldInfos)
            {
                allowedValues.Add(fieldInfo.Name);
            }

            return new NsEnum(valType.FullName, value, allowedValues.ToArray());
        }

        private static NsListOrRecordRef toNsListOrRecordRef(this SelectCustomFieldRef customFieldRef)
        {
            return customFieldRef.value.toNsListOrRecordRef();
        }

        /// <summary>
        /// Converts every entry of the multi-select value, in order.
        /// </summary>
        private static NsListOrRecordRef[] toNsListOrRecordRef(this MultiSelectCustomFieldRef multiCustomFieldRef)
        {
            List<NsListOrRecordRef> nsListOrRecordRefs = new List<NsListOrRecordRef>();
            foreach (var listOrRecordRef in multiCustomFieldRef.value)
            {
                nsListOrRecordRefs.Add(listOrRecordRef.toNsListOrRecordRef());
            }
            return nsListOrRecordRefs.ToArray();
        }

        private static NsListOrRecordRef toNsListOrRecordRef(this ListOrRecordRef listOrRecordRef)
        {
            // The two middle arguments are always empty strings; typeId and name come straight
            // from the proxy reference.
            return new NsListOrRecordRef(listOrRecordRef.internalId, listOrRecordRef.externalId, string.Empty, string.Empty, listOrRecordRef.typeId, listOrRecordRef.name);
        }

        /// <summary>
        /// Matches the type's Name, not FullName, case-insensitively. "Int32" and "Int64" both give
        /// Long, and every custom field ref kind gives Select. Array names such as "String[]" and
        /// enum type names fall to Object; the "enum" case matches only a type literally named
        /// Enum.
        /// </summary>
        private static NsPropType getPropType(string typeName)
        {

            switch (typeName.ToLower())
            {
                case "string":
                    return NsPropType.String;
                case "boolean":
                    return NsPropType.Bool;
                case "int32":
                case "int64":
                    return NsPropType.Long;
                case "double":
                    return NsPropType.Double;
                case "datetime":
                    return NsPropType.Date;
                case "enum":
                    return NsPropType.Enum;
                case "selectcustomfieldref":
                case "multiselectcustomfieldref":
                case "booleancustomfieldref":
                case "datecustomfieldref":
                case "doublecustomfieldref":
                case "longcustomfieldref":
                case "stringcustomfieldref":
                    return NsPropType.Select;
                case "recordref":
                case "customrecordref":
                    return NsPropType.RecordRef;
                default:
                    return NsPropType.Object;
            }
        }

        /// <summary>
        /// Unlike getPropType, this tells the scalar custom field kinds apart so the concrete type
        /// can be rebuilt. Both select kinds still give Select, and anything unlisted gives Object.
        /// </summary>
        private static NsPropType getCustomFieldPropType(string typeName)
        {
            switch (typeName.ToLower())
            {
                case "stringcustomfieldref":
                    return NsPropType.String;
                case "booleancustomfieldref":
                    return NsPropType.Bool;
                case "longcustomfieldref":
                    return NsPropType.Long;
                case "doublecustomfieldref":
                    return NsPropType.Double;
                case "datecustomfieldref":
                    return NsPropType.Date;
                case "selectcustomfieldref":
                case "multiselectcustomfieldref":
                    return NsPropType.Select;
                case "recordref":
                case "customrecordref":
                    return NsPropType.RecordRef;
                default:
                    return NsPropType.Object;
            }

        }
        #endregion
    }
}
