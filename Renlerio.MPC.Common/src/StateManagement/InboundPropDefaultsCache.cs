/*
 * Loads the non-empty inbound property default values for one publish set from two tables, once,
 * in the constructor. It keeps them case-insensitively by property id in Props. A failed query is
 * logged and leaves Props empty, or filled with the rows read before the failure.
 */
using System;
using System.Data.Common;
using System.Text;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility.Collections;
using Microsoft.Data.SqlClient;

namespace Renlerio.MPC.Common.StateManagement
{
    internal class InboundPropDefaultsCache
    {
        public InboundPropDefaultsCache(IPublishSetIdentifier publishSetIdentifier)
        {
            _publishSetIdentifier = publishSetIdentifier;
            // The identifier is assigned first because loadProps reads it.
            Props = loadProps();
        }

        private CaseInsensitiveDictionary<(string, string)> loadProps()
        {
            var result = new CaseInsensitiveDictionary<(string, string)>();
            try
            {
                // UNION ALL merges rows from both tables without removing duplicates, and both
                // halves drop NULL and empty defaults.
                var cm = "SELECT PropID, DefaultValue FROM CT_MappedInboundProp WHERE PublishSetID = @publishSetID AND ( DefaultValue IS NOT NULL AND DefaultValue <> '' )"
                    + " UNION ALL"
                    + " SELECT PropID, DefaultValue FROM CT_ModelInboundProp WHERE PublishSetID = @publishSetID AND ( DefaultValue IS NOT NULL AND DefaultValue <> '' )";
                using (var cmd = new DataCommand(cm))
                {
                    cmd.AddParameter("@publishSetID", DataType.Int32).Value = _publishSetIdentifier.PublishSetId;
                    using (var dr = Data.GetDataReader(cmd))
                    {
                        while (dr.Read())
                        {
                            var id = dr.GetString(0);
                            var defaultValue = dr.IsDBNull(1) ? null : dr.GetString(1);
                            // Assigning through the indexer rather than adding means a PropID seen
                            // twice, or differing only by case, keeps the last row read. The tuple
                            // stores the id again as its first item.
                            result[id] = (id, defaultValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so construction still succeeds.
                Log.WriteException(ex, "Error loading user defined context properties.");
            }
            return result;
        }

        private readonly IPublishSetIdentifier _publishSetIdentifier;

        public CaseInsensitiveDictionary<(string, string)> Props { get; }
    }
}
