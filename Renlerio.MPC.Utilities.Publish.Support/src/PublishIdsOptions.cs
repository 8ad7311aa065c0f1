using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    /// <summary>
    /// Defines an options set that can capture publish IDs.
    /// </summary>
    public abstract class PublishIdsOptions<T>
    {
        /// <summary>
        /// Indicates all publish IDs -- i.e., all records of a specified type (the T in the matching
        /// publish IDs object) with each such record's ID in the publish IDs object.
        /// </summary>
        public const string AllId = "ALL";

        /// <summary>
        /// One ID list per type. A list passed to AddPublishIds is stored as given, not copied, so
        /// later changes through this class change the caller's list too, unless it is read-only.
        /// </summary>
        readonly Dictionary<T, IList<string>> _idLists = new Dictionary<T, IList<string>>();

        /// <summary>
        /// Adds to the list of publish IDs for the specified type.
        /// </summary>
        public void AddPublishIds(T type, IList<string> idList)
        {
            if (idList == null)
            {
                throw new ArgumentNullException("idList");
            }

            // For a new type the caller's list is stored as is, including any duplicates in it.
            // Duplicates are filtered only when merging into a list that already exists.
            if (!_idLists.ContainsKey(type))
            {
                _idLists.Add(type, idList);
            }
            else
            {
                var existingList = _idLists[type];
                if (existingList.IsReadOnly)
                {
                    existingList = new List<string>(existingList);
                    _idLists[type] = existingList;
                }
                foreach (string id in idList)
                {
                    // AreEqual decides what counts as a duplicate; each new ID is compared against
                    // the whole existing list.
                    if (!existingList.Any(existingId => existingId.AreEqual(id)))
                    {
                        existingList.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the list of publish IDs for the specified type.
        /// </summary>
        public void AddPublishId(T type, string id)
        {
            // An empty or whitespace ID is rejected with ArgumentNullException, even though the
            // value is not null.
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException("id");
            }

            if (!_idLists.ContainsKey(type))
            {
                var list = new List<string> { id };
                _idLists.Add(type, list);
            }
            else
            {
                var existingList = _idLists[type];
                if (!existingList.Any(existingId => existingId.AreEqual(id)))
                {
                    existingList.Add(id);
                }
            }
        }

        /// <summary>
        /// Removes from the list of publish IDs for the specified type.
        /// </summary>
        public void RemovePublishIds(T type)
        {
            // Drops the type completely, so ContainsType and GetPublishIds then report nothing for
            // it.
            _idLists.Remove(type);
        }

        /// <summary>
        /// Removes from the list of publish IDs for the specified type.
        /// </summary>
        public void RemovePublishIds(T type, IList<string> idList)
        {
            // An unknown type is ignored. The type stays registered even if its list becomes
            // empty.
            if (_idLists.ContainsKey(type))
            {
                var existingList = _idLists[type];
                // The index moves forward only when nothing was removed, so the item that shifts
                // into slot i is still checked.
                for (int i = 0; i < existingList.Count; /* do not increment here */ )
                {
                    if (idList.Any(id => existingList[i].AreEqual(id)))
                    {
                        existingList.RemoveAt(i);
                        continue;
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Retrieves the list of publish IDs for the specified type, or null if none exist.
        /// </summary>
        public IList<string> GetPublishIds(T type)
        {
            return _idLists.ContainsKey(type) ? _idLists[type] : null;
        }

        public bool HasPublishIds()
        {
            // This counts types, so a type whose list was emptied by removal still makes this
            // return true.
            return _idLists.Count > 0;
        }

        public bool ContainsType(T type)
        {
            // Unlike HasPublishIds, this also needs at least one ID in the type's list.
            return _idLists.ContainsKey(type) && _idLists[type].Count > 0;
        }

        public bool ContainsId(T type, string id)
        {
            return _idLists.ContainsKey(type) && _idLists[type].Any(pid => id.AreEqual(pid));
        }

        /// <summary>
        /// Indicates whether the specified type contains the all ("ALL") publish
        /// ID -- i.e., indicating all records of the type should be published and not just
        /// specific records.
        /// </summary>
        public virtual bool IsAllPublishIds(T type)
        {
            var pubIds = GetPublishIds(type);
            // "ALL" can appear next to specific IDs; any entry that matches it makes the whole
            // type count as selected.
            return pubIds != null ? pubIds.Any(id => id.AreEqual(AllId)) : false;
        }

        public IEnumerable<T> GetPublishTypes()
        {
            return _idLists.Keys;
        }

        public int GetPublishTypesCount()
        {
            return _idLists.Keys.Count;
        }

        protected Dictionary<T, IList<string>> IdLists { get { return _idLists; } }

        public override string ToString()
        {
            return string.Join(";", _idLists
                .Select(x => x.Key + ":" + string.Join(",", x.Value)));
        }
    }
}
