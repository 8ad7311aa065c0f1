namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// Categorizer Sub Category
    /// </summary>
    public sealed class SubCategory
    {
        public SubCategory(int seqNo, string id, string description)
        {
            SeqNo = seqNo;
            Id = id;
            Description = description;
        }


        /// <summary>
        /// The row sequence number
        /// </summary>
        public int SeqNo { get; }

        /// <summary>
        /// The sub-category ID
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// The sub-category description
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// This is not a true sub-category,  it represents unassigned rows
        /// </summary>
        public static SubCategory Unassigned { get; } = new SubCategory(int.MaxValue, null, null);
    }
}
