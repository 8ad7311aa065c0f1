/*
 * Turns a parsed configuration's sales lines into AX line entities through the context's data
 * bridge. UpdateAxSalesLines filters the lines by quantity and by category rules from the save
 * context. buildSalesLineEntity then creates or updates the matching quotation, order or project
 * quotation line, applies inventory dimensions and mapped properties, and stores the entity on the
 * line's NewLine. Lines that are filtered out are not sent to AX.
 */
namespace Renlerio.MSAx.Core.Workers
{
    using Renlerio.MPC.Utilities.DynamicServiceProxy;
    using Sdk;
    using Renlerio.Common.Utility;
    using Renlerio.MSAx.Core.Entities;
    using System.Linq;
    using MPC.Common.Integration.MSAx;

    public sealed class SalesLineWorker
    {
        #region Internal Properties

        /// <summary>
        /// Internal view of the context the worker was built with; all AX access in this class goes
        /// through it.
        /// </summary>
        internal IDynamicServiceContext DynamicServiceContext
        {
            get
            {
                return _dynamicServiceContext;
            }
        }

        #endregion Internal Properties

        #region Private Fields

        private readonly IDynamicServiceContext _dynamicServiceContext;

        #endregion Private Fields

        #region Public Constructors

        public SalesLineWorker(IDynamicServiceContext dynamicServiceContext)
        {
            _dynamicServiceContext = dynamicServiceContext;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Calls sales line creators for each configuration line sales item found in the input
        /// </summary>
        public void UpdateAxSalesLines(AxConfiguration axConfiguration)
        {
            if (axConfiguration == null)
            {
                Log.WriteDiagIf((int)DebugLevel.Medium, "No configuration items found.");
                return;
            }

            if (axConfiguration.SalesLines.Count == 0)
            {
                // An empty configuration logs its raw line item XML so the source can be
                // inspected.
                Log.WriteDiagIf((int)DebugLevel.Medium, "No line options found in configuration:\r\n" + axConfiguration.SourceConfigLine.LineItemXml);
                return;
            }

            Log.WriteDiagIf((int)DebugLevel.Light, "Building sales lines.");

            foreach (AxSalesLine lineItem in axConfiguration.SalesLines)
            {
                // The category id is the id attribute of the option element's parent element; both
                // rule checks below are keyed on series and this id.
                string catId = lineItem.SourceConfigOption.OptionElem.Parent.Attribute("id").Value;
                // Lines with zero or negative quantity are dropped unless their category allows
                // them; a kept line still faces the suppression check below.
                if(lineItem.Quantity <= 0)
                {
                    if(!this.DynamicServiceContext.SaveContext.IsZeroNegQtyCat(lineItem.SeriesId, catId))
                    {
                        continue;
                    }
                }
                if (DynamicServiceContext.SaveContext.IsSuppressSalesLineCat(lineItem.SeriesId, catId))
                {
                    Log.WriteDiagIf((int)DebugLevel.Medium, string.Format("Suppressing line {0} because it is in category {1} which is marked as suppressed.", lineItem.ItemId, catId));
                    continue;
                }
                // NewLine is assigned only for lines that passed both checks.
                lineItem.NewLine = buildSalesLineEntity(lineItem);
            }

            Log.WriteDiagIf((int)DebugLevel.Light, "Done building sales lines.");
        }

        #endregion Public Methods

        #region Private Methods

        private MSAxEntity buildSalesLineEntity(AxSalesLine salesLine)
        {
            MSAxEntity newLineEntity;
            var quotationLineMapType = string.Empty;
            var dynamicServiceContextType = this.DynamicServiceContext.EntityIdentifier.Type;
            MSAxConfigurableType entityIdentifierType;

            // Quotation and QuotationLine contexts build quotation lines, and Order and OrderLine
            // contexts build sales lines. Any other type builds a project quotation line, which
            // also sets the extra mapping name to ProjectQuote.
            switch (dynamicServiceContextType)
            {
                case MSAxConfigurableType.Quotation:
                case MSAxConfigurableType.QuotationLine:
                    newLineEntity = this.DynamicServiceContext.AxDataBridge.CreateOrUpdateQuotationLine(salesLine);
                    entityIdentifierType = MSAxConfigurableType.QuotationLine;
                    break;
                case MSAxConfigurableType.Order:
                case MSAxConfigurableType.OrderLine:
                    newLineEntity = this.DynamicServiceContext.AxDataBridge.CreateOrUpdateSalesLine(salesLine);
                    entityIdentifierType = MSAxConfigurableType.OrderLine;
                    break;
                default:
                    newLineEntity = this.DynamicServiceContext.AxDataBridge.CreateOrUpdateProjectQuotationLine(salesLine);
                    quotationLineMapType = "ProjectQuote";
                    entityIdentifierType = MSAxConfigurableType.ProjectQuotationLine;
                    break;
            }

            if (this.DynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                // AX 2009 falls back to the company's default Order InventSiteId when the
                // configuration has no site; later versions pass the configured site as is.
                var ConfigSalesLineSiteValue = !string.IsNullOrEmpty(salesLine.ConfigSiteId) ? salesLine.ConfigSiteId : this.DynamicServiceContext.CompanySettings.GetDefaultValue(MSAxConfigurableType.Order, "InventSiteId");
                this.DynamicServiceContext.AxDataBridge.ApplyInventDimToSalesLine(newLineEntity, salesLine.ConfigId, ConfigSalesLineSiteValue, salesLine.Color, salesLine.Style, salesLine.Size);
            }
            else
            {
                this.DynamicServiceContext.AxDataBridge.ApplyInventDimToSalesLine(newLineEntity, salesLine.ConfigId, salesLine.ConfigSiteId, salesLine.Color, salesLine.Style, salesLine.Size);
            }
            
            // Only a Quotation header context gets the extra Quote mappings, applied before the
            // general pass below; a QuotationLine context skips them.
            if (dynamicServiceContextType == MSAxConfigurableType.Quotation)
            {
                AxMappedPropertyRegistry.SetDynamicMappedProperties(newLineEntity, salesLine.GetMappingsForTypeName(this.DynamicServiceContext, entityIdentifierType, salesLine.SeriesId, "Quote"));
            }

            // For quotation and order contexts the map name is empty; for project quotations it is
            // ProjectQuote.
            AxMappedPropertyRegistry.SetDynamicMappedProperties(newLineEntity, salesLine.GetMappingsForTypeName(this.DynamicServiceContext, entityIdentifierType, salesLine.SeriesId, quotationLineMapType));

            if (this.DynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 || this.DynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                // On AX 2009 and 2012 only the first InventDim entry is touched: its action value
                // is written back to itself with the third argument true.
                var invdim = newLineEntity.GetDynamicValueList("InventDim");
                DynamicEntity invdimdet = null;
                if (invdim != null && invdim.Count > 0)
                {
                    invdimdet = invdim[0];
                    invdimdet.SetValue("action", invdimdet.GetValue("action"), true);
                }
            }

            return newLineEntity;
        }

        #endregion Private Methods
    }
}
