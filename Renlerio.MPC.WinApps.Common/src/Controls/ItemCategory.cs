/*
 * Holds a category's id, description and sequence number; DisplayName falls back to the id when no
 * description is given.
 */
namespace Renlerio.MPC.WinApps.Common.Controls
{
    public class ItemCategory
    {
        public string Id { get; }
        public string Description { get; }
        public int SeqNo { get; }

        public string DisplayName => Description ?? Id;

        public ItemCategory(string id, string description, int seqNo)
        {
            Id = id;
            Description = description;
            SeqNo = seqNo;
        }
    }
}
