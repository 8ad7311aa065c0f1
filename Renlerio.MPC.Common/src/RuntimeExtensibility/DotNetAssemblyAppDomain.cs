#region using statements
using System;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
#endregion using statements

namespace Renlerio.MPC.Common.RuntimeExtensibility
{
	/// <summary>
	/// Wrapper around the private <see cref="AppDomain"/>, allowing assemblies to be loaded and invoked
	/// inside the Web Execution Context safely.
	/// </summary>
	[Serializable]
	public sealed class DotNetAssemblyAppDomain : PrivateAppDomain
	{
		#region Protected class ReflectOnlyCallbackObj

		/// <summary>
		/// Serializable helper class to relay the <see cref="DotNetAssemblyInfo"/> result back
		/// to the caller.
		/// </summary>
		[Serializable]
		sealed class ReflectOnlyCallbackObj
		{
			/// <summary>Create new worker instance with the provided property parameters.</summary>
			/// <param name="asmPath">FUll path to the assembly on disk.</param>
			public ReflectOnlyCallbackObj(string asmPath)
			{
				_asmPath = asmPath;
			}

			/// <summary>
			/// Key to load the <see cref="DotNetAssemblyInfo"/> result back through the AppDomain.
			/// </summary>
			public const string ResultDataKey = "result";

			/// <summary>
			///  Load the assembly from the existing object data.
			/// </summary>
			public void Load()
			{
				// read the assembly data directly
				byte[] bytes = ReadAssemblyBytes(_asmPath);
				// Loading for reflection only reads the metadata without running code; it happens
				// in the throwaway domain so the loaded assembly can be dropped when that domain
				// unloads.
				Assembly a = Assembly.ReflectionOnlyLoad(bytes);
				// The result goes back through SetData, so DotNetAssemblyInfo must be serializable
				// to cross into the caller's domain.
				AppDomain.CurrentDomain.SetData(ResultDataKey, new DotNetAssemblyInfo(a, _asmPath));
			}

			#region Private members

			/// <summary>Full path to the assembly on disk.</summary>
			private readonly string _asmPath;

			#endregion Private members
		}

		#endregion Protected class ReflectOnlyCallbackObj

		#region Constructors

		/// <summary>
		/// Create <see cref="DotNetAssemblyAppDomain"/> instance.
		/// </summary>
		/// <param name="name">Name of the AppDomain instance.</param>
		public DotNetAssemblyAppDomain(string name) : this(name, null) { }

		/// <summary>
		/// Creates an <see cref="AppDomain"/> instance using <paramref name="name"/> and
		/// the <see cref="AppDomainSetup"/> <paramref name="setup"/> object.
		/// </summary>
		/// <param name="name">Name of the AppDomain instance.</param>
		/// <param name="setup"><see cref="AppDomainSetup"/> object to intialize the AppDomain.</param>
		public DotNetAssemblyAppDomain(string name, AppDomainSetup setup) : base(name, setup)
		{
			Log.WriteDiagIf(LogVerbosity.Medium, () => "AppDomain '" + name + "' created.");
		}

		#endregion Constructors

		#region Destructor

		/// <summary>
		/// Release resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion Destructor

		#region Methods

		/// <summary>
		/// Occurs when the AppDomain begins to unload.
		/// </summary>
		public event EventHandler Unload
		{
			// The handler is attached to the wrapped domain's DomainUnload, and the sender passed
			// to it is that domain.
			add { AppDomain.DomainUnload += value; }
			remove { AppDomain.DomainUnload -= value; }
		}

		/// <summary>
		/// Gets the friendly name of the current domain.
		/// </summary>
		public string FriendlyName
		{
			get { return AppDomain.FriendlyName; }
		}

		/// <summary>
		/// Gets the <see cref="DotNetAssemblyInfo"/> from the specified file.
		/// </summary>
		/// <param name="asmPath">Full path to the assembly on disk.</param>
		/// <returns>Assembly metadata.</returns>
		public static DotNetAssemblyInfo GetAssemblyInfo(string asmPath)
		{
			// use a private AppDomain to read
			AppDomain appDomain = null;
			// The temporary domain is always unloaded, even if reading the assembly throws.
			try
			{
				// create the AppDomain
				appDomain = AppDomain.CreateDomain(Guid.NewGuid().ToString("D"));

				// load the method result
				ReflectOnlyCallbackObj obj = new ReflectOnlyCallbackObj(asmPath);
				appDomain.DoCallBack(obj.Load);

				// Returns null if the callback never stored a result.
				return (DotNetAssemblyInfo)appDomain.GetData(ReflectOnlyCallbackObj.ResultDataKey);
			}
			finally
			{
				// always unload the AppDomain
				if (null != appDomain)
					AppDomain.Unload(appDomain);
			}
		}

		/// <summary>
		/// Loads the specified <see cref="byte"/> array into the running AppDomain.
		/// </summary>
		/// <param name="key">
		/// Key to name the loaded assembly wrapper uniquely within the AppDomain.  This
		/// allows multiple separate assemblies to be loaded within the AppDomain.  It's
		/// an ordered list, where the first loaded of multiple overwrites prior ones.
		/// Likewise, subsequent loads only over-write previously loaded entities of the
		/// exact same name.
		/// </param>
		/// <param name="bytes">Byte array containing the assembly.</param>
		/// <param name="throwOnError">Whether to throw any encountered exceptions.</param>
		/// <returns><c>true</c> if the assembly was loaded successfully; otherwise <c>false</c>.</returns>
		public bool LoadAssembly(Guid key, byte[] bytes, bool throwOnError)
		{
			return LoadAssembly(key, bytes, null, throwOnError);
		}

