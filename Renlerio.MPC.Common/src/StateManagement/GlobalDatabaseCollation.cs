/*
 * Loads the current database collation once at construction and exposes it through Value as a
 * global cached object.
 */
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.StateManagement
{
	internal class GlobalDatabaseCollation : MasterGlobalSyncObjBase
	{
		private readonly DataCollationOrder _collation;

		public GlobalDatabaseCollation()
		{
			_collation = DataCollationOrder.LoadCurrentCollation();
		}


		public override string CacheDependencyFile { get { return null; } }

		public DataCollationOrder Value
		{
			get { return _collation; }
		}
	}
}
