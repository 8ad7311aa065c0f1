/*
 * Base for diagnostic messages serialized to JSON. Subclasses add content, and this base supplies
 * the message type, the concrete type's full name, a source and a timestamp.
 */
using System;
using Newtonsoft.Json;

namespace Renlerio.Common.Messaging
{
    /// <summary>
    /// Represents a diagnostic message with an extensible message schema
    /// </summary>
    public abstract class MessageBase
    {
        [JsonProperty("type")]
        public MessageType Type { get; set; }

        /// <summary>
        /// This is the runtime type name, so a StringMessage serializes with its own name, not
        /// MessageBase's.
        /// </summary>
        [JsonProperty("internalType")]
        public string InternalType => GetType().FullName;

        private string _source;
        private const string DefaultSource = "Renlerio";

        [JsonProperty("src")]
        public string Source
        {
            // A null source, including one set to null explicitly, reads back as Renlerio.
            get => _source ?? DefaultSource;
            set => _source = value;
        }

        /// <summary>
        /// Computed on every read, so it records the UTC time of serialization rather than
        /// creation; the milliseconds follow a colon, not a dot.
        /// </summary>
        [JsonProperty("time")]
        public string TimeStamp => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss:fff");        
    }
}
