using System.Data;

namespace Renlerio.MPC.Common.Integration.Query
{

	/// <summary>
	/// One page of query results; PagingToken can be passed into the next SimpleQuery.
	/// </summary>
	public sealed class SimpleQueryResponse
	{
		public DataTable Data { get; set; }

		public bool MoreDataExists { get; set; }

		public object PagingToken { get; set; }
	}  //  end of class SimpleQueryResponse

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
