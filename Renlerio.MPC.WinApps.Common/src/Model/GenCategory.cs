namespace Renlerio.MPC.WinApps.Common.Model
{
	/// <summary>
	/// One category of a design database: its id, description, sequence number and, once
	/// GenConfigUtil.CalcCountCatOptions has run, the number of its options.
	/// </summary>
	public class GenCategory
	{
		public GenCategory(string id, string description, int seqNo)
		{
			Id = id;
			Description = description;
			SeqNo = seqNo;
		}

		public string Id { get; }
		public string Description { get; }
		public int SeqNo { get; }
		public int OptionCount { get; set; }

		public override string ToString() => Id;
	}
}