		/// <summary>
		/// Loads the specified <see cref="byte"/> array into the running AppDomain.
		/// </summary>
		/// <param name="key">
		/// Key to name the loaded assembly wrapper uniquely within the AppDomain.  This
		/// allows multiple separate assemblies to be loaded within the AppDomain.  It's
		/// an ordered list, where the first loaded of multiple overwrites prior ones.
		/// Likewise, subsequent loads only over-write previously loaded entities of the
		/// exact same name.
		/// </param>
		/// <param name="bytes">Byte array containing the assembly.</param>
		/// <param name="remoteWorkerType">The remote worker type to load inside the created AppDomain, if any.</param>
		/// <param name="throwOnError">Whether to throw any encountered exceptions.</param>
		/// <returns><c>true</c> if the assembly was loaded successfully; otherwise <c>false</c>.</returns>
		public bool LoadAssembly(Guid key, byte[] bytes, Type remoteWorkerType, bool throwOnError)
		{
			// A key that is already loaded is never loaded again, so later bytes or worker types
			// for the same key are ignored.
			if (IsLoaded(key))
				return true;

			// load the assembly into this AppDomain
			try
			{
                Plugin.DotNetAssemblyAppDomainWorkerBase remoteWorker = null;
                if (null != remoteWorkerType)
                {
                    // The worker is created inside the remote domain and is handed to the wrapper
                    // constructor along with the bytes.
                    remoteWorker = (Plugin.DotNetAssemblyAppDomainWorkerBase)AppDomain.CreateInstanceAndUnwrap(remoteWorkerType.Assembly.FullName, remoteWorkerType.FullName);
                }

                // create the RuntimeAssemblyWrapper inside the remote AppDomain
				Assembly thisAssembly = Assembly.GetAssembly(typeof(RuntimeAssemblyWrapper));
				RuntimeAssemblyWrapper wrapper = (RuntimeAssemblyWrapper)AppDomain.CreateInstanceAndUnwrap(
					thisAssembly.FullName,
					typeof(RuntimeAssemblyWrapper).FullName,
					false, BindingFlags.CreateInstance, null, new object[] { bytes, remoteWorker }, null, null);
				// The wrapper is stored only after it was created, so a failed load leaves no
				// entry and a later call can retry.
				_assemblies.Add(key, wrapper);
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Unable to load the assembly with an ID of '" + key + "'.");
				if (throwOnError)
					throw;

				return false;
			}
		}

        /// <summary>
		/// Determines if the specified key is loaded.
		/// </summary>
		/// <param name="key"><see cref="Guid"/> key assigned to the wrap assembly.</param>
		/// <returns><c>true</c> if the assembly is loaded; otherwise <c>false</c>.</returns>
        public bool IsLoaded(Guid key)
        {
            return _assemblies.ContainsKey(key);
        }

        /// <summary>
        /// Get the remote worker instance, if any.  The instance provided is unique to the key and 
        /// will be a singleton if multiple calls are made for the same key.
        /// </summary>
		/// <param name="key"><see cref="Guid"/> key assigned to the wrap assembly.</param>
		/// <returns>Remote worker if any; otherwise <c>null</c>.</returns>
        public DotNetAssemblyAppDomainWorkerBase GetWorker(Guid key)
        {
            RuntimeAssemblyWrapper wrapper = getWrapper(key);
            // Throws if the key was never loaded; returns null when the load had no worker type.
            return wrapper.Worker;
        }


		/// <summary>
		/// Calls the <see cref="AppDomain.GetAssemblies"/> method,
		/// returning all loaded assemblies in the current AppDomain instance.
		/// </summary>
		/// <returns>Array of loaded assembly names.</returns>
		public string[] GetLoadedAssemblies(Guid key)
		{
			return getWrapper(key).GetLoadedAssemblies();
		}

		/// <summary>Create a new object of type on the given AppDomain.</summary>
		/// <param name="assemblyName">The system assembly name to load.</param>
		/// <param name="typeName">The type name to create.</param>
		/// <returns>The unwrapped object created inside the AppDomain.</returns>
		public object CreateInstanceAndUnwrap(string assemblyName, string typeName)
		{
			return AppDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
		}

		/// <summary>Executes the given delegate inside the AppDomain.</summary>
		/// <param name="fn">The delegate to call into the AppDomain.</param>
		public void Execute(CrossAppDomainDelegate fn)
		{
			AppDomain.DoCallBack(fn);
		}

		/// <summary>
		/// Gets the specified wrapper, optionally throwing an exception if it is not located.
		/// </summary>
		/// <param name="key"><see cref="Guid"/> key assigned to the wrap assembly.</param>
		/// <param name="throwIfMissing">
		/// Whether to throw an exception if the key is not found.
		/// </param>
		/// <returns>The wrapper assembly instance.</returns>
		private RuntimeAssemblyWrapper getWrapper(Guid key, bool throwIfMissing = true)
		{
			RuntimeAssemblyWrapper temp;
			if (_assemblies.TryGetValue(key, out temp))
				return temp;

			if (throwIfMissing)
				throw new Exception("Unable to retrieve the assembly with an ID of '" + key + "'.");

			return null;
		}

        #endregion Methods

        #region Private members

        /// <summary><see cref="Guid"/> key assigned to the wrap assembly.</summary>
        private readonly Dictionary<Guid, RuntimeAssemblyWrapper> _assemblies = new Dictionary<Guid, RuntimeAssemblyWrapper>();

		#endregion Private members
	}
}
