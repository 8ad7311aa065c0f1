/*
 * Base for record filters that hold a publish context and a table data stager set through the
 * internal setters; subclasses override Prep for setup and IncludeRecord to reject records.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal abstract class MpcTableRecordValidatorBase
    {
        protected MpcContext Context { get; private set; }
        protected Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers.NormalTableStager.TableDataStager DataStager { get; private set; }

        internal virtual void SetContext(MpcContext pubContext)
        {
            Context = pubContext;
        }

        internal virtual void SetDataStager(Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers.NormalTableStager.TableDataStager dataStager)
        {
            DataStager = dataStager;
        }

        public virtual void Prep()
        {
            // do noting by default
        }

        public virtual bool IncludeRecord(FieldValueList values)
        {
            // Returning true by default keeps every record.
            return true;
        }
    }
}
