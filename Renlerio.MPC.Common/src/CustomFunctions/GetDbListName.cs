/*
 * Resolves a database list name from the list name argument, the current data context's database
 * and the engine's publish set. An optional second argument acts as a product configuration
 * override, and a null list name is treated as empty.
 */
using Renlerio.Common.DataAccess;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
	/// <remarks>
	/// Return provided DB list name
	/// </remarks>
	public sealed class GetDbListName : CustomFunctionBase
	{
		public override int MinArgs { get { return 1; } }
		public override int MaxArgs { get { return 2; } }
		public override string Name { get { return "GetDbListName"; } }

		public override object Evaluate(object[] args)
		{
			string listName = (args[0] ?? string.Empty).ToString();
			string productConfigurationIdOverride = (args.Length > 1) ? args[1].ToString() : null;
			int publishSetId = Fps.Engine.PublishSetId;
			return DbTableNameUtil.GetListName(DataContext.Current.DatabaseName, publishSetId, listName, productConfigurationIdOverride);
		}
	}
}
