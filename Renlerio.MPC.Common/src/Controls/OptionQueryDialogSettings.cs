using System.Collections.Generic;
using Renlerio.Core.Utility;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Controls
{
    /// <summary>
    /// Represents metadata about a system value option query settings.
    /// </summary>
    public class OptionQueryDialogSettings : OptionQueryValueBase
    {
        /// <summary>
        /// SourceType
        /// </summary>
        [JsonProperty("sourceType", Order = 1, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SourceType { get; set; }

        /// <summary>
        /// connectionId
        /// </summary>
        [JsonProperty("connectionId", Order = 2, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public System.Guid ConnectionId { get; set; }

        /// <summary>
        /// SourceId
        /// </summary>
        [JsonProperty("source", Order = 3, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DataSource { get; set; }

        /// <summary>
        /// TargetOptionId
        /// </summary>
        [JsonProperty("targetOption", Order = 4, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TargetOptionId { get; set; }

        /// <summary>
        /// RelCategoryId
        /// </summary>
        [JsonProperty("relCategoryId", Order = 5, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string RelCategoryId { get; set; }

        /// <summary>
        /// AssociatedUiCategoryId
        /// </summary>
        [JsonIgnore]
        public string AssociatedUiCategoryId { get; set; }

        /// <summary>
        /// Gets HTML attributes
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Pair<string, string>> GetHtmlAttributes()
        {
            // Unlike the input helpers, no "helper" attribute is written here; only a non-empty
            // data source produces output, so with no source the sequence is empty.
            if (!string.IsNullOrEmpty(DataSource))
                yield return new Pair<string, string>("helperSrc", DataSource);
        }
    }
}
