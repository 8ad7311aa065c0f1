/*
 * Declares, without implementing, the contract a concrete MSAx web integrator must fulfil. Apart
 * from the constructor, which passes the execution context on to WebIntegratorBase, every member
 * is abstract. A subclass therefore supplies the extension object, context acquisition,
 * configuration loading and saving, connection, a keyed lookup, assembly item listing, BOM and
 * route creation, AX configuration saving and disposal.
 */
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using Renlerio.Common.Security;
using Renlerio.MPC.Common.Integration;
using Renlerio.MSAx.Core.Entities;
using Renlerio.Common.Configurator;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core.Config;
using Microsoft.SqlServer.Server;
using Renlerio.Core.Utility.Collections;
using Renlerio.MSAx.Core.Sdk;

namespace Renlerio.MSAx.Core
{
	/// <summary>
	/// Main external facing entry point into the MSAx web integrator.
	/// </summary>
	public abstract class AXWebIntegratorBase : WebIntegratorBase, IWebIntegrator4, IMSAxIntegrator
	{
		#region Constructors
		/// <param name="executionContext"></param>
		protected AXWebIntegratorBase(WebIntegratorExecutionContext executionContext)
		  : base(executionContext)
		{
		}
		#endregion

		#region IWebIntegrator3 Implementation

		#region Extension
		public abstract WebIntegratorExtensionBase Extension { get; }
		#endregion

		#region AcquireContext
		public abstract WebIntegratorContext AcquireContext();
		#endregion

		#region LoadConfiguration
		public abstract string LoadConfiguration();
		#endregion

		#region SaveConfiguration
		/// <summary>
		/// Takes the configuration as an XML string together with a SaveContext, and reports
		/// success as a bool.
		/// </summary>
		public abstract bool SaveConfiguration(string xmlConfiguration, SaveContext saveContext);
		#endregion

		#region Connect
		public abstract bool Connect(IWebIntegratorConnect connectParameters);
		#endregion
		#endregion

		#region IWebIntegratorBase Implemntation

		#region [Indexer]
		/// <summary>
		/// The indexer is read-only and typed as object, so callers must cast whatever value comes
		/// back for a key.
		/// </summary>
		public abstract object this[string key] { get; }
		#endregion
		#endregion

		#region IMSIntegratorBase Implementation

		#region GetAssemblyItems
		/// <summary>
		/// Returns the same CreateBomInfo type that CreateBomRoutes takes, so its result can be
		/// passed straight to that method.
		/// </summary>
		public abstract List<CreateBomInfo> GetAssemblyItems();
		#endregion

		#region CreateBomRoutes
		/// <summary>
		/// Creates the BOMs and routes for the provided line items.
		/// </summary>
		/// <param name="lineItems"></param>
		/// <returns></returns>
		public abstract CreateBomsResponse[] CreateBomRoutes(IEnumerable<CreateBomInfo> lineItems);
		#endregion

		#region SaveAxConfiguration	     
		public abstract IEnumerable<ExpAxProcessedRecordResult> SaveAxConfiguration(SaveProcessFlags processFlags);
		#endregion
		#endregion

		#region IDisposable Implementation

		#region Dispose
		/// <summary>
		/// Override this method do cleanup AXWebIntegratorBase
		/// </summary>
		public abstract void Dispose();
		#endregion
		#endregion
	}
}
