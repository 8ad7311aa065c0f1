/*
 * Describes one result column by name, base value type and whether its values are independent of
 * time zone; the fields are readonly, and an empty name makes the constructor throw
 * ArgumentException.
 */
namespace Renlerio.MPC.Common.Integration.Query
{

	public sealed class Column
	{
		public readonly string Name;
		public readonly bool IsTimeZoneIndependent;
		public readonly BaseValueType BaseValueType;

		public Column(string name, BaseValueType baseValueType, bool isTimeZoneIndependent)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentException("The name must not be null or empty.", "name");
			}

			Name = name;
			IsTimeZoneIndependent = isTimeZoneIndependent;

			this.BaseValueType = baseValueType;
		}
	}  //  end of class Column

}  //  end of namespace Renlerio.MPC.Common.Integration.Query
