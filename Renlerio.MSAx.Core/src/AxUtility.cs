/*
 * Static helpers for the MSAx integrator. They turn an MSAxConfigurableType into its display
 * names, forward entity reads and saves to AxProxiesManager with the caller's dynamic service
 * context, and test text against a base64 pattern. No state is kept apart from the compiled regex,
 * so the methods can be called in any order and each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Renlerio.Common.Configurator;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.PropertyMappings;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using Microsoft.OData.Client;
using Microsoft.SqlServer.Server;

namespace Renlerio.MSAx.Core
{
	public static class AxUtility
	{
		#region Public Methods

		#region GetEntityNames
		/// <summary>
		/// Returns the display name and plural display name for the provided MSAXConfigurableType.
		/// Throws an ArgumentException for an unsupported entity type.
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="entityName"></param>
		/// <param name="entityNamePlural"></param>
		public static void GetEntityNames(MSAxConfigurableType entityType, out string entityName, out string entityNamePlural)
		{
			// None is refused here, before either display-name call runs.
			if (entityType == MSAxConfigurableType.None) throw new ArgumentException($"Unsupported entity type: {entityType}", nameof(entityType));

			// An IndexOutOfRangeException from either display-name call is rethrown as an
			// ArgumentException, with the caught exception as its inner exception, so callers
			// catch one exception type for every unsupported value.
			try
			{
				entityName = entityType.ToDisplayName();
				entityNamePlural = entityType.ToDisplayNamePlural();
			}
			catch (IndexOutOfRangeException ex)
			{
				throw new ArgumentException($"Unsupported entity type: {entityType}", nameof(entityType), ex);
			}
		}

		#endregion

		#region Entity Access
		public static MSAxEntity GetEntityById(IDynamicServiceContext dynamicServiceContext, string id)
		{
			// No type is passed in; the lookup uses the type from the context's EntityIdentifier,
			// so the id must belong to that type.
			return AxProxiesManager.GetEntity(dynamicServiceContext, dynamicServiceContext.EntityIdentifier.Type, id);
		}

		public static IEnumerable<MSAxEntity> GetEntities(IDynamicServiceContext dynamicServiceContext, MSAxConfigurableType entityType, string[] searchParams)
		{
			return AxProxiesManager.GetEntities(dynamicServiceContext, entityType, searchParams);
		}

		public static void SaveEntity(IDynamicServiceContext dynamicServiceContext, MSAxEntity entity)
		{
			AxProxiesManager.UpdateEntity(dynamicServiceContext, entity);
		}

		public static void SaveEntities(IDynamicServiceContext dynamicServiceContext, IEnumerable<MSAxEntity> entities)
		{
			AxProxiesManager.UpdateEntities(dynamicServiceContext, entities);
		}
		#endregion

		#region Base64
		/// <summary>
		/// Matches any run of base64 alphabet characters, optionally ended by two characters plus
		/// "==" or three characters plus "=". For example, "QUJD" matches through the run and
		/// "QUI=" through the ending.
		/// </summary>
		static readonly Regex _base64RegEx = new Regex(
			@"^(?:[A-Za-z0-9+/])*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=)?$");
		/// <summary>
		/// Returns whether the provided string value is a valid base 64 string
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsBase64(string value)
		{
			// Whitespace around the value is trimmed first, and a null value throws on Trim
			// instead of returning false.
			return _base64RegEx.IsMatch(value.Trim());
		}
		#endregion

		#endregion
	}
}
