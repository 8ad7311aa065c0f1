using System;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.Common.Security;
using Renlerio.Common.Configurator;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core.Config;
using Microsoft.SqlServer.Server;

namespace Renlerio.MSAx.Core
{
	/// <summary>
	/// Extended event capabilities available to the AX web integrator.
	/// </summary>
	public class AxWebIntegratorExtensionBase : WebIntegratorExtensionBase
	{
		#region SaveToAx Events
		/// <summary>
		/// AX has not received anything yet. This event is raised before signaling to remote processors (like those polling from the local DB).
		/// </summary>
		/// <param name="axContext"></param>
		/// <param name="cancel">To skip sending/saving to the remote, cancel by setting this to true.</param>
		public virtual void BeforeSaveToAx(AxContext axContext, string xmlConfiguration, ISaveContext saveContext, out bool cancel)
		{
			// By default saving always goes ahead. An override that sets this to true stops the
			// save to AX.
			cancel = false;
		}

		/// <param name="axContext"></param>
		/// <param name="successful"></param>
		public virtual void AfterSaveToAx(AxContext axContext, bool successful, string xmlConfiguration, ISaveContext saveContext)
		{
		}
		#endregion

		#region CreateItem Events
		/// <summary>
		/// Occurs before Ax does just before it creates a new entity.
		/// </summary>
		/// <param name="axContext"></param>
		/// <param name="cancel">Can be used to set and/or cancel out of the item creation process.</param>
		public virtual void BeforeCreateEntity(AxContext axContext, string xmlConfiguration, out bool cancel)
		{
			// By default item creation always goes ahead.
			cancel = false;
		}

		/// <summary>
		/// Occurs after Ax has created a new entity.
		/// </summary>
		/// <param name="axContext"></param>
		/// <param name="successful"></param>
		public virtual void AfterCreateEntity(AxContext axContext, bool successful, string xmlConfiguration)
		{
		}
		#endregion

		#region Misc

		/// <summary>
		/// Extended events such as retrieving the user's access to this series. Publishing will not occur unless
		/// the user has at least publish option rights.
		/// </summary>
		/// <param name="axContext"></param>
		/// <returns></returns>
		public virtual UserAccess GetUserAccess(AxContext axContext)
		{
			// Grants full rights by default, so publishing is never blocked unless a derived class
			// narrows access.
			return UserAccess.FullControl;
		}

		/// <summary>
		/// Retrieve the constraints to use for this series and model key.
		/// </summary>
		/// <param name="axContext"></param>
		/// <returns></returns>
		public virtual SeriesModelConstraints RetrieveSeriesModelConstraints(AxContext axContext)
		{
			return new SeriesModelConstraints();
		}

		/// <summary>
		/// Allows the integrator to override the model change behavior if need be.
		/// </summary>
		/// <param name="axContext"></param>
		/// <returns></returns>
		public virtual ModelChangeBehavior RetrieveModelChangeBehavior(AxContext axContext)
		{
			return ModelChangeBehavior.None;
		}

		/// <summary>
		/// This replaces BeforeValidateProduct. Overrides must always assign the out result.
		/// </summary>
		public virtual void ValidateEntity(AxContext axContext, string xmlConfiguration, out ValidationResult validationResult)
		{
			validationResult = ValidationResult.Validate;
		}

		[Obsolete(nameof(BeforeValidateProduct) + " is now deprecated, please use " + nameof(ValidateEntity) + " instead.")]
		public virtual void BeforeValidateProduct(AxContext axContext, string xmlConfiguration, string itemId, out bool skip)
		{
			skip = false;
		}
		#endregion

		#region LoadConfigXML Ax events
		/// <summary>
		/// Raised before loading XML using ax configuration
		/// </summary>
		/// <param name="axContext"></param>
		public virtual void BeforeLoadConfigXmlAx(AxContext axContext)
		{
		}

		/// <summary>
		/// Raised after xml config loaded using ax config
		/// </summary>
		/// <param name="axContext"></param>
		/// <param name="xmlConfiguration"></param>
		/// <returns></returns>
		public virtual string AfterLoadConfigXmlAx(AxContext axContext, string xmlConfiguration)
		{
			// The returned string replaces the loaded configuration, so an override must return
			// the XML, not null, unless callers accept null.
			return xmlConfiguration;
		}
		#endregion
	}
}
