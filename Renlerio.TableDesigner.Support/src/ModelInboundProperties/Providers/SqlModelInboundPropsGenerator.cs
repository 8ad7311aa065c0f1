/*
 * Supplies the SQL text for the SQL Server provider, using the dbo schema and positional ?
 * markers. The trailing comments only name the value that each marker takes.
 */
namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Providers
{
	internal static class SqlModelInboundPropsGenerator
	{
		internal static string GetModelInboundPropsItems()
		{
			// Because the markers are positional, a command's parameters must be added in the
			// order in which the markers appear, not by name.
			return
				@"SELECT PropID, IsEnabled, DataType, DefaultValue, Nullability FROM dbo.CT_ModelInboundProp WHERE PublishSetID = ? /*@publishSetId*/";
		}

		internal static string InsertModelInboundPropsItem()
		{
			return
				@"INSERT INTO dbo.CT_ModelInboundProp (PublishSetID, PropID, IsEnabled, DataType, DefaultValue, Nullability)" +
				"VALUES (? /*@publishSetId*/, ? /*@propId*/, ? /*@isEnabled*/, ? /*@dataType*/, ? /*defaultValue*/, ? /*@nullability*/)";
		}

		/// <summary>
		/// Here the order is the new PropID, then the four column values, then the publish set id
		/// and the old PropID. This differs from the insert, which starts with the publish set id.
		/// </summary>
		internal static string UpdateModelInboundPropsItem()
		{
			return
				@"UPDATE dbo.CT_ModelInboundProp SET PropID = ? /*@newPropId*/, IsEnabled = ? /*@isEnabled*/, DataType = ? /*@dataType*/, DefaultValue = ? /*@defaultValue*/, Nullability = ? /*@nullability*/ " +
				"WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = ? /*@oldPropId*/";
		}

		internal static string ExistingInboundPropId()
		{
			return @"SELECT COUNT(*) FROM dbo.CT_MappedInboundProp WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = ? /*@propId*/";
		}

		internal static string ExistingPropId()
		{
			return @"SELECT COUNT(*) FROM dbo.CT_Property WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = ? /*@propId*/";
		}

		internal static string DeleteModelInboundPropItem()
		{
			return @"DELETE FROM dbo.CT_ModelInboundProp WHERE PublishSetID = ? /*@publishSetId*/ AND PropID = ? /*@propId*/";
		}
	}
}
