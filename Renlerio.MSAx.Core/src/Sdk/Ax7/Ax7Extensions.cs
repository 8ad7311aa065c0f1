/*
 * Turns a delimited note string into note entities and appends them to the target entity's Notes
 * collection. ExpDocuRef.Parse splits the text with the configured note delimiter. A DocuRef
 * entity is created from the service context for each parsed note. Its fields are filled from the
 * note, the company, and the line and record identifiers. It is then tagged with a reference
 * record type that depends on the target's object type.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Collections.Generic;

namespace Renlerio.MSAx.Core.Sdk.Ax7
{
    public static class Ax7Extensions
    {
        /// <summary>
        /// The line, nested line and record identifiers are copied unchanged onto every note
        /// created in this call, so all notes from one string share them.
        /// </summary>
        public static void PopulateNotes(this MSAxEntity targetEntity, IDynamicServiceContext context, string noteText, int lineNumber, string nestedLineNumber, string recordId, string companyId)
        {
            // An empty parse result adds nothing to Notes.
            List<ExpDocuRef> noteRefs = ExpDocuRef.Parse(noteText, AxSettings.NoteDelimiter);
            foreach (ExpDocuRef noteRef in noteRefs)
            {
                MSAxEntity docuRef = AxProxiesManager.GetDefaultEntityInstance(context, MSAxConfigurableType.DocuRef);
                docuRef.SetValue("Name", noteRef.Name, true);
                docuRef.SetValue("Contents", noteRef.Note, true);
                docuRef.SetValue("Type", noteRef.TypeId, true);
                docuRef.SetValue("DataAreaId", companyId, true);
                docuRef.SetValue("Exp_linenumber", lineNumber, true);
                docuRef.SetValue("Exp_nestedlinenumber", nestedLineNumber, true);
                docuRef.SetValue("Exp_recordid", recordId, true);

                // Object types not listed here leave ExpRefRecType and ExpRefRecNaturalKey unset,
                // but the note is still added below.
                switch (targetEntity.ObjectType)
                {
                    case MSAxConfigurableType.SalesOrderHeader:
                        docuRef.SetValue("ExpRefRecType", "SalesTable", true);
                        // Header-level notes use the context's entity identifier as the natural
                        // key.
                        docuRef.SetValue("ExpRefRecNaturalKey", context.EntityIdentifier.Id, true);
                        break;
                    case MSAxConfigurableType.SalesOrderDetail:
                        docuRef.SetValue("ExpRefRecType", "SalesLine", true);
                        // Line-level notes use the line entity's own InventoryLotId as the natural
                        // key.
                        docuRef.SetValue("ExpRefRecNaturalKey", targetEntity.GetValue("InventoryLotId"), true);
                        break;
                    case MSAxConfigurableType.Quote:
                    case MSAxConfigurableType.QuoteTemplateHeader:
                        docuRef.SetValue("ExpRefRecType", "SalesQuotation", true);
                        docuRef.SetValue("ExpRefRecNaturalKey", context.EntityIdentifier.Id, true);
                        break;
                    case MSAxConfigurableType.QuoteLine:
                    case MSAxConfigurableType.QuoteTemplateLine:
                        docuRef.SetValue("ExpRefRecType", "SalesQuotationLine", true);
                        docuRef.SetValue("ExpRefRecNaturalKey", targetEntity.GetValue("InventoryLotId"), true);
                        break;
                    // BOM, route and product-detail headers get a record type but no natural key.
                    case MSAxConfigurableType.BillOfMaterialsHeader:
                        docuRef.SetValue("ExpRefRecType", "BOM", true);
                        break;
                    case MSAxConfigurableType.RouteHeader:
                        docuRef.SetValue("ExpRefRecType", "Route", true);
                        break;
                    case MSAxConfigurableType.PmfProductDetailHeader:
                        docuRef.SetValue("ExpRefRecType", "RouteProperties", true);
                        break;
                }

                targetEntity.Notes.Add(docuRef);
            }
        }
    }
}
