/*
 * Base for publish data sources. Both properties return null and discard writes unless a subclass
 * overrides them with real storage, as the file and database sources do.
 */
namespace Renlerio.MPC.Utilities.Publish.Support
{
    public abstract class DataSourceBase
    {
        public virtual string ConnectionString
        {
            get { return null; }
            protected set { }
        }

        public virtual string SourcePath
        {
            get { return null; }
            protected set { }
        }
    }
}
