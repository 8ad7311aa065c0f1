/*
 * Defines the contract that each storage-specific provider implements, and holds the publish set
 * identifier and connection string that its queries use. Callers reach the abstract operations
 * through a ModelInboundPropsTableAdapter, which forwards each call back to the provider.
 */
using System.Collections.Generic;

using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using ConfigModelInboundPropsItem = Renlerio.TableDesigner.Support.ModelInboundProperties.Model.ConfigModelInboundPropsItem;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Providers
{
	public abstract class ModelInboundPropsTableProviderBase
	{
		private readonly PublishSetIdentifier _pubSetId;

		/// <summary>
		/// Cached adapter, created on the first GetTableAdapter call. The adapter and this provider
		/// refer to each other.
		/// </summary>
		private ModelInboundPropsTableAdapter _tableAdapter;

		protected ModelInboundPropsTableProviderBase(PublishSetIdentifier pubSetId, string connectionString)
		{
			_pubSetId = pubSetId;
			ConnectionString = connectionString;
		}

		protected internal PublishSetIdentifier PublishSetIdent
		{
			get
			{
				return _pubSetId;
			}
		}

		public string ConnectionString
		{
			get;
		}

		public ModelInboundPropsTableAdapter GetTableAdapter()
		{
			// Builds the adapter around this provider once, and returns that same instance on
			// every later call.
			return _tableAdapter ?? (_tableAdapter = new ModelInboundPropsTableAdapter(this));
		}

		internal abstract List<ConfigModelInboundPropsItem> GetModelInboundPropsItems();

		internal abstract void InsertModelInboundPropsItems(List<ConfigModelInboundPropsItem> newItems);

		internal abstract void UpdateModelInboundPropsItems(List<ConfigModelInboundPropsItem> modifiedItems);

		internal abstract bool PropIdExists(string id);

		internal abstract void DeleteModelInboundProp(string id);
	}
}
