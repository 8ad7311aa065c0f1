/*
 * Turns a publish set GUID, numeric ID or series ID into an identifier object by looking up one
 * record through a single data service instance shared by all calls. Each lookup copies the
 * record's ID, GUID and name into a new identifier, and a missing record yields the type's
 * Unspecified value instead of null.
 */
using System;
using Renlerio.Common.DAL.Interfaces;
using Renlerio.Common.DAL.Services;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.Common
{
    public static class IdentifierBuilder
    {
        internal static readonly IIdentifiersDataService _dataService = new IdentifiersDataService();

        public static IPublishSetIdentifier ByGuid(Guid publishSetGuid)
        {
            var dataItem = _dataService.GetByGuid(publishSetGuid);
            return dataItem == null
                ? PublishSetIdentifier.Unspecified
                : new PublishSetIdentifier(dataItem.PublishSetId, dataItem.PublishSetGuid, dataItem.PublishSetName);
        }

        public static IPublishSetIdentifier ById(int publishSetId)
        {
            var dataItem = _dataService.GetById(publishSetId);
            return dataItem == null
                ? PublishSetIdentifier.Unspecified
                : new PublishSetIdentifier(dataItem.PublishSetId, dataItem.PublishSetGuid, dataItem.PublishSetName);
        }

        public static SeriesIdentifier BySeriesId(string seriesId)
        {
            // Unlike the other two lookups, a blank series ID is rejected up front: "  " throws
            // here, while an unknown but non-blank ID returns SeriesIdentifier.Unspecified.
            if (string.IsNullOrWhiteSpace(seriesId))
            {
                throw new ArgumentException("seriesId must not be NULL or Empty (use SeriesIdentifier.Unspecified instead).", nameof(seriesId));
            }

            var dataItem = _dataService.GetBySeriesId(seriesId);
            return dataItem == null
                ? SeriesIdentifier.Unspecified
                : new SeriesIdentifier(dataItem.PublishSetId, dataItem.PublishSetGuid, dataItem.PublishSetName, seriesId);
        }
    }
}
