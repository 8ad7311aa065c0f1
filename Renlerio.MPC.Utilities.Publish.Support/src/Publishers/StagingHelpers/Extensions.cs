/*
 * Extension helpers used while staging: predicates that classify manifest tables by friendly-name
 * prefix and config tables by list source, a builder for the "(type)_id" manifest friendly name,
 * and a mapping from CLR field types to target column data types.
 */
using System;
using System.Data.OleDb;

using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers
{
    internal static class Extensions
    {
        #region Public Methods - Publish Manifest classification tests

        public static bool IsPriceExtTable(this PublishManifestTableInfo table)
        {
            return StringExt.AreEqual(table.FriendlyName, PublishConstants.PublishManifestPriceExtName);
        }

        /// <summary>
        /// True only for derived lists whose source is a lookup table that is not
        /// runtime-evaluated; IsRuntimeList covers the runtime-evaluated case, so the two never
        /// both hold for one table.
        /// </summary>
        public static bool IsDerivedFromLookup(this ConfigTableBase table)
        {
            return table is DerivedList
                    && table.Source.RefreshType != ConfigTableSourceRefreshType.RuntimeEvaluated
                    && table.Source.Type == ConfigTableSourceType.LookupTable;
        }

        public static bool IsRuntimeList(this ConfigTableBase table)
        {
            return table is DerivedList
                    && table.Source.RefreshType == ConfigTableSourceRefreshType.RuntimeEvaluated;
        }

        /// <summary>
        /// With getSourceLookupId set, the name describes the list's source lookup instead of the
        /// table itself, and the table must be a DerivedList or the cast throws. Example: a display
        /// type rendered as T and id 12 give "(T)_12".
        /// </summary>
        public static string GetManifestFriendlyName(this DesignableTableBase table, bool getSourceLookupId = false)
        {
            var tableType = !getSourceLookupId ? table.TableType :
                            ConfigTableType.Lookup;
            var tableId = !getSourceLookupId ? table.Id : ((DerivedList)table).SourceLookupId;
            return string.Format("({0})_", Publish.Support.Extensions.PublisherDisplayTableType(tableType)) + tableId;
        }

        /// <summary>
        /// Matches on prefix only, and a null FriendlyName throws.
        /// </summary>
        public static bool IsListLookup(this PublishManifestTableInfo table)
        {
            var name = table.FriendlyName;
            return name.StartsWith(PublishConstants.PublishManifestListPrefix)
                || name.StartsWith(PublishConstants.PublishManifestLookupPrefix);
        }

        public static bool IsListLocalization(this PublishManifestTableInfo table)
        {
            return table.FriendlyName.StartsWith(PublishConstants.PublishManifestLocalizationPrefix);
        }

        #endregion

        /// <summary>
        /// Matches on the simple Type.Name, so the namespace is ignored and byte arrays are
        /// recognised by the name "Byte[]". Any type not listed throws, which ends whatever field
        /// list is being built.
        /// </summary>
        public static DataType ToDataType(this Type type)
        {
            switch (type.Name)
            {
                case "Boolean": return DataType.Bit;
                case "Int16": return DataType.SmallInt;
                case "Int32": return DataType.Integer;
                case "String": return DataType.NVarChar;
                case "DateTime": return DataType.DateTime;
                case "Guid": return DataType.UniqueIdentifier;
                case "Single": return DataType.Real;
                case "Double": return DataType.Float;
                case "Decimal": return DataType.Decimal;
                case "Byte": return DataType.TinyInt;
                case "Byte[]": return DataType.Image;
                default: break;
            }

            throw new Exception(String.Format("Unhandled field type: {0}", type.FullName));
        }
    }
}
