namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Series reference
    /// </summary>
    public interface ISeriesIdentifier: IPublishSetIdentifier
    {
        /// <summary>
        /// SeriesId
        /// </summary>
        string SeriesId { get;}
    }
}
