
/*
 * Immutable pair of role identifier and name, both set once in the constructor.
 */
namespace Renlerio.MSAx.Core
{
	public sealed class AxRole
	{
		public AxRole(string id, string name)
		{
			Id = id;
			Name = name;
		}

		public string Id { get; }

		public string Name { get; }
	}
}
