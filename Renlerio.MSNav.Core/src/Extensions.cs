/*
 * Turns NAV/BC entities, property collections, filters, user info, connection parameters and
 * network credentials into readable text for logs. Entity-level methods pass their properties to
 * the collection formatter, which formats each property with the single-property formatter. All of
 * them rely on the Diag helpers to render values, including nulls. The two line formatters take
 * their property names from a FieldNamesResolved object and reject entities of the wrong type. A
 * linePrefix argument is passed down so nested output can be indented under its parent.
 */
using Renlerio.Common.Diagnostics;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core
{
    /// <summary>
    /// ToString() method helpers.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Writes one header line with the entity type and IsParent flag, followed by the property
        /// dump. The prefix and suppress flag go to the collection formatter unchanged, and
        /// AppendLine makes the result end in a newline.
        /// </summary>
        public static string ToDebugString(this MSNavEntity entity, string linePrefix = "", bool suppressUnchangedProps = false)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("EntityType={0}, IsParent={1}, Properties: {2}",
                entity.EntityType.ToString(), entity.IsParent, Diag.ObjectInfo(entity.Properties, p => p.ToDebugString(linePrefix, suppressUnchangedProps))));
            return sb.ToString();
        }

        /// <summary>
        /// Builds a one-line summary of a sales quote or sales order line, looking up each value by
        /// the names held in fieldNames_salesLine. Any other entity type throws ArgumentException
        /// before any lookup. Example: with linePrefix "  " and a Line_No value of 10, the result
        /// starts with "  SalesLine: #10 ".
        /// </summary>
        public static string ToDebugLine_SalesLine(this MSNavEntity entity, FieldNamesResolved_SalesLine fieldNames_salesLine, string linePrefix = "", bool suppressUnchangedProps = false)
        {
            if (entity.EntityType != MSNavEntityType.SalesQuoteLines && entity.EntityType != MSNavEntityType.SalesOrderLines)
            {
                throw new ArgumentException(string.Format("Invalid entity.EntityType:{0} in {1}", entity.EntityType, nameof(ToDebugLine_SalesLine)), nameof(entity));
            }

            return string.Format("{0}SalesLine: #{1} {2} No. \"{3}\", qty:{4}, ExpLine/RID:\"{5}\"/\"{6}\", desc: \"{7}\"",
                linePrefix,
                tryGetProperty(entity, fieldNames_salesLine.LineNo),
                tryGetProperty(entity, fieldNames_salesLine.Type),
                tryGetProperty(entity, fieldNames_salesLine.No),
                tryGetProperty(entity, fieldNames_salesLine.Quantity),
                tryGetProperty(entity, fieldNames_salesLine.RenlerioNestedLineNumber),
                tryGetProperty(entity, fieldNames_salesLine.RenlerioRecordId),
                tryGetProperty(entity, fieldNames_salesLine.Description)
                );
        }
        /// <summary>
        /// Converts the indexer result for fieldName to text, or returns the literal "[null]" when
        /// the indexer gives null, so the summary shows a visible marker rather than an empty slot.
        /// </summary>
        private static string tryGetProperty(this MSNavEntity entity, string fieldName)
        {
            return entity.Properties[fieldName]?.ToString() ?? "[null]";
        }
        /// <summary>
        /// Follows the same pattern as the sales line summary, but only for production order
        /// routing entities. It reads the Routing_ names from fieldNames_prodOrder and throws
        /// ArgumentException for any other entity type.
        /// </summary>
        public static string ToDebugLine_RoutingLine(this MSNavEntity entity, FieldNamesResolved_ProdOrderAll fieldNames_prodOrder, string linePrefix = "", bool suppressUnchangedProps = false)
        {
            if (entity.EntityType != MSNavEntityType.ProdOrderRouting)
            {
                throw new ArgumentException(string.Format("Invalid entity.EntityType:{0} in {1}", entity.EntityType, nameof(ToDebugLine_RoutingLine)), nameof(entity));
            }

            return string.Format("{0}RoutingLine: #{1}, op #{2}, No. \"{3}\", desc: \"{4}\"",
                linePrefix,
                tryGetProperty(entity, fieldNames_prodOrder.Routing_RoutingReferenceNo),
                tryGetProperty(entity, fieldNames_prodOrder.Routing_OperationNo),
                tryGetProperty(entity, fieldNames_prodOrder.Routing_No),
                tryGetProperty(entity, fieldNames_prodOrder.Routing_Description)
                );
        }
        /// <summary>
        /// With suppressUnchangedProps false, every property is listed through Diag.ObjectListInfo.
        /// With it true, the output is filtered. A property is printed only if its companion is
        /// true (or, when it has no companion, its value is non-null) and its state is not
        /// Unchanged. A closing line reports how many were left out. Example: for [Qty changed,
        /// QtySpecified true, Desc null], Qty prints at index 0, index 1 is skipped, Desc is
        /// hidden, and the footer reports 1.
        /// </summary>
        public static string ToDebugString(this MSNavPropertyCollection props, string itemLinePrefix = "", bool suppressUnchangedProps = false)
        {
            if (suppressUnchangedProps)
            {
                var sb = new StringBuilder();
                int suppressedCounter = 0;

                sb.AppendLine();

                var list = props.ToList();  // index can be used with List<> but not with "regular" IEnumerable<>;

                for (int i = 0; i < list.Count; i++)
                {
                    MSNavProperty prop = list[i];
                    MSNavProperty propNext = (i + 1 < list.Count) ? list[i + 1] : null;

                    if (!prop.Name.EndsWith("Specified"))
                    {   // We want to suppress all "Specified" properties.
                        bool showProp = false;

                        // A companion is recognised only when it directly follows its base
                        // property and its name is exactly the base name plus "Specified". A
                        // Specified entry anywhere else is skipped by the outer check and is
                        // neither printed nor counted.
                        bool hasSpecifiedProp = (propNext != null) && (propNext.Name == prop.Name + "Specified");
                        if (hasSpecifiedProp)
                        {   // For properties with a "Specified" companion property, show them only when "Specified" is true.
                            // The companion's value is cast to bool, so a null or non-bool value
                            // makes this cast throw.
                            if ((bool)propNext.Value)
                            {
                                showProp = true;
                            }
                        }
                        else
                        {   // Show a property that does not have a Specified companion only when its value is not null.
                            if (prop.Value != null)
                            {
                                showProp = true;
                            }
                        }

                        // We also suppress unchanged properties only for our "no-change" display, for Update/Modify operations.  Properties
                        // set to unchanged will be ignored by server and generally don't need to be included in the logs.
                        if (showProp)
                        {
                            showProp = prop.State != MSNavPropertyState.Unchanged;
                        }

                        if (showProp)
                        {
                            // The printed index is the entry's position in the full list,
                            // companions included, right-aligned in five columns. Gaps in the
                            // numbering show where entries were skipped.
                            sb.AppendFormat("{0}{1,5}: {2}", itemLinePrefix, i, Diag.ObjectInfo(prop, p => p.ToDebugString()));
                            sb.AppendLine();
                        }
                        else
                        {
                            // Counts every base property left out, whether it was null,
                            // unspecified or Unchanged, not only the Unchanged ones.
                            suppressedCounter++;
                        }

                        if (hasSpecifiedProp)
                        {   // Always suppress the Specified property.
                            // Steps past the companion just examined; together with the loop's own
                            // increment, this moves on to the entry after it.
                            i++;
                        }
                    }
                }

                sb.AppendFormat("{0}     ({1} unchanged properties were suppressed)", itemLinePrefix, suppressedCounter);
                sb.AppendLine();

                return sb.ToString();

            }
            else
            {
                // On this path, companions are listed like any other property.
                return Diag.ObjectListInfo<MSNavProperty>(props, itemLinePrefix, p => p.ToDebugString());
            }
        }
        public static string ToDebugString(this MSNavProperty prop)
        {
            // Pads the name into a 40-character left-aligned column so the values of consecutive
            // properties line up.
            return string.Format("[{0,-40}] : {1}", prop.Name, prop.ToDebugString_Value());
        }
        public static string ToDebugString_Value(this MSNavProperty prop)
        {
            // Strings get a "(String) " tag and go through Diag.StringInfo. Everything else,
            // including null, goes to Diag.ObjectInfo together with the declared property Type.
            string stringValue = prop.Value as string;
            if (stringValue == null)
            {
                return Diag.ObjectInfo(prop.Type, prop.Value);
            }
            else
            {
                return "(String) " + Diag.StringInfo(stringValue);
            }
        }
        public static string ToDisplayString(this MSNavEntityFilter filter)
        {
            // Doubled braces are literal braces, so a filter on No with criteria A|B renders as
            // {FieldName="No", Criteria="A|B"}.
            return string.Format("{{FieldName=\"{0}\", Criteria=\"{1}\"}}", filter.FieldName, filter.Criteria);
        }
        public static string ToDebugString(this MSNavEntityFilter filter)
        {
            return string.Format("{0}:  {1}", filter.FieldName, filter.Criteria);
        }
        public static string ToDebugString(this NavUserInfo userInfo, string linePrefix = "")
        {
            // Starts with a line break and puts each field on its own line after linePrefix, so
            // the block can follow a label in a larger log entry.
            return string.Format("\r\n{0}UserId:      {1}\r\n{0}CompanyName: {2}",
                                linePrefix,
                                Diag.StringInfo(userInfo.UserId),
                                Diag.StringInfo(userInfo.CompanyName));
        }
        public static string ToDebugString(this NavConnectParameters connectParameters, string linePrefix = "")
        {
            // OAuthHeader goes through Diag.SensitiveStringInfo instead of StringInfo. Credentials
            // are formatted by the NetworkCredential overload with the prefix extended by 13
            // spaces, the width of "Credentials: ", so the nested lines sit under the value
            // column.
            return string.Format("\r\n{0}Company:     {1}\r\n{0}HeaderType:  {2}\r\n{0}HeaderId:    {3}\r\n{0}OAuthHeader: {4}\r\n{0}Credentials: {5}",
                                linePrefix,
                                Diag.DiagInfo(connectParameters.Company, ""),
                                Diag.EnumInfo(connectParameters.HeaderType),
                                Diag.StringInfo(connectParameters.HeaderId),
                                Diag.SensitiveStringInfo(connectParameters.OAuthHeader),
                                Diag.ObjectInfo(connectParameters.Credentials, (o => o.ToDebugString(linePrefix + "             ")))
                                );
        }
        public static string ToDebugString(this NetworkCredential credential, string linePrefix = "")
        {
            // Domain and UserName are shown through Diag.StringInfo, while Password goes through
            // Diag.SensitiveStringInfo.
            return string.Format("\r\n{0}Domain:    {1}\r\n{0}UserName:  {2}\r\n{0}Password:  {3}",
                                linePrefix,
                                Diag.StringInfo(credential.Domain),
                                Diag.StringInfo(credential.UserName),
                                Diag.SensitiveStringInfo(credential.Password)
                                );
        }
    }
}
