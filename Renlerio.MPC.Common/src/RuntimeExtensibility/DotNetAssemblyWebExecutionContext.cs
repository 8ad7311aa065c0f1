#region using statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.RuntimeExtensibility.Plugin;
#endregion using statements

namespace Renlerio.MPC.Common.RuntimeExtensibility
{
	/// <summary>
	/// Overall wrapper around storage and invocation of Assembly execution for .NET assemblies
	/// loaded by <see cref="Guid"/> ID and interfaced using <see cref="RuntimeAssemblyWrapper"/>.
	/// </summary>
	[Serializable]
	public sealed class DotNetAssemblyWebExecutionContext : IDisposable
	{
		#region Constructor & destructor

		/// <summary>
		/// Build the execution context for the specified <i>PublishSetId</i> using
		/// the provided token pairs.
		/// </summary>
		/// <param name="publishSetId">Calc Module PublishSet ID.</param>
		/// <param name="connectionMap">
		/// A dictionary of PublishSet <see cref="SavedConnection"/> and the .NET assembly <i>SourceId</i>
		/// for that token.  This mapping allows the developer to use a connection makes at design-time to
		/// be swapped at run-time with the real assembly <see cref="Guid"/> value stored in the appropriate columns.
		/// </param>
		public DotNetAssemblyWebExecutionContext(int publishSetId, Dictionary<Guid, Guid> connectionMap)
		{
			// The map is used as given, not copied, so later changes by the caller are seen by
			// lookups here.
			_dictConnectionMap = connectionMap;
			_publishSetId = publishSetId;
		}

		#endregion Constructor & destructor

		#region Access methods

		/// <summary>
		/// Resolves an assembly ID from the provided <see cref="connectionId"/> parameter.
		/// </summary>
		/// <param name="connectionId">Connection ID.</param>
		/// <returns>The assembly ID if found; otherwise <see cref="Guid.Empty"/>.</returns>
		internal Guid ResolveAssemblyId(Guid connectionId)
		{
			Guid assemblyId;
			return tryGetAssemblyId(connectionId, out assemblyId) ? assemblyId : Guid.Empty;
		}

		/// <summary>
		/// Resolves an assembly ID from the provided <see cref="connectionId"/> parameter.
		/// </summary>
		/// <param name="connectionId">Connection ID.</param>
		/// <param name="result">Resulting assembly ID.</param>
		/// <returns><c>true</c> if the ID is found; otherwise <c>false</c>.</returns>
		private bool tryGetAssemblyId(Guid connectionId, out Guid result)
		{
			return _dictConnectionMap.TryGetValue(connectionId, out result);
		}

		#endregion Access methods

		#region Execute

		/// <summary>
		/// Execute the plugin method on the loaded pluign assembly.
		/// </summary>
		/// <param name="assemblyId">Assembly ID.</param>
		/// <param name="typeName">Name of the type within the assembly we are calling into.</param>
		/// <param name="methodName">Name of the method within the type within the assembly we are calling into.</param>
		/// <param name="methodParams">Method Parameters.</param>
		/// <param name="outputs">Output fields</param>
		/// <param name="singleResult">Plugin extended single result property.</param>
		/// <returns><see cref="MethodResult"/> result of the plugin method call.</returns>
		public MethodResult ExecuteMethod(Guid assemblyId, string typeName, string methodName, InvokerMethodParams methodParams, string[] outputs, bool singleResult)
		{
			// load the DotNetAssemblyData object if it hasn't been done yet
			DotNetAssemblyInfo asmInfo;
			// Assembly info is loaded once per assembly id and reused for every later call on this
			// context.
			if (!_assemblyInfo.TryGetValue(assemblyId, out asmInfo))
			{
				asmInfo = new DotNetAssemblyData().LoadAssemblyInfo(_publishSetId, assemblyId);
				if (null == asmInfo)
					throw new ArgumentException(string.Format("Unable to load .NET assembly (PublishSet ID: {0}, Assembly ID: {1}).", _publishSetId, assemblyId));

				_assemblyInfo.Add(assemblyId, asmInfo);
			}

			// load the assembly (into its own AppDomain) if it hasn't been loaded yet
			DotNetAssemblyAppDomain appDomain;
			// One AppDomain is kept per assembly id; a failed load is not cached, so the next call
			// tries again.
			if (!_appDomains.TryGetValue(assemblyId, out appDomain))
			{
				appDomain = loadAppDomain(asmInfo);
				if (null != appDomain)
					_appDomains.Add(assemblyId, appDomain);
			}

			// create the remote MethodResult instance
			if (null == appDomain)
				return null;

			// create the MethodResult object inside the remote AppDomain
			Type resultType = typeof (MethodResult);
			// The result object is created inside the remote domain so the invoked code can fill
			// it there and the caller reads it back across the boundary.
			MethodResult result = (MethodResult) appDomain.CreateInstanceAndUnwrap(resultType.Assembly.FullName, resultType.FullName);

			// invoke the method within the remote AppDomain
			InvokerParams remoteParams = new InvokerParams(asmInfo.FullName, typeName, methodName, methodParams, outputs)
			{
				SingleResult = singleResult
			};
			DotNetAssemblyAppDomainInvoker invoker = new DotNetAssemblyAppDomainInvoker(remoteParams, result);
			// Runs the invoker's callback inside the remote domain, not in the web request's
			// domain.
			appDomain.Execute(invoker.CreateTypeAndInvoke);

			return result;
		}

