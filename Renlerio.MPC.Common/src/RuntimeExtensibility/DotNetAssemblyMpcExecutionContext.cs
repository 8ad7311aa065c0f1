#region using statements
using System;
using System.Threading;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
#endregion using statements

namespace Renlerio.MPC.Common.RuntimeExtensibility
{
	/// <summary>
	/// Overall wrapper around storage and invocation of Assembly execution for .NET assemblies
	/// loaded by <see cref="Guid"/> ID and interfaced using <see cref="RuntimeAssemblyWrapper"/>.
	/// </summary>
    public sealed class DotNetAssemblyMpcExecutionContext : IDisposable
    {
        #region Constructor & destructor

        /// <summary>
        /// Build the execution context for the specified <i>PublishSetId</i> using
        /// the provided token pairs.
        /// </summary>
        /// <param name="query">MPC Query instance for database connection source.</param>
		/// <param name="assemblyConnectionString">
		/// Semi-colon delimited string where the first part identifies the source type, and the second 
		/// part is an identifier for that source instance.  If multiple parameters are required, more parts
		/// can be provided; however, these rules may vary per type.
		/// </param>
		/// <param name="remoteWorkerType">The remote worker type to load inside the created AppDomain, if any.</param>
        public DotNetAssemblyMpcExecutionContext(MpcQuery query, string assemblyConnectionString, Type remoteWorkerType)
        {
			// Also sets _key to the assembly id taken from the connection string.
			byte[] bytes = new DotNetAssemblyData().GetMpcAssemblyBytes(query, assemblyConnectionString, out _key);
            // A process-wide counter makes each domain name unique even when the same assembly is
            // loaded by several contexts at once.
            int currIndex = Interlocked.Increment(ref _currIndex);
            // Example: a counter value of 26 gives the name "<guid>:0000001a".
            _appDomain = new DotNetAssemblyAppDomain(_key.ToString("D") + ":" + currIndex.ToString("x8"));
            // throwOnError is true, so a failed load makes the constructor throw instead of
            // leaving an empty domain.
            _appDomain.LoadAssembly(_key, bytes, remoteWorkerType, true);
        }

        #endregion Constructor & destructor

		/// <summary>
		/// Gets the <see cref="DotNetAssemblyAppDomainWorkerBase"/> instance, if any.
		/// </summary>
		/// <value><see cref="DotNetAssemblyAppDomainWorkerBase"/> instance, if any.</value>
        public DotNetAssemblyAppDomainWorkerBase Worker
        {
            // Throws if the wrapper for _key is missing, and after Dispose it throws because
            // _appDomain is null.
            get { return _appDomain.GetWorker(_key); }
        }
		#region IDisposable

		/// <summary>
		/// Release resources.  If more than one of the assemblies implement the
		/// plugin methods, all of them are unloaded too.
		/// </summary>
		public void Dispose()
		{
            if (null != _appDomain)
            {
                _appDomain.Dispose();
                _appDomain = null;
            }
		}

		#endregion IDisposable

		#region Private members

        /// <summary><see cref="Guid"/> key assigned to the wrap assembly.</summary>
        private readonly Guid _key;

        /// <summary>Runtime AppDomain index.</summary>
        private static int _currIndex = 0;

        /// <summary><see cref="DotNetAssemblyAppDomain"/> entries.</summary>
        private DotNetAssemblyAppDomain _appDomain = null;

        #endregion Private members
    }
}
