using System.Collections.Generic;
using Renlerio.Core.Utility;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// Represents metadata about an input helper that is a value of some sort; indicating to a client how they've been configured and what they expect values to look like.
    /// </summary>
    public class InputHelperRevert : InputHelperValueBase
    {
        /// <summary>
        /// Initializes an instance of an InputHelperRevert
        /// </summary>
        public InputHelperRevert()
        {
            // The type string comes from the enum name, so renaming the enum member changes both
            // the serialized type and the lowered "helper" attribute.
            this.Type = InputHelperType.Revert.ToString();
        }

        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Pair<string, string>> GetHtmlAttributes()
        {
            // Only the lowered type name is emitted; a revert helper carries no source or url, so
            // the client needs nothing but the helper kind.
            yield return new Pair<string, string>("helper", Type.ToLowerInvariant());
        }
    }

    /// <summary>
    /// Represents metadata about an input helper that is a value of some sort; indicating to a client how they've been configured and what they expect values to look like.
    /// </summary>
    public class InputHelperReset: InputHelperValueBase
    {
        /// <summary>
        /// Initializes an instance of an InputHelperReset
        /// </summary>
        public InputHelperReset()
        {
            this.Type = InputHelperType.Reset.ToString();
        }

        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Pair<string, string>> GetHtmlAttributes()
        {
            // Same shape as the revert helper: one "helper" attribute holding the lowered type
            // name.
            yield return new Pair<string, string>("helper", Type.ToLowerInvariant());
        }
    }

    /// <summary>
    /// Represents metadata about an input helper that is a value of some sort; indicating to a client how they've been configured and what they expect values to look like.
    /// </summary>
    public class InputHelperValueDialog : InputHelperValueBase
    {
        /// <summary>
        /// The connection id associated with the value type.
        /// </summary>
        [JsonProperty("connectionId", Order = 1, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public System.Guid ConnectionId { get; set; }

        /// <summary>
        /// The source for the data associated with the input helper.
        /// </summary>
        [JsonProperty("source", Order = 2, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DataSource { get; set; }

        /// <summary>
        /// An output url for the input helper.
        /// </summary>
        [JsonProperty("url", Order = 3, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Url { get; set; }

        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Pair<string, string>> GetHtmlAttributes()
        {
            // "helper" is always emitted; source and url follow only when non-empty, so an empty
            // string and null give the same markup.
            yield return new Pair<string, string>("helper", Type.ToLowerInvariant());
            if (!string.IsNullOrEmpty(DataSource))
                yield return new Pair<string, string>("helperSrc", DataSource);
            if (!string.IsNullOrEmpty(Url))
                yield return new Pair<string, string>("helperUrl", Url);
        }
    }
}
