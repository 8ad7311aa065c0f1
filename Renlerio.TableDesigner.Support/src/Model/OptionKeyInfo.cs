namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>The key of an option, with its category and the category's series (null when none).</summary>
    public sealed class OptionKeyInfo
    {
        public OptionKeyInfo(string seriesId, string categoryId, string optionId)
        {
            SeriesId = seriesId;
            CategoryId = categoryId;
            OptionId = optionId;
        }

        public string SeriesId { get; private set; }
        public string CategoryId { get; private set; }
        public string OptionId { get; private set; }
    }
}