		/// <summary>
		/// Load the data into a new <see cref="DotNetAssemblyAppDomain"/>.
		/// </summary>
		/// <param name="assemblyInfo">Assembly metadata.</param>
		/// <returns>A result <see cref="DotNetAssemblyAppDomain"/> if successful; otherwise <c>null</c>.</returns>
		private DotNetAssemblyAppDomain loadAppDomain(DotNetAssemblyInfo assemblyInfo)
		{
			// The domain is named with the assembly id in "D" format so appDomainUnload can parse
			// the name back into the dictionary key.
			string appDomainName = assemblyInfo.AssemblyId.ToString("D");
			// Requires a current HTTP request; outside a web request HttpContext.Current is null
			// and this throws.
			string appRoot = HttpContext.Current.Request.PhysicalApplicationPath;
			AppDomainSetup appDomainSetup = new AppDomainSetup
			{
				ApplicationName = "renlerio.webexecutioncontext",
				ApplicationTrust = AppDomain.CurrentDomain.ApplicationTrust,
				ApplicationBase = appRoot,
				DisallowCodeDownload = true,
				CachePath = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%\\Application Data\\Renlerio\\Temporary ASP.NET Files"),
				PrivateBinPath = appRoot + "bin",
				ConfigurationFile = appRoot + "web.config",
				ShadowCopyFiles = "true",
				ShadowCopyDirectories = appRoot + "bin"
			};

			// A failure to create the shadow-copy folder is only logged, and domain creation goes
			// ahead.
			string destSubPath = appDomainSetup.CachePath + "\\" + appDomainSetup.ApplicationName;
			try
			{
				if (!Directory.Exists(destSubPath))
					Directory.CreateDirectory(destSubPath);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Error detected/creating the destination shadow copy path for the Renlerio Web Execution Context.\r\n\r\n" + destSubPath + "\r\n\r\nPlease ensure this path exists and that the impersonated user has Full Control to avoid the locking of DLLs in the Renlerio web application.");
			}

			DotNetAssemblyAppDomain appDomain = new DotNetAssemblyAppDomain(appDomainName, appDomainSetup);
			try
			{
				// A failure to subscribe is only logged, so the domain may then never be removed
				// from _appDomains when it unloads.
				appDomain.Unload += appDomainUnload;
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Error attaching to DomainUnload event for AppDomain '" + appDomain.FriendlyName + "'.");
			}
			bool loaded = appDomain.LoadAssembly(assemblyInfo.AssemblyId, assemblyInfo.Content, false);

			if (loaded)
			{
				// AppDomain loaded and entry assemblies are now loaded, log the assemblies
				Log.WriteDiagIf(LogVerbosity.Medium, () =>
					"AppDomain '" + appDomain.FriendlyName + "' assemblies.\r\n\r\n" + string.Join("\r\n", appDomain.GetLoadedAssemblies(assemblyInfo.AssemblyId)));
			}
			else
			{
				// entry assembly didn't load, release & return null
				appDomain.Dispose();
			}

			// On a failed load the domain is already disposed here, and null tells the caller not
			// to cache it.
			return loaded ? appDomain : null;
		}

		/// <summary>
		/// AppDomain unloading event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void appDomainUnload(object sender, EventArgs e)
		{
			string name = ((AppDomain)sender).FriendlyName;
			// Throws if the friendly name is not a GUID, which holds only for domains created by
			// loadAppDomain.
			Guid guid = new Guid(name);
			_appDomains.Remove(guid);

			Log.WriteDiagIf(LogVerbosity.Medium, () => "AppDomain '" + name + "' unloading.");
		}

		#endregion Execute

		#region IDisposable

		/// <summary>
		/// Release resources.  If more than one of the assemblies implement the
		/// plugin methods, all of them are unloaded too.
		/// </summary>
		public void Dispose()
		{
			// Domains are disposed while _appDomains is enumerated; if an unload event removes an
			// entry during the loop, the enumeration throws.
			foreach (var kv in _appDomains)
			{
				kv.Value.Dispose();
			}
			_appDomains.Clear();
		}

		#endregion IDisposable

		#region Private members

		/// <summary>The PublishSet ID for the current PublishSet metadata loaded.</summary>
		private readonly int _publishSetId;

		/// <summary>Connect assembly info</summary>
		private readonly Dictionary<Guid, Guid> _dictConnectionMap = new Dictionary<Guid, Guid>();

		/// <summary><see cref="DotNetAssemblyInfo"/> entries.</summary>
		private readonly Dictionary<Guid, DotNetAssemblyInfo> _assemblyInfo = new Dictionary<Guid, DotNetAssemblyInfo>();

		/// <summary><see cref="DotNetAssemblyAppDomain"/> entries.</summary>
		private readonly Dictionary<Guid, DotNetAssemblyAppDomain> _appDomains = new Dictionary<Guid, DotNetAssemblyAppDomain>();

		#endregion Private members
	}
}
