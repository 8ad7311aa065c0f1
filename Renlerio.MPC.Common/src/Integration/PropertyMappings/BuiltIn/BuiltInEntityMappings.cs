/*
 * Holds the default entity mappings read from XML. An outer collection wraps a list of Entity
 * items, and the DefaultMappingsDeserializer turns a stream or an XML string into that collection
 * through Serializer.FromXml. The collection is returned as a plain sequence of Entity objects.
 * Each Entity names a type and use type and carries two arrays of outbound property mappings, one
 * for mappings and one for behaviors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using JetBrains.Annotations;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.BuiltIn
{
    /// <summary>
    /// Root of the built-in mappings document. It implements IList&lt;Entity&gt; by passing every
    /// member straight to the Entities list, so callers can treat the deserialized document as a
    /// list of entities.
    /// </summary>
    [Serializable]
    [XmlRoot("built-in-mappings")]
    public class BuiltInEntityMappingsCollection : IList<Entity>
    {
        /// <summary>
        /// Each list item is read and written as an "Entity" element.
        /// </summary>
        [XmlArrayItem("Entity")]
        public List<Entity> Entities { get; set; }

        public int Count
        {
            get { return Entities.Count; }
        }

        public bool IsReadOnly
        {
            // List<T> implements ICollection<T>.IsReadOnly explicitly, so the cast is needed to
            // reach it. For a List this is false.
            get { return ((ICollection<Entity>)Entities).IsReadOnly; }
        }

        public Entity this[int index]
        {
            get { return Entities[index]; }
            set { Entities[index] = value; }
        }

        /// <summary>
        /// Starts with an empty list so Count, Add and enumeration work on a new instance before
        /// anything is deserialized.
        /// </summary>
        public BuiltInEntityMappingsCollection()
        {
            Entities = new List<Entity>();
        }

        public IEnumerator<Entity> GetEnumerator()
        {
            return Entities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Entities.GetEnumerator();
        }

        public int IndexOf(Entity item)
        {
            return Entities.IndexOf(item);
        }

        public void Insert(int index, Entity item)
        {
            Entities.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            Entities.RemoveAt(index);
        }

        public void Add(Entity item)
        {
            Entities.Add(item);
        }

        public void Clear()
        {
            Entities.Clear();
        }

        public bool Contains(Entity item)
        {
            return Entities.Contains(item);
        }

        public void CopyTo(Entity[] array, int arrayIndex)
        {
            Entities.CopyTo(array, arrayIndex);
        }

        public bool Remove(Entity item)
        {
            return Entities.Remove(item);
        }
    }

    /// <summary>
    /// Two entry points turn built-in mapping XML into entities. The stream overload rejects null,
    /// while the string overload treats blank input as "no mappings".
    /// </summary>
    public static class DefaultMappingsDeserializer
	{
		[NotNull]
		public static IEnumerable<Entity> GetEntities([NotNull] Stream resourceStream)
		{
			if (resourceStream == null) throw new ArgumentNullException("resourceStream");
			// The deserialized collection is returned as an IEnumerable<Entity>, so callers
			// enumerate its Entities list.
			return Serializer.FromXml<BuiltInEntityMappingsCollection>(resourceStream);
		}

		public static IEnumerable<Entity> GetEntities([CanBeNull] string defaultMappingsXml)
		{
			// Empty or whitespace XML gives null rather than an empty sequence, so callers of this
			// overload must check for null.
			if (string.IsNullOrWhiteSpace(defaultMappingsXml)) return null;
			return Serializer.FromXml<BuiltInEntityMappingsCollection>(defaultMappingsXml);
		}
	}

    /// <summary>
    /// One mapped entity type. Type and UseType are XML attributes, and both arrays below are read
    /// from child "Mapping" elements.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Entity: {Type}")]
	public class Entity
	{
		[XmlAttribute]
		public string Type { get; set; }

		[XmlAttribute]
		public string UseType { get; set; }

        [XmlArrayItem("Mapping")]
		public MappedOutboundPropModel[] Mappings { get; set; }

        /// <summary>
        /// Behaviors shares the MappedOutboundPropModel shape with Mappings, but it is kept as its
        /// own array.
        /// </summary>
        [XmlArrayItem("Mapping")]
        public MappedOutboundPropModel[] Behaviors { get; set; }
	}
}
