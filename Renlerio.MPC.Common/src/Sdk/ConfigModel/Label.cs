/*
 * Immutable pairing of an id with a display description, used by Configuration.ResolveLabel.
 */
namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class Label : ILabel
	{
		public Label(string id, string description)
		{
			Id = id;
			Description = description;
		}

		public string Id { get; }

		public string Description { get; }
	}
}
