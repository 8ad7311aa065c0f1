/*
 * Pairs an existing record with a new, empty instance of the same type so that changes can be
 * staged on the copy. The constructor seeds the copy by reflection with the identifier (except for
 * new records), the record-type value and every property whose name ends in "List".
 */
namespace Renlerio.NetSuite.Core.Sdk.Svc
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;

    public class RecordWrapper<T> where T : Record
    {
        private readonly T _original;

        private readonly T _updated;

        private readonly Type _typeT;

        private readonly bool _isNew;

        public RecordWrapper(T original, bool isNew = false)
        {
            this._isNew = isNew;
            this._original = original;
            // T has no new() constraint, so this throws at run time if T lacks a public
            // parameterless constructor.
            this._updated = Activator.CreateInstance<T>();
            this._typeT = this._original.GetType();
            // New records get no identifier on the copy.
            this.copyPropertyFromOriginal("internalId", true);
            this.copyPropertyFromOriginal("recType", false);
            this.copyListRefs();
        }

        public bool IsNew
        {
            get
            {
                return this._isNew;
            }
        }

        public T Record
        {
            get
            {
                return this._original;
            }
        }

        public T Updated
        {
            get
            {
                return this._updated;
            }
        }

        private void originalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.copyPropertyFromOriginal(e.PropertyName);
        }

        private void copyListRefs()
        {
            // The suffix match ignores case, so "itemList" and "ITEMLIST" both qualify.
            foreach (var pi in this._typeT.GetProperties()
                .Where(n => n.Name.EndsWith("List", true, CultureInfo.InvariantCulture))
                .ToList())
            {
                this.copyPropertyFromOriginal(pi.Name);
            }
        }

        /// <summary>
        /// Values are assigned as they are, not deep-copied.
        /// </summary>
        private void copyPropertyFromOriginal(string propName, bool skipIfNew = false)
        {
            if (skipIfNew && this._isNew)
            {
                return;
            }

            var pi = this._typeT.GetProperty(propName);
            // Names with no matching property are silently ignored.
            if (pi == null)
            {
                return;
            }

            var val = pi.GetValue(this._original, null);
            pi.SetValue(this._updated, val, null);
            // For example, "recType" also sets "recTypeSpecified" to true, even when the copied
            // value is null.
            var specifiedPropName = propName + "Specified";
            pi = this._typeT.GetProperty(specifiedPropName);
            if (pi != null)
            {
                pi.SetValue(this._updated, true, null);
            }
        }
    }
}
