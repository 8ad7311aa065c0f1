namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Model reference
    /// </summary>
    public interface IModelVariantIdentifier : IModelIdentifier
    {
        /// <summary>
        /// ModelVariantId
        /// </summary>
        string ModelVariantId { get; }
    }
}
