/*
 * Declares the storage-side operations the property defaults editor needs: reading defaults items
 * for a category at an assign level, writing edited items back, and listing categories, models and
 * a category's options. Subclasses supply these for one store.
 */
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.TableDesigner.Support.PropertyDefaults.Model;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Providers
{
	/// <summary>
	/// Base for the storage-specific property defaults providers; holds the publish set and
	/// connection string each query is scoped to.
	/// </summary>
	public abstract class PropertyDefaultsTableProviderBase
	{
		protected PropertyDefaultsTableProviderBase(PublishSetIdentifier pubSetId, string connectionString)
		{
			PublishSetIdent = pubSetId;
			ConnectionString = connectionString;
		}

		/// <summary>
		/// Get-only, so both values are fixed once the constructor sets them and stay the same for
		/// the provider's lifetime.
		/// </summary>
		protected internal PublishSetIdentifier PublishSetIdent { get; }

		public string ConnectionString { get; }

		internal abstract List<ConfigPropertyDefaultsItem> GetPropertyDefaultsItems(string categoryId, PropertyAssignLevel assignLevel);

		internal abstract void UpdatePropertyDefaultsItems(List<ConfigPropertyDefaultsItem> items);

		internal abstract List<ConfigCategory> GetCategories();

		internal abstract List<ConfigModel> GetModels();

		internal abstract List<ConfigOption> GetOptions(string categoryId);
	}
}
