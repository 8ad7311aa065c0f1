namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Model reference
    /// </summary>
    public interface IModelIdentifier: ISeriesIdentifier
    {
        /// <summary>
        /// ModelId
        /// </summary>
        string ModelId { get; }
    }
}
