using System;
using System.Collections.Generic;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.CodeunitModel;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyClasses;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk
{
	/// <summary>
	/// The common interface to interacting with all existing Nav proxies dynamically.
	/// </summary>
	public static class MSNavProxiesManager
	{
		#region privates members

		private const bool DisableProxyCache = false;
		private static readonly object _cachedProxiesSyncRoot = new object();
		private static readonly Dictionary<string, IMSNavEntityProxy> _cachedProxies = new Dictionary<string, IMSNavEntityProxy>();

		private static WebProxy _webProxy;

		#endregion

		#region private methods

		/// <summary>
		/// Returns the single cached proxy for this entity type, Nav identifier and credential
		/// override, creating it on first use.
		/// </summary>
		private static IMSNavEntityProxy getProxy(NavContext navContext, NetworkCredential credentialOverride,
			MSNavEntityType entityType)
		{
			NavIdentifier webServiceInfo = navContext.NavIdentifier;

			// we need to configure the web service proxy for cross domain authentication
			if (webServiceInfo.ProxyCredential != null && _webProxy == null)
			{
				_webProxy = new WebProxy(webServiceInfo.WebServiceServer, webServiceInfo.WebServicePort)
				{
					Credentials = (NetworkCredential)webServiceInfo.ProxyCredential
				};
				WebRequest.DefaultWebProxy = _webProxy;
			}

			//// generate the proxy key
			string proxyKey = string.Format("{0}:{1}:{2}", entityType.ToString(), webServiceInfo.GetHashCode(),
				(credentialOverride == null) ? 0 : $"{credentialOverride.Domain}:{credentialOverride.UserName}:{credentialOverride.Password}".GetHashCode());

			// Every read and write of the cache happens inside the lock, since Dictionary is not
			// safe for concurrent reads alongside an Add.
			lock (_cachedProxiesSyncRoot)
			{
				if (!_cachedProxies.ContainsKey(proxyKey))
				{
					// The credential override is part of the key, so a call with another
					// override builds its own proxy.
					var proxy = NavProxyFactory.CreatePageProxy(navContext, credentialOverride, entityType);
					_cachedProxies.Add(proxyKey, proxy);
				}

				return _cachedProxies[proxyKey];
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Gets the NavEntity type based on static code generation.
		/// </summary>
		/// <param name="navContext">The nav context.</param>
		/// <param name="entityType">The entity type.</param>
		/// <param name="hierarchy">Parent or Detail.</param>
		/// <param name="credentialOverride">The credential to override the default web service credentials.</param>
		/// <returns>The type of the entity.</returns>
		public static Type GetEntityType(NavContext navContext, MSNavEntityType entityType, EntityTypeHierarchy hierarchy, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.GetEntityType(hierarchy);
		}

		public static MSNavParentEntity GetEntity(NavContext navContext, MSNavEntityType entityType, string objectId, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.GetEntity(objectId);
		}

		public static MSNavParentEntity GetDefaultEntityInstance(NavContext navContext, MSNavEntityType entityType, EntityTypeHierarchy hierarchy, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.GetDefaultEntityInstance(hierarchy);
		}

		public static MSNavParentEntity UpdateEntity(NavContext navContext, MSNavParentEntity entity, NetworkCredential credentialOverride = null)
		{
			// The proxy is chosen from the entity's own type, so the entity must carry a known
			// type rather than Unknown.
			var proxy = getProxy(navContext, credentialOverride, entity.EntityType);
			return proxy.UpdateEntity(entity);
		}

		public static bool DeleteEntity(NavContext navContext, MSNavEntityType entityType, MSNavEntity entity, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.DeleteEntity(entity);
		}

		public static bool DeleteDetailEntity(NavContext navContext, MSNavEntityType parentEntityType, MSNavEntity detailEntity, NetworkCredential credentialOverride = null)
		{
			// Detail rows are deleted through the parent's proxy, so this takes the parent entity
			// type, not the detail type.
			var proxy = getProxy(navContext, credentialOverride, parentEntityType);
			return proxy.DeleteDetailEntity(detailEntity);
		}
        

		public static IList<MSNavEntity> ReadMultiple(NavContext navContext, MSNavEntityType entityType, IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.ReadMultiple(filters, bookmarkKey, setSize);
		}


		public static void CreateMultiple(NavContext navContext, MSNavEntityType entityType, IList<MSNavEntity> entities, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			proxy.CreateMultiple(entities);
		}

		public static MSNavEntity CreateEntity(NavContext navContext, MSNavEntityType entityType, MSNavEntity entity, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			return proxy.Create(entity);
		}

		public static void UpdateMultiple(NavContext navContext, MSNavEntityType entityType, IList<MSNavEntity> entities, NetworkCredential credentialOverride = null)
		{
			var proxy = getProxy(navContext, credentialOverride, entityType);
			proxy.UpdateMultiple(entities);
		}


		public static void TestConnection(NavContext navContext, NetworkCredential credentialOverride = null)
		{
			// Connection testing uses a fresh, uncached proxy on a copy of the context without a
			// company.
			var proxy = new MSNavSystemProxy(navContext.CloneWithoutCompany(), credentialOverride);
			proxy.TestConnection();
		}

		#endregion

		#region pre defined codeunit function calls

		/// <summary>
		/// The after-save codeunit proxy is built on every call and is never cached.
		/// </summary>
		public static object CallPreDefCodeunitFunction(NavContext navContext, NetworkCredential credentialOverride,
			PreDefinedCodeunitType codeunitType, string webServiceName, string functionName, params object[] parameters)
		{
			// The AfterSave codeunit type is always used here, whatever codeunitType is passed in.
			var proxy = NavProxyFactory.CreatePreDefCodeunitProxy(navContext, credentialOverride, PreDefinedCodeunitType.AfterSave, webServiceName, functionName);
			var result = proxy.Call(parameters);
			return result;
		}
		#endregion

	}
}
