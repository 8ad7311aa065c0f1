/*
 * Records one pick of an option, with sequence numbers, properties keyed by id, and an optional
 * child configuration. The constructor requires an option that already has an Id. Properties are
 * added through AssignProperty and read by id or by position, and missing entries give null.
 * Setting a child configuration marks the option's category as configurable.
 */
using System.Collections.Generic;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
    public sealed class Selection : ISelection
    {
        private readonly KeyedList<SelectionProperty> _properties;
        private Configuration _childConfig;

        /// <summary>
        /// Internal, so selections are created through Option.CreateSelection, which also adds them
        /// to the option's list.
        /// </summary>
        internal Selection(Option option)
        {
            this.Option = option ?? throw new System.ArgumentException("A Selection cannot be linked to a NULL option or an option with no ID.");
            if (option?.Id == null) throw new System.ArgumentException("A Selection cannot be linked to a NULL option or an option with no ID.");
            _properties = new KeyedList<SelectionProperty>();
        }

        private SelectionProperty getProperty(string propertyId)
        {
            return _properties.TryGetValue(propertyId, out var property) ? property : null;
        }

        /// <summary>
        /// Positional lookup in insertion order that gives null instead of throwing when the index
        /// is out of range.
        /// </summary>
        private SelectionProperty getProperty(int index)
        {
            return index >= 0 && index < _properties.Count ? _properties[index] : null;
        }

        IOption ISelection.Option => this.Option;

        /// <summary>
        /// A RuntimeId takes priority. Without one, the Id comes from the owning option.
        /// </summary>
        public string Id => RuntimeId ?? this.Option.Id;

        public string Description { get; set; }

        public string RuntimeId { get; set; }

        public string Rid { get; set; }

        public int OverallSeq { get; set; }

        public int LocalSeq { get; set; }

        public int RecordSeq { get; set; }

        IConfiguration ISelection.ChildConfig => ChildConfig;

        public int PropertyCount => _properties.Count;

        IEnumerable<ISelectionProperty> ISelection.Properties => _properties;

        bool ISelection.TryGetProperty(string propertyId, out ISelectionProperty result)
        {
            result = getProperty(propertyId);
            return result != null;
        }

        ISelectionProperty ISelection.GetProperty(string propertyId) => getProperty(propertyId);

        ISelectionProperty ISelection.GetProperty(int index) => getProperty(index);

        ISelectionProperty ISelection.this[string propertyId] => getProperty(propertyId);

        ISelectionProperty ISelection.this[int index] => getProperty(index);

        public Option Option { get; }

        /// <summary>
        /// Stores the property under its Id, so Id must be set first. The same instance is returned
        /// to allow chaining.
        /// </summary>
        internal SelectionProperty AssignProperty(SelectionProperty property)
        {
            _properties.Add(property.Id, property);
            return property;
        }

        public Configuration ChildConfig
        {
            get => _childConfig;
            // A non-null value marks the category as configurable. Setting null clears the child
            // but leaves IsConfigurable as it was.
            set
            {
                if (value != null && this.Option.Category != null)
                {
                    this.Option.Category.IsConfigurable = true;
                }

                _childConfig = value;
            }
        }

        public IEnumerable<SelectionProperty> Properties => _properties;

        public bool TryGetProperty(string propertyId, out SelectionProperty result)
        {
            return _properties.TryGetValue(propertyId, out result);
        }

        public SelectionProperty GetProperty(string propertyId) => getProperty(propertyId);

        public SelectionProperty this[string propertyId] => getProperty(propertyId);
    }
}
