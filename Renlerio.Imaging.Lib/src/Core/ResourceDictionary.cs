using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Defines a dictionary key/value pair that you can reference from markup.
    /// </summary>
    [Serializable]
    public sealed class ResourceDictionary : Dictionary<string, object>, IXmlSerializable
    {
        private IResourceProvider _owner;

        internal ResourceDictionary()
        { }

        /// <summary>
        /// Needed for binary deserialization of the base Dictionary.
        /// </summary>
        private ResourceDictionary(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Children already in the dictionary are reparented to the new owner as well.
        /// </summary>
        internal void SetOwner(IResourceProvider owner)
        {
            _owner = owner;
            foreach (object child in Values)
            {
                (child as IResourceProvider)?.SetParent(_owner);
            }
        }

        /// <summary>
        /// Event for when the dictionary changes
        /// </summary>
        internal event CollectionChangeEventHandler DictionaryChanged;

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add. The value can be null for reference types.</param>
        public void Add(string key, object value)
        {
            (value as IResourceProvider)?.SetParent(_owner);
            // base.Add throws on a duplicate key after the value's parent has already been set.
            base.Add(key, value);
            DictionaryChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, value));
        }

        /// <summary>
        /// Removes the value with the specified key from the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to remove.</param>
        /// <returns>true if the element is successfully found and removed; otherwise, false. This method returns false if key is not found in the dictionary.</returns>
        public bool Remove(string key)
        {
            object existing;
            // Read before removal so the removed provider can be detached and reported.
            TryGetValue(key, out existing);
            IResourceProvider removing = existing as IResourceProvider;
            if (base.Remove(key))
            {
                if (removing != null)
                {
                    removing.SetParent(null);
                }
                DictionaryChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, removing));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all keys and values from the dictionary.
        /// </summary>
        public void Clear()
        {
            // The values are gathered before base.Clear so the Refresh event can report the whole
            // removed list.
            List<object> removing = new List<object>();
            foreach (object child in Values)
            {
                (child as IResourceProvider)?.SetParent(null);
                removing.Add(child);
            }
            base.Clear();
            DictionaryChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, removing));
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get or set.</param>
        /// <returns>The value of the key/value pair at the specified index.</returns>
        public new object this[string key]
        {
            get { return base[key]; }
            set
            {
                if (ContainsKey(key))
                {
                    (base[key] as IResourceProvider)?.SetParent(null);
                }
                // The old value is detached before being replaced; this setter raises no
                // DictionaryChanged event.
                base[key] = value;
                (value as IResourceProvider)?.SetParent(_owner);
            }
        }

        #region IXmlSerializable

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null (Nothing in Visual Basic) from this method, and instead, if specifying a custom schema is required, apply the <see cref="T:System.Xml.Serialization.XmlSchemaProviderAttribute" /> to the class.
        /// </summary>
        /// <returns>An <see cref="T:System.Xml.Schema.XmlSchema" /> that describes the XML representation of the object that is produced by the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)" /> method and consumed by the <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)" /> method.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="T:System.Xml.XmlReader" /> stream from which the object is deserialized.</param>
        public void ReadXml(XmlReader reader)
        {
            int startDepth = reader.Depth;
            // Reads sibling elements at the starting depth; elements without a key are skipped,
            // and an end element stops the loop after consuming it.
            while (reader.Depth == startDepth)
            {
                string key = reader.GetAttribute("key");
                if (string.IsNullOrEmpty(key))
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        reader.Read();
                        break;
                    }
                    reader.Read();
                    continue;
                }
                object value = XmlUtil.ReadXml(reader);
                if (value != null)
                {
                    // Entries that read back as null are dropped; a repeated key makes Add throw.
                    Add(key, value);
                }
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter" /> stream to which the object is serialized.</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = true,
            };
            foreach (string key in Keys)
            {
                var value = this[key];
                using (StringWriter innerStringWriter = new StringWriter())
                using (var xWriter = XmlWriter.Create(innerStringWriter, writerSettings))
                {
                    XmlUtil.WriteXml(xWriter, value);
                    xWriter.Flush();
                    string innerXml = innerStringWriter.ToString();

                    // The key attribute is spliced into the first tag as text; the key is not
                    // escaped.
                    int indexOfBlank = innerXml.IndexOf(" ", StringComparison.InvariantCultureIgnoreCase);
                    int indexOfClosingTag = innerXml.IndexOf(">", StringComparison.InvariantCultureIgnoreCase);
                    // A space before the first '>' means the first tag has a name followed by
                    // attributes, so the key goes after the name.
                    if (indexOfBlank > -1 && indexOfBlank < indexOfClosingTag)
                    {
                        // Add the key attribute at the end of the property
                        innerXml = innerXml.Substring(0, indexOfBlank) + $" key=\"{key}\" " + innerXml.Substring(indexOfBlank, innerXml.Length - indexOfBlank);
                    }
                    else if (indexOfClosingTag > -1 && innerXml.LastIndexOf(">", StringComparison.InvariantCultureIgnoreCase) != indexOfClosingTag)
                    {
                        //has attributes, but no innerXml
                        innerXml = innerXml.Substring(0, indexOfClosingTag) + $" key=\"{key}\"" + innerXml.Substring(indexOfClosingTag, innerXml.Length - indexOfClosingTag);
                    }

                    // Reading the text back as a fragment lets the element be copied into the
                    // outer writer without another XML declaration.
                    using (var reader = XmlReader.Create(new StringReader(innerXml), new XmlReaderSettings
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        IgnoreWhitespace = true,
                    }))
                    {
                        writer.WriteNode(reader, true);
                    }
                }
            }
        }
        #endregion
    }
}
