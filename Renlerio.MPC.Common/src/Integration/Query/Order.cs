/*
 * Pairs a column name with a sort direction for a query; the name is stored without checks.
 */
namespace Renlerio.MPC.Common.Integration.Query
{

	public sealed class Order
	{
		public enum OrderDirection
		{
			Ascending,
			Descending,
			/// <summary>
			/// ASC and DESC are aliases with the same values, so either spelling compares equal to
			/// the long name.
			/// </summary>
			ASC = Ascending,
			DESC = Descending
		}

		public readonly string ColumnName;
		public readonly OrderDirection Direction;

		public Order(string columnName, OrderDirection direction)
		{
			ColumnName = columnName;
			Direction = direction;
		}
	}  //  end of class Order

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
