using System;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    /// <summary>
    /// A complete collection of inbound and outbound mapping sets. This is used for 
    /// serialization of mapping sets for a given service integration.
    /// </summary>
    [Serializable]
    public class MappingSetCollection
    {
        #region Properties

        /// <summary>
        /// The collection of inbound mapping sets contained in this mapping set collection.
        /// </summary>
        public List<MappingInboundSet> InboundMappings { get; }

        /// <summary>
        /// The collection of outbound mapping sets contained in this mapping set collection.
        /// </summary>
        public List<MappingOutboundSet> OutboundMappings { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists are copied, so later changes to the arguments do not reach this collection.
        /// Null gives an empty list.
        /// </summary>
        public MappingSetCollection(IList<MappingInboundSet> inboundMappings = null, IList<MappingOutboundSet> outboundMappings = null)
        {
            InboundMappings = inboundMappings == null ? new List<MappingInboundSet>() : new List<MappingInboundSet>(inboundMappings);
            OutboundMappings = outboundMappings == null ? new List<MappingOutboundSet>() : new List<MappingOutboundSet>(outboundMappings);
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization. The lists are get-only, so the
        /// serializer fills these instances instead of replacing them.
        /// </summary>
        public MappingSetCollection()
        {
            InboundMappings = new List<MappingInboundSet>();
            OutboundMappings = new List<MappingOutboundSet>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the collection as XML text; Deserialize reads the same format back from a
        /// stream.
        /// </summary>
        public string Serialize()
        {
            return Serializer.ToXml(this);
        }

        public static MappingSetCollection Deserialize(Stream stream)
        {
            return Serializer.FromXml<MappingSetCollection>(stream);
        }

        #endregion
    }
}
