/*
 * Describes a read request against one source: which columns to return, an optional filter tree,
 * sort orders, and paging by page number and size or by an opaque token. Null column or sort lists
 * become empty, and a null filter shows as HasCriteria false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Integration.Query
{

	public sealed class SimpleQuery
	{
		public readonly string Source;
		public readonly int Page;
		public readonly int RecordsPerPage;
		/// <summary>
		/// Stored unread, as an object of the same type as the PagingToken on SimpleQueryResponse.
		/// </summary>
		public readonly object PagingToken;
		public readonly Filter Criteria;
		readonly List<Column> _columns = new List<Column>();
		readonly List<Order> _sort = new List<Order>();

		public SimpleQuery(string source, IEnumerable<Column> columns, Filter filter, IEnumerable<Order> sort, int page, int recordsPerPage, object pagingToken)
		{
			Source = source;
			if (columns != null)
				_columns.AddRange(columns);

			Criteria = filter;

			if (sort != null)
				_sort.AddRange(sort);

			// Page and RecordsPerPage are stored without range checks.
			Page = page;
			RecordsPerPage = recordsPerPage;
			PagingToken = pagingToken;
		}

		public IEnumerable<Order> Sort { get { return _sort; } }
		public IEnumerable<Column> Columns { get { return _columns; } }
		public bool HasCriteria { get { return Criteria != null; } }
		public bool HasSort { get { return _sort.Any(); } }
	}  //  end of class SimpleQuery

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
