/*
 * Exposes the model inbound property table operations by forwarding each call to a provider, and
 * chooses that provider from the connection string. The operations read items, insert items,
 * update items, check a property id and delete a property. The static selectors return an
 * Access-backed provider when the string looks like an Access connection string or file path, and
 * a SQL provider otherwise. Callers then get an adapter either by constructing one or through the
 * provider's GetTableAdapter.
 */
using System;
using System.Collections.Generic;

using Renlerio.Common.DataAccess;
using Renlerio.TableDesigner.Support.ModelInboundProperties.Providers;
using ConfigModelInboundPropsItem = Renlerio.TableDesigner.Support.ModelInboundProperties.Model.ConfigModelInboundPropsItem;

namespace Renlerio.TableDesigner.Support.ModelInboundProperties
{
	public sealed class ModelInboundPropsTableAdapter
	{
		private readonly ModelInboundPropsTableProviderBase _provider;

		public ModelInboundPropsTableAdapter(ModelInboundPropsTableProviderBase provider)
		{
			// A null provider is rejected here, so every forwarding method below can call it
			// without a check of its own.
			_provider = provider ?? throw new ArgumentNullException("provider");
		}

		public static ModelInboundPropsTableProviderBase SelectModelInboundPropsTableProvider(int pubSetId, string connectionString)
		{
			// Both overloads apply the same test. For example, a string that the DataUtil checks
			// accept as an Access file path goes to MdbModelInboundPropsTableProvider, and any
			// other string goes to SqlModelInboundPropsTableProvider.
			return DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString)
				? (ModelInboundPropsTableProviderBase) new MdbModelInboundPropsTableProvider(pubSetId, connectionString)
				: new SqlModelInboundPropsTableProvider(pubSetId, connectionString);
		}

		public static ModelInboundPropsTableProviderBase SelectModelInboundPropsTableProvider(Guid pubSetId, string connectionString)
		{
			return DataUtil.IsAccessDbConnectionString(connectionString) || DataUtil.IsAccessDbFilePath(connectionString)
				? (ModelInboundPropsTableProviderBase) new MdbModelInboundPropsTableProvider(pubSetId, connectionString)
				: new SqlModelInboundPropsTableProvider(pubSetId, connectionString);
		}

		public List<ConfigModelInboundPropsItem> GetModelInboundPropsItems()
		{
			return _provider.GetModelInboundPropsItems();
		}

		public void InsertModelInboundPropsItems(List<ConfigModelInboundPropsItem> newItems)
		{
			_provider.InsertModelInboundPropsItems(newItems);
		}

		public void UpdateModelInboundPropsItems(List<ConfigModelInboundPropsItem> modifiedItems)
		{
			_provider.UpdateModelInboundPropsItems(modifiedItems);
		}

		public bool PropIdExists(string id)
		{
			return _provider.PropIdExists(id);
		}

		public void DeleteModelInboundProp(string propId)
		{
			_provider.DeleteModelInboundProp(propId);
		}
	}
}
