using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Renlerio.Imaging.Lib.Core.Serialization;
using Renlerio.Imaging.Lib.Model;
using Renlerio.Imaging.Lib.Scripting;

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Represents an *arbitrary* object that contains properties and resources usable by the objects that make up an image layout.
    /// </summary>
    [Serializable]
    public class ImagingObject : IResourceProvider, ICloneable
    {
        private readonly Dictionary<ImagingProperty, object> _propertyValueCache;
        private IResourceProvider _parent;
        private WeakReference<ScriptEngine> _scriptEngine;

        /// <summary>
        /// Initializes a new instance of the ImagingObject.
        /// </summary>
        public ImagingObject()
        {
            // Defaults for non-attached properties are stored without firing change callbacks, so
            // subclasses see no notifications during construction.
            _propertyValueCache = new Dictionary<ImagingProperty, object>();
            var initProperties = ImagingProperty.GetPropertiesForOwner(GetType(), true);
            if (initProperties != null)
            {
                foreach (ImagingProperty initProperty in initProperties)
                {
                    if (!initProperty.IsAttached)
                    {
                        setValuePrivate(initProperty, initProperty.DefaultValue, false, true);
                    }
                }
            }
            ResourceDictionary resources = new ResourceDictionary();
            // The owner is set before the handler is attached and the dictionary stored, so
            // resources added later get this object as parent.
            resources.SetOwner(this);
            resources.DictionaryChanged += Resources_DictionaryChanged;
            SetValue(ResourcesPropertyKey, resources);
        }

        private void Resources_DictionaryChanged(object sender, CollectionChangeEventArgs e)
        {
            switch (e.Action)
            {
                case CollectionChangeAction.Add:
                    OnResourceAdded(e.Element);
                    break;
                case CollectionChangeAction.Remove:
                    OnResourceRemoved(e.Element);
                    break;
                case CollectionChangeAction.Refresh:
                    // For Refresh, Clear passes the list of all removed values as the element.
                    foreach (object resource in (IEnumerable<object>)e.Element)
                    {
                        OnResourceRemoved(resource);
                    }
                    break;
            }
        }

        /// <summary>
        /// Event that is executed when a resource is addded to the <em>ResourceDictionary</em> 
        /// </summary>
        /// <param name="resource"></param>
        public virtual void OnResourceAdded(object resource)
        { }

        /// <summary>
        /// Event that is executed when a resource in the <em>ResourceDictionary</em> is removed
        /// </summary>
        /// <param name="resource"></param>
        public virtual void OnResourceRemoved(object resource)
        { }

        /// <summary>
        /// Returns the parent object, or null if no parent exists.
        /// </summary>
        public IResourceProvider GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Gets the first ancestor of specified type.
        /// </summary>
        /// <param name="type">The type of ancestor to retrieve.</param>
        /// <returns>The first ancestor that matches the provided type</returns>
        public IResourceProvider GetAncestor(Type type)
        {
            if (_parent == null)
            {
                return null;
            }
            // The search starts at the parent, so this object itself is never returned.
            for (var cand = _parent; cand != null; cand = cand.GetParent())
            {
                if (type.IsAssignableFrom(cand.GetType()))
                {
                    return cand;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the parent of the ImagingObject
        /// </summary>
        /// <param name="parent">Supports imaging resource provider</param>
        public void SetParent(IResourceProvider parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Gets the current script engine by walking up the parent chain until a composition is found. 
        /// The script engine will contain a scripting context for the current composition.
        /// </summary>
        /// <param name="imagingObject">The object to search for a script context.</param>
        /// <returns>Script engine containing current composition.</returns>
        private static ScriptEngine getScriptEngine(ImagingObject imagingObject)
        {
            ScriptEngine se;
            // A root object with no live engine of its own returns null at once.
            if (imagingObject._parent == null)
            {
                if (imagingObject._scriptEngine == null || !imagingObject._scriptEngine.TryGetTarget(out se))
                {
                    return null;
                }
            }
            // Walks upward: the nearest live weak engine reference wins, else the first
            // Composition's engine.
            for (IResourceProvider cand = imagingObject; cand != null; cand = cand.GetParent())
            {
                ImagingObject imagingCand = cand as ImagingObject;
                if (imagingCand != null)
                {
                    if (imagingCand._scriptEngine != null && imagingCand._scriptEngine.TryGetTarget(out se))
                    {
                        return se;
                    }
                }
                Composition composition = cand as Composition;
                if (composition != null)
                {
                    return composition.ScriptEngine;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the context by which scripting is done. The context is the <see cref="Composition"/> that owns the <paramref name="imagingObject"/>.
        /// </summary>
        /// <param name="imagingObject">The imaging object.</param>
        internal void SetScriptContext(ImagingObject imagingObject)
        {
            SetScriptContext(getScriptEngine(imagingObject));
        }

        internal void SetScriptContext(ScriptEngine scriptEngine)
        {
            // Held weakly, so the object does not keep the engine alive.
            _scriptEngine = new WeakReference<ScriptEngine>(scriptEngine);
        }

        /// <summary>
        /// Clears the parent from the <em>ImagingObject</em>
        /// </summary>
        internal void ClearParent()
        {
            _parent = null;
        }

        /// <summary>
        /// Returns the value of the specified property
        /// </summary>
        /// <param name="propName">The name string of the property. <em>Note: The property name is case-sensitive.</em></param>
        /// <returns>Value associated with the property. If the property is not found, null is returned.</returns>
        [Scripting.Scriptable]
        public object GetValue(string propName)
        {
            ImagingProperty property = GetProperty(this, propName);
            if (property == null)
            {
                return null;
            }

            return getValuePrivate(property, property.PropertyType);
        }

        /// <summary>
        /// Returns the value of the specified property
        /// </summary>
        /// <param name="property">The <see cref="ImagingProperty"/> to retrieve the value from</param>
        /// <returns>Value associated with the property</returns>
        public object GetValue(ImagingProperty property)
        {
            return getValuePrivate(property, property.PropertyType);
        }

        /// <summary>
        /// Returns the value of the specified property
        /// </summary>
        /// <param name="property">The <see cref="ImagingProperty"/> to retrieve the value from</param>
        /// <param name="asType">The type to cast the value to</param>
        /// <returns>The value associated with the property</returns>
        public object GetValueAsType(ImagingProperty property, Type asType)
        {
            return getValuePrivate(property, asType);
        }

        /// <summary>
        /// Gets the value of a property and casts it to the specified type
        /// </summary>
        /// <param name="property">The <see cref="ImagingProperty"/> to retrieve the value from</param>
        /// <param name="asType">The type to cast the value to</param>
        /// <returns>The value associated with the property</returns>
        private object getValuePrivate(ImagingProperty property, Type asType)
        {
            // Properties with no stored value return the default without script evaluation.
            if (!_propertyValueCache.ContainsKey(property))
            {
                return property.DefaultValue;
            }
            object value = _propertyValueCache[property];
            InlineScript script = value as InlineScript;
            if (script != null)
            {
                try
                {
                    ScriptEngine se = getScriptEngine(this);
                    // Without an engine the scripted value becomes null.
                    value = se?.Evaluate(script);
                    if (value != null)
                    {
                        ImagingClassInstance imagingClassInstance = value as ImagingClassInstance;
                        if (imagingClassInstance != null)
                        {
                            // Script wrappers are unwrapped to the object they refer to.
                            value = imagingClassInstance.ReferenceObject;
                        }
                        else if (asType == typeof(string))
                        {
                            value = value.ToString();
                        }
                        else if (asType.IsValueType && asType.IsPrimitive && !value.GetType().IsAssignableFrom(asType))
                        {
                            // Only primitive value types are converted by ChangeType; failures are
                            // wrapped by the catch below.
                            value = Convert.ChangeType(value, asType);
                        }
                        var converter = asType.GetCustomAttribute<TypeConverterAttribute>(true);
                        // A TypeConverter declared on the target type is tried afterwards, on the
                        // value after the conversions above.
                        if (converter != null && Type.GetType(converter.ConverterTypeName) is Type tc)
                        {
                            var ctors = tc.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                            TypeConverter tobj = null;
                            if (ctors.Any(x => x.GetParameters().Length == 0))
                            {
                                tobj = (TypeConverter)Activator.CreateInstance(tc);
                            }
                            else if (ctors.Any(x => x.GetParameters().Length == 1))
                            {
                                tobj = (TypeConverter)Activator.CreateInstance(tc, asType);
                            }
                            if (tobj?.CanConvertFrom(value.GetType()) == true)
                            {
                                value = tobj.ConvertFrom(value);
                            }
                        }
                        (value as ImagingObject)?.SetScriptContext(se);
                    }
                }
                catch (Exception ex)
                {
                    // The error names the property and the script source; the original error is
                    // kept as inner exception.
                    throw new Exception($"Unable to retrieve scripted value for property '{property.Name}', script: {script.Source}", ex);
                }
            }
            // A stored IEvaluatable that is not already the requested type is evaluated; a null
            // result falls back to the default.
            if ((value != null) && (!asType.IsInstanceOfType(value)) && (value is IEvaluatable evaluatable))
            {
                object evalValue = evaluatable.Evaluate();
                if ((evalValue != null))
                {
                    return evalValue;
                }
                return property.DefaultValue;
            }
            return value;
        }
        // Action to return the actual value in cache instead of casting as other value types

        /// <summary>
        /// Returns the value of the specified property without any conversions being irferred
        /// </summary>
        /// <param name="property">The <see cref="ImagingProperty"/> to retrieve the value from</param>
        /// <returns>The value associated with the property</returns>
        public object GetValueExpression(ImagingProperty property)
        {
            if (!_propertyValueCache.ContainsKey(property))
            {
                return property.DefaultValue;
            }
            return _propertyValueCache[property];
        }

        /// <summary>
        /// Changes the value of the specified property
        /// </summary>
        /// <param name="propName">The name string of the property. <em>Note: The property name is case-sensitive.</em></param>
        /// <param name="value">Value to associate with the property</param>
        [Scripting.Scriptable]
        public void SetValue(string propName, object value)
        {
            ImagingProperty property = GetProperty(this, propName);
            if (property == null)
            {
                return;
            }
            setValuePrivate(property, value, true);
        }

        /// <summary>
        /// Changes the value of the specified propertyKey
        /// </summary>
        /// <param name="propertyKey"><see cref="ImagingPropertyKey"/> to associate the value with</param>
        /// <param name="value">The value</param>
        public void SetValue(ImagingPropertyKey propertyKey, object value)
        {
            setValuePrivate(propertyKey.Property, value, false);
        }

        /// <summary>
        /// Changes the value of the specified property
        /// </summary>
        /// <param name="property"><see cref="ImagingProperty"/> to associate the value with</param>
        /// <param name="value">The value</param>
        public void SetValue(ImagingProperty property, object value)
        {
            setValuePrivate(property, value, true);
        }

        /// <summary>
        /// Sets the value of the specified property
        /// </summary>
        /// <param name="property"><see cref="ImagingProperty"/> to associate the value with</param>
        /// <param name="value">The value</param>
        /// <param name="readOnlyCheck">Throw an exception if the property is readonly when trying to set</param>
        /// <param name="initialLoad">Forces the value to be set and don't throw property change notification</param>
        private void setValuePrivate(ImagingProperty property, object value, bool readOnlyCheck, bool initialLoad = false)
        {
            if (readOnlyCheck && property.IsReadOnly)
            {
                // Only read-only properties set through the public setters throw; the key-based
                // setter skips this check.
                throw new Exception($"Property '{property.Name}' is read only.");
            }
            object oldValue = null;
            if (_propertyValueCache.ContainsKey(property))
            {
                oldValue = _propertyValueCache[property];
            }
            // UnsetValue removes the stored entry, so later reads return the default.
            if (value == ImagingProperty.UnsetValue)
            {
                (oldValue as ImagingObject)?.ClearParent();
                _propertyValueCache.Remove(property);
            }
            else
            {
                if (value != null)
                {
                    (value as ImagingObject)?.SetParent(this);
                    // The parent is set before conversion, so it stays set on the original object
                    // even if the value is converted.
                    if (!property.PropertyType.IsAssignableFrom(value.GetType()))
                    {
                        var converter = property.PropertyType.GetCustomAttribute<TypeConverterAttribute>(true);
                        if (converter != null && Type.GetType(converter.ConverterTypeName) is Type tc)
                        {
                            // Converters are built with a parameterless constructor if there is
                            // one, else with one that takes the property type.
                            var ctor = tc.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(x => x.GetParameters().Length == 0);
                            TypeConverter tobj = null;
                            if (ctor != null)
                            {
                                tobj = (TypeConverter)Activator.CreateInstance(tc);
                            }
                            else
                            {
                                ctor = tc.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault(x => x.GetParameters().Length == 1);
                                if (ctor != null)
                                {
                                    tobj = (TypeConverter)Activator.CreateInstance(tc, property.PropertyType);
                                }
                            }
                            if (tobj?.CanConvertFrom(value.GetType()) == true)
                            {
                                value = tobj.ConvertFrom(value);
                            }
                        }
                    }
                }
                // A value that cannot be converted is stored unchanged.
                _propertyValueCache[property] = value;
            }
            // The callback is not run during initial load.
            if (!initialLoad)
            {
                OnValueSet(property, oldValue, value);
            }
        }

        /// <summary>
        /// The engine that is executed when a value is changed on a property
        /// </summary>
        /// <param name="property">The property that was changed</param>
        /// <param name="oldValue">The value prior to the change</param>
        /// <param name="newValue">The new value</param>
        protected virtual void OnValueSet(ImagingProperty property, object oldValue, object newValue)
        {
            property.Metadata?.PropertyChangedCallback?.Invoke(this, new ImagingPropertyChangedEventArgs(property, oldValue, newValue));
        }

        /// <summary>
        /// Checks to see if a value for the property is stored on this object.
        /// </summary>
        /// <param name="property">The imaging property to check whether a value is present</param>
        /// <returns>True or False whether a value is stored for the property.</returns>
        public bool HasValue(ImagingProperty property)
        {
            return _propertyValueCache.ContainsKey(property);
        }

        /// <summary>
        /// Gets a property by the property name
        /// </summary>
        /// <param name="obj">The object containing the properties to search</param>
        /// <param name="propName">The string name of the desired property</param>
        /// <returns>The matching property</returns>
        public static ImagingProperty GetProperty(ImagingObject obj, string propName)
        {
            if (string.IsNullOrEmpty(propName))
            {
                return null;
            }

            // Check if it was passed as <Namespace>.<propname>
            var propNameSplit = propName.Split('.');
            // Only names with exactly one dot are treated as Owner.Property for attached
            // properties.
            if (propNameSplit.Length == 2)
            {
                var attachedProperty = GetAttachedProperties(obj).FirstOrDefault(x =>
                    string.Equals(x.OwnerType.Name, propNameSplit[0]) &&
                    string.Equals(x.Name, propNameSplit[1]));
                if (attachedProperty != null)
                {
                    return attachedProperty;
                }

                // Check if it's an attached property that wasn't registered by checking all attached properties
                var attachedOwner = Assembly.GetExecutingAssembly().GetTypes()
                    .FirstOrDefault(x => string.Equals(x.Name, propNameSplit[0]));
                if (attachedOwner != null)
                {
                    attachedProperty = ImagingProperty.GetPropertiesForOwner(attachedOwner, true).FirstOrDefault(x => x.IsAttached && string.Equals(x.Name, propNameSplit[1]));
                    if (attachedProperty != null)
                    {
                        return attachedProperty;
                    }
                }
            }

            // Only properties that hold a stored value on obj are found; the name match is
            // case-sensitive.
            return GetProperties(obj).FirstOrDefault(x => string.Equals(x.Name, propName));
        }

        /// <summary>
        /// Get all properties for the specified <see cref="ImagingObject"/>
        /// </summary>
        /// <param name="obj">Object to search for properties</param>
        /// <returns>List of properties on the object</returns>
        public static IList<ImagingProperty> GetProperties(ImagingObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj._propertyValueCache.Keys.ToList(); //creates a copy into a new collection
        }

        /// <summary>
        /// Get all attached properties for the specified <see cref="ImagingObject"/>
        /// </summary>
        /// <param name="obj">Object to search for attached properties</param>
        /// <returns>List of attached properties on the object</returns>
        public static IList<ImagingProperty> GetAttachedProperties(ImagingObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj._propertyValueCache.Keys.Where(x => x.IsAttached).ToList();
            //creates a copy into a new collection
        }

        protected virtual void OnClone(ImagingObject copy)
        { }

        /// <summary>
        /// Clones the object
        /// </summary>
        /// <returns>An exact copy of the current <see cref="ImagingObject"/></returns>
        [Scripting.Scriptable]
        public object Clone()
        {
            // Needs a parameterless constructor on the runtime type; its defaults and Resources
            // exist before the copy is filled.
            var copy = (ImagingObject) Activator.CreateInstance(GetType());
            OnClone(copy);
            foreach (ImagingProperty property in GetProperties(this))
            {
                // The raw stored value is used, so inline scripts are copied rather than
                // evaluated.
                object value = GetValueExpression(property);
                var cloneableValue = value as ICloneable;
                if (cloneableValue != null)
                {
                    value = cloneableValue.Clone();
                }
                // Read-only values cannot be set, so their contents are copied into the copy's own
                // collection instead.
                if (property.IsReadOnly)
                {
                    object copyValue = copy.GetValue(property);
                    var vType = value?.GetType();
                    if (vType != null && typeof(System.Collections.IEnumerable).IsAssignableFrom(vType))
                    {
                        if (typeof(ResourceDictionary).IsAssignableFrom(vType))
                        {
                            var res = (ResourceDictionary)value;
                            var resCopy = (ResourceDictionary)copyValue;
                            foreach (var resKey in res.Keys)
                            {
                                var resValue = res[resKey];
                                var cloneRes = resValue as ICloneable;
                                if (cloneRes != null)
                                {
                                    resValue = cloneRes.Clone();
                                }
                                // Add throws if the copy's dictionary already holds the key.
                                resCopy.Add(resKey, resValue);
                            }
                        }
                        else if (typeof(System.Collections.IDictionary).IsAssignableFrom(vType))
                        {
                            var dict = (System.Collections.IDictionary)value;
                            var dictCopy = (System.Collections.IDictionary)copyValue;
                            foreach (var dictKey in dict.Keys)
                            {
                                var item = dict[dictKey];
                                var cloneItem = item as ICloneable;
                                if (cloneItem != null)
                                {
                                    item = cloneItem.Clone();
                                }
                                dictCopy.Add(dictKey, item);
                            }
                        }
                        else
                        {
                            // Other collections are copied through a public Add method found by
                            // reflection; without one the items are not copied.
                            var addMethod = vType.GetMethod("Add");
                            if (addMethod != null)
                            {
                                foreach (var item in (System.Collections.IEnumerable)value)
                                {
                                    var cloneItem = item as ICloneable;
                                    if (cloneItem != null)
                                    {
                                        var clonedObj = cloneItem.Clone();
                                        addMethod.Invoke(copyValue, new[] {clonedObj});
                                    }
                                    else
                                    {
                                        addMethod.Invoke(copyValue, new[] {item});
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Setting a value here reparents ImagingObject values to the copy and fires
                    // change callbacks.
                    copy.SetValue(property, value);
                }
            }
            return copy;
        }

        /// <summary>
        /// Determines if the xml serializer should serialize the Resource Dictionary element in the output
        /// </summary>
        /// <returns>True or False if the <see cref="ResourceDictionary"/> contains values</returns>
        public bool ShouldSerializeResources()
        {
            return Resources.Count > 0;
        }

        /// <summary>
        /// Stores a reference to a data object that should be added to the <see cref="ImagingObject"/>.
        /// </summary>
        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// A resource dictionary which contains elements that an <see cref="ImagingObject"/> can include in its child elements.
        /// </summary>
        public ResourceDictionary Resources => (ResourceDictionary) GetValue(ResourcesPropertyKey.Property);

        /// <summary>
        /// Identifies the DataContext property.
        /// </summary>
        public static readonly ImagingProperty DataContextProperty = ImagingProperty.Register("DataContext", typeof(object), typeof(ImagingObject));
        /// <summary>
        /// Property Key for the ResourceDictionary property
        /// </summary>
        protected static readonly ImagingPropertyKey ResourcesPropertyKey = ImagingProperty.RegisterReadOnly("Resources", typeof(ResourceDictionary), typeof(ImagingObject));
        /// <summary>
        /// Identifies the Resources property.
        /// </summary>
        public static readonly ImagingProperty ResourcesProperty = ResourcesPropertyKey.Property;
    }
}
