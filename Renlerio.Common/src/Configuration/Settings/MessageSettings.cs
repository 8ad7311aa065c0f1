/*
 * Holds two lists of MessageSettingType, Order and Priority, and converts them to and from JSON.
 * The enum items are written as names through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Renlerio.Common.Configuration.Settings
{
    public class MessageSettings
    {
        #region Static
        public static string Serialize(MessageSettings messageSettings) => JsonConvert.SerializeObject(messageSettings);

        public static MessageSettings Deserialize(string json) => JsonConvert.DeserializeObject<MessageSettings>(json);

        /// <summary>
        /// Returns null for null or empty input and for any parse failure, so a null result does
        /// not tell which case occurred.
        /// </summary>
        public static MessageSettings TryDeserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            try
            {
                return Deserialize(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Has no empty-input check; any exception sets the result to null and returns false.
        /// </summary>
        public static bool TryDeserialize(string json, out MessageSettings messageSettings)
        {
            try
            {
                messageSettings = JsonConvert.DeserializeObject<MessageSettings>(json);
                return true;
            }
            catch
            {
                messageSettings = null;
                return false;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The list starts empty, so a new instance serializes it as an empty array rather than
        /// null.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<MessageSettingType> Order { get; set; } = new List<MessageSettingType>();

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<MessageSettingType> Priority { get; set; } = new List<MessageSettingType>();
        #endregion
    }
}
