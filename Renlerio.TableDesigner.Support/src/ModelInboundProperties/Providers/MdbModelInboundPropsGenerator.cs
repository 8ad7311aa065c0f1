/*
 * Supplies the SQL text for the Access-backed provider's reads and writes on the model inbound
 * property tables. Every statement is scoped to one publish set through the named @publishSetId
 * parameter.
 */
namespace Renlerio.TableDesigner.Support.ModelInboundProperties.Providers
{
	internal static class MdbModelInboundPropsGenerator
	{
		internal static string GetModelInboundPropsItems()
		{
			return
				@"SELECT PropID, IsEnabled, DataType, DefaultValue, Nullability FROM CT_ModelInboundProp WHERE PublishSetID = @publishSetId";
		}

		internal static string InsertModelInboundPropsItem()
		{
			return
				@"INSERT INTO CT_ModelInboundProp (PublishSetID, PropID, IsEnabled, DataType, DefaultValue, Nullability)" +
				"VALUES (@publishSetId, @propId, @isEnabled, @dataType, @defaultValue, @nullability)";
		}

		internal static string UpdateModelInboundPropsItem()
		{
			return
				@"UPDATE CT_ModelInboundProp SET PropID = @newPropId, IsEnabled = @isEnabled, DataType = @dataType, DefaultValue = @defaultValue, Nullability = @nullability " +
				"WHERE PublishSetID = @publishSetId AND PropID = @oldPropId";
		}

		/// <summary>
		/// Counts rows in CT_MappedInboundProp rather than CT_ModelInboundProp, returning a single
		/// COUNT(*) value for that publish set and id.
		/// </summary>
		internal static string ExistingInboundPropId()
		{
			return @"SELECT COUNT(*) FROM CT_MappedInboundProp WHERE PublishSetID = @publishSetId AND PropID = @propId";
		}

		internal static string ExistingPropId()
		{
			return @"SELECT COUNT(*) FROM CT_Property WHERE PublishSetID = @publishSetId AND PropID = @propId";
		}

		internal static string DeleteModelInboundPropItem()
		{
			return @"DELETE FROM CT_ModelInboundProp WHERE PublishSetID = @publishSetId AND PropID = @propId";
		}
	}
}
