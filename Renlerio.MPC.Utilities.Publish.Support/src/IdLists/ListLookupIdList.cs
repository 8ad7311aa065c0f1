/*
 * Holds list-lookup IDs; the text "ALL" maps to one shared instance that stands for every ID and
 * is recognised by reference.
 */
namespace Renlerio.MPC.Utilities.Publish.Support.IdLists
{
	public sealed class ListLookupIdList : PublisherIdListBase
	{
		#region AllIds

		private static readonly ListLookupIdList _allIds = new ListLookupIdList();

		#endregion

		#region Constructors

		private ListLookupIdList()
		{
		}

		private ListLookupIdList(string idList)
			: base(idList, false)
		{
		}

		private ListLookupIdList(System.Collections.Generic.IEnumerable<string> idList)
			: base(idList, false)
		{
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Only this string overload checks for "ALL"; the enumerable overload always builds a new
		/// list, even if it contains "ALL".
		/// </summary>
		public static ListLookupIdList Create(string idList)
		{
			if (Renlerio.Core.Utility.StringExt.AreEqual(idList, "ALL"))
			{
				return AllIds;
			}

			return new ListLookupIdList(idList);
		}

		public static ListLookupIdList Create(System.Collections.Generic.IEnumerable<string> idList)
		{
			return new ListLookupIdList(idList);
		}

		#endregion

		#region Properties

		public static ListLookupIdList AllIds
		{
			get
			{
				return _allIds;
			}
		}

		public bool IsAllIds
		{
			get
			{
				// A reference check, so no list built through a constructor counts as all IDs.
				return ReferenceEquals(this, AllIds);
			}
		}

		public override int Count
		{
			get
			{
				// The shared all-IDs instance reports 0, so a count of 0 does not by itself mean
				// an empty list; check IsAllIds.
				return !ReferenceEquals(AllIds, this) ? List.Count : 0;
			}
		}

		#endregion
	}
}
