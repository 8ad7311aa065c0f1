/*
 * Records whether access is granted to a whole series or to one model within it, keyed by an Id
 * that tells the two apart.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Renlerio.Common.Diagnostics;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.Common.DAL.Models
{
    [DebuggerDisplay("{IsModel?\"Model\":\"Series\"} {Id}: {HasAccess}")]
    public sealed class AccessItem
    {
        private const string All = "All";
        
        public readonly string PublishSetId;
        public readonly string SeriesId;
        public readonly string ModelId;
        public readonly string Id;
        public readonly bool IsModel;
        public readonly bool IsSeries;
        /// <summary>
        /// The only mutable field; all the others are fixed at construction.
        /// </summary>
        public bool HasAccess;

        public AccessItem(string seriesId, string modelIdOrAll, bool hasAccess, string publishSetId = null)
        {
            PublishSetId = publishSetId;
            // Only the exact, case-sensitive text "All" marks a series item. "all" or any other
            // value is taken as a model id.
            IsModel = modelIdOrAll != All;
            IsSeries = !IsModel;
            SeriesId = seriesId;
            ModelId = modelIdOrAll;
            // Example: series "S1" with model "M2" gets Id "S1.M2", while series "S1" with "All"
            // gets Id "S1".
            Id = IsModel ? makeSeriesModelId(seriesId, modelIdOrAll) : seriesId;
            HasAccess = hasAccess;
        }

        private static string makeSeriesModelId(string seriesId, string modelId) => seriesId + "." + modelId;

        public string ToDebugString(string linePrefix = "")
        {
            return $"\r\n{linePrefix}Id:        {Id.StringInfo()}\r\n{linePrefix}SeriesId:  {SeriesId.StringInfo()}\r\n{linePrefix}ModelId:   {ModelId.StringInfo()}\r\n{linePrefix}IsSeries:  {IsSeries.ObjectInfo()}\r\n{linePrefix}IsModel:   {IsModel.ObjectInfo()}\r\n{linePrefix}HasAccess: {HasAccess.ObjectInfo()}\r\n";
        }
    }
}
