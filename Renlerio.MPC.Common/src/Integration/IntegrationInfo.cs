namespace Renlerio.MPC.Common.Integration
{
	/// <summary>
	/// These are the integration informations that are available. Certain methods
	/// will return this information so that the caller can easily retrieve this
	/// to display to the user
	/// </summary>
	public sealed class IntegrationInfo
	{
		/// <summary>
		/// Constructs
		/// </summary>
		/// <param name="id"></param>
		/// <param name="desc"></param>
		public IntegrationInfo(string id, string desc, int displayOrder)
		{
			// No arguments are validated, so Id and Desc may be null.
			Id = id;
			Desc = desc;
			// The value is only carried here. Callers sort on it themselves, and lower or higher
			// first is their choice.
			DisplayOrder = displayOrder;
		}

		/// <summary>
		/// The fancy integration Id (such as ECustomizeDb)
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// The description that could be displayed to the user
		/// </summary>
		public string Desc { get; }

		/// <summary>
		/// Allows the caller to "order" how the integration type is displayed
		/// to the user
		/// </summary>
		public int DisplayOrder { get; }
	}
}
