using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renlerio.MPC.WinApps.Common
{
	/// <summary>
	/// Shows the entries of a dictionary as properties (for a PropertyGrid): one property a key, typed by its
	/// value (string when the value is null). Edits go into the dictionary and raise PropertyChanged.
	/// </summary>
	public sealed class DictionaryAdapter : ICustomTypeDescriptor, INotifyPropertyChanged, IDisposable
	{
		private IDictionary<string, object> _values;

		public DictionaryAdapter(IDictionary<string, object> values)
		{
			_values = values ?? throw new ArgumentNullException(nameof(values));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public object GetValue(string name)
		{
			return _values.TryGetValue(name, out object v) ? v : null;
		}

		public void SetValue(string name, object value)
		{
			_values[name] = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Drops the dictionary and the handlers; the adapter is not used again.
		/// </summary>
		public void Dispose()
		{
			PropertyChanged = null;
			_values = new Dictionary<string, object>();
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return new PropertyDescriptorCollection(_values.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase)
				.Select(k => (PropertyDescriptor)new EntryDescriptor(k, _values[k]?.GetType() ?? typeof(string))).ToArray());
		}

		public PropertyDescriptorCollection GetProperties() => GetProperties(null);
		public AttributeCollection GetAttributes() => AttributeCollection.Empty;
		public string GetClassName() => nameof(DictionaryAdapter);
		public string GetComponentName() => null;
		public TypeConverter GetConverter() => new TypeConverter();
		public EventDescriptor GetDefaultEvent() => null;
		public PropertyDescriptor GetDefaultProperty() => null;
		public object GetEditor(Type editorBaseType) => null;
		public EventDescriptorCollection GetEvents() => EventDescriptorCollection.Empty;
		public EventDescriptorCollection GetEvents(Attribute[] attributes) => EventDescriptorCollection.Empty;
		public object GetPropertyOwner(PropertyDescriptor pd) => this;

		private sealed class EntryDescriptor : PropertyDescriptor
		{
			private readonly Type _type;

			public EntryDescriptor(string name, Type type) : base(name, null)
			{
				_type = type;
			}

			public override Type ComponentType => typeof(DictionaryAdapter);
			public override bool IsReadOnly => false;
			public override Type PropertyType => _type;
			public override bool CanResetValue(object component) => false;
			public override bool ShouldSerializeValue(object component) => false;
			public override object GetValue(object component) => ((DictionaryAdapter)component).GetValue(Name);
			public override void SetValue(object component, object value) => ((DictionaryAdapter)component).SetValue(Name, value);

			public override void ResetValue(object component)
			{
				((DictionaryAdapter)component).SetValue(Name, null);
			}
		}
	}
}
