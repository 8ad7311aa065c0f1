/*
 * Pairs a mapped inbound property with the raw value received for it, and collects these pairs in
 * a case-insensitive dictionary keyed by property ID. Adding to the collection and enumerating it
 * work directly with InboundValue objects, so callers do not handle the keys themselves.
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.Inbound
{
    using System.Collections.Generic;
    using Renlerio.Core.Utility.Collections;
    using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;

    public class InboundValue
    {
        public InboundValue(MappedInboundProp mappingData, object inboundValue)
        {
            this.MappingData = mappingData;
            this.Value = inboundValue;
        }

        public MappedInboundProp MappingData { get; }

        public object Value { get; }

        /// <summary>
        /// Reads through MappingData, so this and the collection's Add and Contains need a non-null
        /// mapping.
        /// </summary>
        public string PropID => this.MappingData.PropID;

        public bool IsNull => this.Value == null;
    }

    public class InboundValueCollection: CaseInsensitiveDictionary<InboundValue>, IEnumerable<InboundValue>
    {
        public InboundValueCollection(int capacity) : base(capacity)
        {
        }

        public InboundValueCollection() : base()
        {
        }

        public InboundValueCollection(IDictionary<string, InboundValue> dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// The new keyword hides the dictionary's key-value enumerator, so foreach over this
        /// collection yields values only, while code typed as the base dictionary still gets
        /// key-value pairs.
        /// </summary>
        public new IEnumerator<InboundValue> GetEnumerator()
        {
            return this.Values.GetEnumerator();
        }

        public void Add(InboundValue inboundValue)
        {
            // Index assignment means a second value with the same PropID, even one differing only
            // in letter case, replaces the first instead of adding a duplicate.
            this[inboundValue.PropID] = inboundValue;
        }

        public bool Contains(InboundValue inboundValue)
        {
            // Only the key is checked, so a different InboundValue that has the same PropID also
            // counts as contained.
            return this.ContainsKey(inboundValue.PropID);
        }
    }
}
