/*
 * Turns a formula token into a runtime value. Property tokens are looked up through PropertyUtil
 * by their formula text. Special tokens become a list or lookup table name, built from the current
 * database name and the resolver's publish set id. Literals return their property-sheet text.
 * FormulaTokenResolverSettings carries the publish set, engine and category that these lookups
 * read from.
 */
using System;
using Renlerio.Common.DataAccess;

namespace Renlerio.MPC.Common.Utility
{
    internal class FormulaTokenResolverSettings
    {
        /// <summary>
        /// Defaults to PublishSetIdentifier.Unspecified, so table-name tokens resolved without
        /// setting it use that identifier's PublishSetId.
        /// </summary>
        public Core.Mpc.DataAccess.Identifiers.IPublishSetIdentifier PublishSet = Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier.Unspecified;
        public CompatEngine Engine = null;
        public string CategoryId = null;
    }

    internal static class FormulaTokenUtil
    {
        /// Retrieves the value of a Properties based on the formula. Includes the ability to reference the properties directly ($A) or via list table reference etc (A.B)
        internal static object Resolve(FormulaTokenBase token, FormulaTokenResolverSettings resolver)
        {
            if (token == null)
                throw new ArgumentNullException(nameof(token));
            if (resolver == null)
                throw new ArgumentNullException(nameof(resolver));

            switch (token.Type)
            {
                case FormulaTokenType.Property:
                    return PropertyUtil.GetValue(token.GetFormulaText(), resolver);
                case FormulaTokenType.Special:
                    // Every Special token is cast to SpecialFormulaToken_TableName, so a Special
                    // token of any other runtime type throws InvalidCastException here instead of
                    // reaching the inner default.
                    var st = (SpecialFormulaToken_TableName)token;
                    switch (st.SpecialType)
                    {
                        case SpecialFormulaTokenType.ListTableName:
                            // Both table-name branches read the ambient DataContext.Current for
                            // the database name and pass the table use as its ToString() text.
                            return DbTableNameUtil.GetListName(DataContext.Current.DatabaseName, resolver.PublishSet.PublishSetId, st.TableId, st.InternalTableUse.ToString());
                        case SpecialFormulaTokenType.LookupTableName:
                            return DbTableNameUtil.GetLookupTableName(DataContext.Current.DatabaseName, resolver.PublishSet.PublishSetId, st.TableId, st.InternalTableUse.ToString());
                        default:
                            throw new NotSupportedException("Unsupported special type.");
                    }
                case FormulaTokenType.Literal:
                    return token.GetPropSheetText();
                default:
                    throw new NotSupportedException("Unsupported token type.");
            }
        }
    }
}
