/*
 * Holds a set of series IDs for publishing, with one shared instance standing for "ALL" that is
 * detected by reference identity rather than by content. SeriesIdList rejects empty lists when
 * built and passes the SeriesID column to the base class to build a SQL IN clause.
 * SeriesIdListData pairs the requested list with an explicit list of every ID, either read from
 * CT_Series or supplied by the caller. GetList then swaps the ALL instance for those real IDs.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using System;
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.IdLists {
    public sealed class SeriesIdList : PublisherIdListBase {
        /// <summary>
        /// Represents the special "ALL" SeriesIdList
        /// </summary>
        private SeriesIdList() {}

        /// <summary>
        /// Represents a list of Series Ids
        /// </summary>
        private SeriesIdList(string idList)
            : base(idList, true) {
            // The base constructor fills List from the input. An input that yields no IDs is
            // rejected, so only the ALL instance ever has zero entries.
            if (List.Count == 0) {
                throw new ArgumentException("Invalid/empty list of Series IDs.");
            }
        }

        private SeriesIdList(IEnumerable<string> idList)
            : base(idList, true) {
            if (List.Count == 0) {
                throw new ArgumentException("Invalid/empty list of Series IDs.");
            }
        }

        public static SeriesIdList Create(string idList) {
            // Only this overload maps "ALL" to the shared instance. The enumerable overload builds
            // an ordinary list even if it contains "ALL".
            if (idList.AreEqual("ALL")) {
                return AllSeries;
            } else {
                return new SeriesIdList(idList);
            }
        }

        public static SeriesIdList Create(IEnumerable<string> idList) {
            return new SeriesIdList(idList);
        }

        private static readonly SeriesIdList _allSeries = new SeriesIdList();
        public static SeriesIdList AllSeries { get { return _allSeries; } }

        public bool IsAllSeries { get { return this == AllSeries; } }

        public override int Count {
            get {
                // The ALL instance reports 0 even though it means every series. The real total is
                // kept in SeriesIdListData.Info_TotalSeriesCount.
                if (AllSeries == this) {
                    return 0;
                } else {
                    return List.Count;
                }
            }
        }

        internal string CreateSqlInClause() {
            return CreateSqlInClause("SeriesID");
        }
    }

    public sealed class SeriesIdListData {
        private readonly SeriesIdList _seriesIdList;
        private readonly SeriesIdList _seriesIdList_explicit;
        private readonly int _totalSeriesCount;

        /// <summary>
        /// This constructor has side-effects!  It always queries 
        /// the DB for the explicit list of series.
        /// </summary>
        public SeriesIdListData(SeriesIdList seriesIdList, MpcQuery queryEngine) {
            if (seriesIdList == null) {
                throw new ArgumentException("Null parameter not allowed.", "seriesIdList");
            }

            _seriesIdList = seriesIdList;
            // An empty CT_Series table makes Create throw ArgumentException here, so construction
            // fails.
            _seriesIdList_explicit = getSeriesIdListFromDb(queryEngine);
            // The total comes from the database list whether or not the requested list is ALL.
            _totalSeriesCount = _seriesIdList_explicit.Count;
        }

        private static SeriesIdList getSeriesIdListFromDb(MpcQuery queryEngine) {
            VoidDataReaderCallback<List<string>> cb = (dr, list) => {
                while (dr.Read()) {
                    list.Add(dr.GetString(0));
                }
            };
            var list = new List<string>();
            using (var cmd = new System.Data.OleDb.OleDbCommand("SELECT SeriesID FROM CT_Series")) {
                queryEngine.GetData(cmd, list, cb);
            }
            // Uses the enumerable overload, so a stored ID is never turned into the ALL instance.
            return SeriesIdList.Create(list.ToArray());
        }

        /// <summary>
        /// If isAll is true, then the passed-in seriesIdString must
        /// represent the "true" list of all ids.  It will be stored
        /// as the explicit list, and SeriesIdList.AllSeries will be 
        /// returned as the internal _seriesIdList.
        /// </summary>
        /// <param name="totalSeriesCount">number of distinct series</param>
        public SeriesIdListData(string seriesIdString, bool isAll, int totalSeriesCount) {
            // When isAll is false the explicit list stays null; GetList never returns it in that
            // case.
            if (isAll) {
                _seriesIdList = SeriesIdList.AllSeries;
                _seriesIdList_explicit = SeriesIdList.Create(seriesIdString);
            } else {
                _seriesIdList = SeriesIdList.Create(seriesIdString);
            }

            _totalSeriesCount = totalSeriesCount;
        }

        public bool IsAll { get { return _seriesIdList.IsAllSeries; } }

        public SeriesIdList GetList() {
            // Expands ALL into real IDs: with "ALL" requested and three rows in CT_Series, this
            // returns the three-ID list.
            if (IsAll) {
                return _seriesIdList_explicit;
            }
            return _seriesIdList;
        }

        public int Info_TotalSeriesCount { get { return _totalSeriesCount; } }
    }
}
