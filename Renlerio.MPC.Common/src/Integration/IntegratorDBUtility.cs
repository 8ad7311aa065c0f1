using System.Collections.Generic;
using System.Data;
using Renlerio.Common.DataAccess;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Common.Integration
{
    public static class IntegratorDBUtility
    {
        /// <summary>
        /// Uses the obsolete CT_ContextProp table; new code should read CT_MappedInboundProp as the
        /// attribute says.
        /// </summary>
        [System.Obsolete("CT_ContextProp is obsolete, inbound mapping information should be pulled from CT_MappedInboundProp")]
        public static int GetContextPropCount(string entityType)
        {
            using (var cm = new DataCommand(@"SELECT COUNT(*) FROM dbo.CT_ContextProp WHERE EntityType = @entityType", CommandType.Text))
            {
                cm.AddParameter("@entityType", DataType.String, 255).Value = entityType;
                cm.Credentials = getDbCreds();

                // Data.GetValue is given 0 as a fallback value.
                int propCount = Data.GetValue(cm, 0);

                return propCount;
            }
        }

        [System.Obsolete("CT_ContextProp is obsolete, inbound mapping information should be pulled from CT_MappedInboundProp")]
        public static IEnumerable<string> GetContextPropFields(string entityType)
        {
            using (var cm = new DataCommand(@"SELECT DISTINCT FieldName FROM dbo.CT_ContextProp WHERE EntityType = @entityType", CommandType.Text))
            {
                cm.AddParameter("@entityType", DataType.String, 255).Value = entityType;
                cm.Credentials = getDbCreds();

                using (var dr = Data.GetDataReader(cm))
                {
                    while (dr.Read())
                    {
                        string fieldName = null;
                        if (!dr.IsDBNull(0)) fieldName = dr.GetString(0);
                        // Null and empty field names are skipped, so the result may be shorter
                        // than the row count.
                        if (!string.IsNullOrEmpty(fieldName)) yield return fieldName;

                        fieldName = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Retrieves the manufacturing order (MO) ID value from the optiondata defined by <paramref name="optionId"/>.
        /// </summary>
        /// <param name="optionId">The optiondata ID of the optiondata from which to retrieve the ID of its related MO.</param>
        /// <returns>The MO ID of the optiondata or an empty string if the optiondata has not yet been related to an MO.</returns>
        public static string GetMrpIdByOptionId(string optionId)
        {
            using (var cm = new DataCommand(@"SELECT MRPID FROM dbo.CT_Option WHERE OptionID = @optionID", CommandType.Text))
            {
                cm.AddParameter("@optionID", DataType.String, 30).Value = optionId;
                cm.Credentials = getDbCreds();

                // An empty string is passed as the fallback value, matching the documented "not
                // yet related" result.
                string mrpId = Data.GetValue(cm, string.Empty);

                return mrpId;
            }
        }

        /// <summary>
        ///     Stores a manufacturing order (MO) ID value for the line-item defined by <paramref name="optionId"/>.
        /// </summary>
        /// <param name="optionId">The line-item ID of the line-item for which to store the MO ID.</param>
        /// <param name="mrpId">The MO ID of the line-item.</param>
        public static void SetMrpIdByOptionId(string optionId, string mrpId)
        {
            using (var cm = new DataCommand(@"UPDATE dbo.CT_Option SET MRPID = @mrpID WHERE OptionID = @optionID", CommandType.Text))
            {
                // The MO ID parameter allows 60 characters, twice the 30 of the option ID.
                cm.AddParameter("@mrpID", DataType.String, 60).Value = mrpId;
                cm.AddParameter("@optionID", DataType.String, 30).Value = optionId;
                cm.Credentials = getDbCreds();

                // The UPDATE changes nothing if no row has the given OptionID, and that outcome is
                // not reported.
                Data.Execute(cm);
            }
        }

        private static DatabaseCredentials getDbCreds()
        {
            // Credentials come from the current DataContext, so these methods depend on one being
            // set up for the calling context.
            return DataContext.Current.GetCredentials();
        }
    }
}
