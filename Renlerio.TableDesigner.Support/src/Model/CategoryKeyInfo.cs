namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>The key of a category, with the series it is assigned to (null when none).</summary>
    public sealed class CategoryKeyInfo
    {
        public CategoryKeyInfo(string seriesId, string categoryId)
        {
            SeriesId = seriesId;
            CategoryId = categoryId;
        }

        public string SeriesId { get; private set; }
        public string CategoryId { get; private set; }
    }
}
