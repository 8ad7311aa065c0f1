namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>The key of a model, with its series (null when the model has none).</summary>
    public sealed class ModelKeyInfo
    {
        public ModelKeyInfo(string seriesId, string modelId)
        {
            SeriesId = seriesId;
            ModelId = modelId;
        }

        public string SeriesId { get; private set; }
        public string ModelId { get; private set; }
    }
}
