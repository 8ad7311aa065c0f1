using System.Diagnostics;

namespace  Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Immutable super category object. This represents a single super category of an MPC Smart Model 
	/// (as determined by the back-end configurator).
	/// </summary>
	/// <seealso cref="MasterCategory.IsSupercategory"/>
	/// <seealso cref="MasterCategory.SuperCategory"/>
	/// <seealso cref="ConfigState.GetSuperCategory"/>
	[DebuggerDisplay("{Id} - {Description}")]
	public sealed class SuperCategory
	{
		/// <summary>
		/// Internal so instances come only from this assembly; Unassigned is the one instance with
		/// a null Id, Description and OverviewUrl and a SeqNo of 0.
		/// </summary>
		internal SuperCategory(int seqNo, string id, string description, string overviewUrl)
		{
			this.SeqNo = seqNo;
			this.Id = id;
			this.Description = description;
			// No validation is done here, so callers must supply the id; comparisons against
			// Unassigned should not rely on Id alone since it is null.
			this.OverviewUrl = overviewUrl;
		}

		/// <summary>
		/// Gets the sequence number.
		/// </summary>
		public int SeqNo { get; }

		/// <summary>
		/// Gets the unique identifier for the super category.
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Gets the super category description.
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Gets the super category overview URL.
		/// </summary>
		public string OverviewUrl { get; }

		/// <summary>
		/// Gets the unassigned super category. <see cref="UserState.DefaultSuperCategory"/> will return
		/// this super category when a master category has not been assigned to a super category.
		/// </summary>
		public static SuperCategory Unassigned { get; } = new SuperCategory(0, null, null, null);
	}
}
