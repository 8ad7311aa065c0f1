/*
 * Describes a save, meaning its type, line item, series and whether the configuration is new, plus
 * yes/no checks on a category within a series.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Integration
{
    public interface ISaveContext
    {
        SaveType SaveType { get; }

        int LineItemId { get; }

        string SeriesId { get; }

        bool IsNewConfiguration { get; }

        IEnumerable<string> AllSeriesIds { get; }

        bool IsDirectPriceCat(string seriesId, string catId);

        bool IsZeroNegQtyCat(string seriesId, string catId);

        bool IsSuppressSalesLineCat(string seriesId, string catId);
    }
}
