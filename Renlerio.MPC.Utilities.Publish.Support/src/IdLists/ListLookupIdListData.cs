/*
 * Pairs a requested list or lookup ID list with the concrete IDs it stands for and a total count.
 * When the request is the all-IDs marker, the concrete set comes from the master table in the
 * database, from a caller-supplied master list, or from the given IDs. Otherwise the request is
 * its own concrete list. GetExplicitList hides this choice from callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;

using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support.IdLists
{
    public sealed class ListLookupIdListData
    {
        /// <summary>
        /// The list as requested; it may be ListLookupIdList.AllIds.
        /// </summary>
        private readonly ListLookupIdList _idList;
        /// <summary>
        /// Concrete IDs, read through GetExplicitList only when IsAll. The third constructor leaves
        /// this null when not IsAll.
        /// </summary>
        private readonly ListLookupIdList _idList_explicit;
        private readonly int _totalIdCount;

        public ListLookupIdListData(ListLookupIdList idList, MpcQuery queryEngine, bool isLookup)
        {
            if (idList == null)
            {
                throw new ArgumentException("Null parameter not allowed.", "idList");
            }

            _idList = idList;
            // isLookup picks CT_LookupMaster/LookupID over CT_ListMaster/ListID. The database is
            // queried even when idList is not the all-IDs marker.
            _idList_explicit = isLookup ? getLookupIdListFromDb(queryEngine) : getListIdListFromDb(queryEngine);
            // The total counts every master ID, not only the requested ones.
            _totalIdCount = _idList_explicit.Count;
        }

        public ListLookupIdListData(ListLookupIdList idList, ListLookupIdList masterIdList)
        {
            if (idList == null)
            {
                throw new ArgumentException("Null parameter not allowed.", "idList");
            }

            _idList = idList;
            // masterIdList must be non-null, since its Count is read next.
            _idList_explicit = masterIdList;
            _totalIdCount = _idList_explicit.Count;
        }

        private static ListLookupIdList getListIdListFromDb(MpcQuery queryEngine)
        {
            return getIdListFromDb(queryEngine, "ListID", "CT_ListMaster", "WHERE RefreshType <> 2 AND RefreshType <> 3");
        }

        private static ListLookupIdList getLookupIdListFromDb(MpcQuery queryEngine)
        {
            return getIdListFromDb(queryEngine, "LookupID", "CT_LookupMaster");
        }

        private static ListLookupIdList getIdListFromDb(MpcQuery queryEngine, string idColName, string masterTableName, string whereClause = null)
        {
            // Collects column 0 of every row as a string into the list passed to GetData.
            var callback = new VoidDataReaderCallback<List<string>>((dr, list) =>
                {
                    while (dr.Read())
                    {
                        list.Add(dr.GetString(0));
                    }
                });

            var ii = new List<string>();

            // With no filter this builds "SELECT LookupID FROM CT_LookupMaster ", because a null
            // whereClause becomes empty text.
            using (OleDbCommand cmd = new OleDbCommand(string.Format("SELECT {0} FROM {1} {2}", idColName, masterTableName, whereClause ?? "")))
            {
                queryEngine.GetData(cmd, ii, callback);
            }

            return ListLookupIdList.Create(ii.ToArray());
        }

        /// <summary>
        /// Here the caller supplies the total instead of having it counted, e.g. 3 IDs with
        /// totalIdCount 10 reports 10.
        /// </summary>
        public ListLookupIdListData(IEnumerable<string> ids, bool isAll, int totalIdCount)
        {
            if (isAll)
            {
                _idList = ListLookupIdList.AllIds;
                _idList_explicit = ListLookupIdList.Create(ids);
            }
            else
            {
                _idList = ListLookupIdList.Create(ids);
            }

            _totalIdCount = totalIdCount;
        }

        public bool IsAll
        {
            get { return _idList.IsAllIds; }
        }

        public ListLookupIdList GetList()
        {
            return _idList;
        }

        public ListLookupIdList GetExplicitList()
        {
            // Callers get concrete IDs either way: the stored master set when IsAll, else the
            // requested list.
            return IsAll ? _idList_explicit : _idList;
        }

        public int Info_TotalCount
        {
            get { return _totalIdCount; }
        }
    }
}
