namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>The key of a series of the design database.</summary>
    public sealed class SeriesKeyInfo
    {
        public SeriesKeyInfo(string seriesId)
        {
            SeriesId = seriesId;
        }

        public string SeriesId { get; private set; }
    }
}
