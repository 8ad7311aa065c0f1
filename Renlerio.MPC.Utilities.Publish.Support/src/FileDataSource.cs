/*
 * Gives SourcePath real storage, so file-based sources keep the path a subclass sets.
 */
namespace Renlerio.MPC.Utilities.Publish.Support
{
    public abstract class FileDataSource : DataSourceBase
    {
        public override string SourcePath { get; protected set; }
    }
}
