namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>The key of a property, with the category it is assigned to and that category's series (each null when none).</summary>
    public sealed class PropertyKeyInfo
    {
        public PropertyKeyInfo(string seriesId, string categoryId, string propertyId)
        {
            SeriesId = seriesId;
            CategoryId = categoryId;
            PropertyId = propertyId;
        }

        public string SeriesId { get; private set; }
        public string CategoryId { get; private set; }
        public string PropertyId { get; private set; }
    }
}
