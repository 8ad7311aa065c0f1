/*
 * Base for global cache objects, naming each one's dependency file; null selects the shared file.
 */
namespace Renlerio.MPC.Common.StateManagement
{
	internal abstract class MasterGlobalSyncObjBase
	{
		public abstract string CacheDependencyFile { get; }
	}
}
