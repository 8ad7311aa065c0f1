/*
 * Writes a list of line entities back to the service through the OData context behind an extension
 * proxy. Lines marked for delete are deleted first in one batch. The remaining lines are split
 * into inserts and updates by whether InventoryLotId is empty, and each group is tracked,
 * converted into its source objects and saved in its own batch. After each such save, notes on the
 * lines take the line's InventoryLotId as their reference key.
 */
using System.Collections.Generic;
using Renlerio.Common.Utility;
using System.Linq;
using System;
using Renlerio.MPC.Common.Integration.MSAx;
using System.Reflection;
using Microsoft.OData.Client;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class LineEntitiesProcessor
    {
        private readonly AxDynamicProxyDef _proxyDef;
        private readonly IAx7ExtensionProxy _proxy;
        private readonly DataServiceContext _dataServiceContext;
        private readonly Assembly _dynamicProxyAssembly;
        private readonly MSAxConfigurableType _entityType;

        public LineEntitiesProcessor(MSAxConfigurableType entityType, IAx7ExtensionProxy proxy, AxDynamicProxyDef proxyDef, Assembly dynamicProxyAssembly)
        {
            _proxy = proxy;
            _proxyDef = proxyDef;
            _dynamicProxyAssembly = dynamicProxyAssembly;
            _entityType = entityType;

            // The proxy must itself be the DataServiceContext, because deletes, detaches and saves
            // run on it directly; any other proxy fails construction.
            _dataServiceContext = proxy as DataServiceContext;
            if (_dataServiceContext == null) throw new Exception("Error acquiring data service context.");
        }

        public void Process(List<MSAxEntity> entityList)
        {
            //Deletes
            var deletedLines = entityList.Where(e => e.MarkedForDelete).Select(e => e.SourceObject).ToList();
            deleteLines(deletedLines);

            var allLines = entityList.Where(e => !e.MarkedForDelete).ToList();
            saveNewOrUpdatedLines(allLines);
        }

        private void deleteLines(List<object> linesToDelete)
        {
            if (!linesToDelete.Any())
                return;
            
            Log.WriteDiagIf(3, "Deleting lines");
            // Deleted lines are tracked as existing so they are attached to the context, since
            // DeleteObject acts only on objects the context tracks.
            trackLines(linesToDelete, true);
            foreach (var lineToDelete in linesToDelete)
            {
                _dataServiceContext.DeleteObject(lineToDelete);
            }

            //BATCH SAVE
            _dataServiceContext.SaveChanges(Ax7Globals.GetBatchSaveOptions(false));
            Log.WriteDiagIf(3, "Done Deleting lines");
        }

        private void saveNewOrUpdatedLines(List<MSAxEntity> lines)
        {
            Log.WriteDiagIf(3, $"Updating {_entityType}");
            
            var tracker = _proxy.GetEntityTracker();
            //Detach everything, the source object of our read object will get re-attached after converting back to native
            foreach (var link in tracker.Links.ToList())
            {
                _dataServiceContext.DetachLink(link.Source, link.SourceProperty, link.Target);
            }
            foreach (var entity in tracker.Entities.ToList())
            {
                _dataServiceContext.Detach(entity.Entity);
            }

            //Inserts
            var linesToInsert = lines.Where(o => String.IsNullOrEmpty(o.Properties.GetProperty("InventoryLotId").Value as string)).ToList();
            if (linesToInsert.Any())
            {
                trackLines(linesToInsert.Select(e => e.SourceObject).ToList(), false);
                // The returned list is not used, so only changes the conversion makes to the
                // tracked source objects reach the save below.
                _proxyDef.GetEntitiesAsNativeObject(linesToInsert, _dynamicProxyAssembly);
                _dataServiceContext.SaveChanges(Ax7Globals.GetBatchSaveOptions(true));

                // Runs after the save, so each note receives the InventoryLotId the source object
                // holds once the batch completes.
                establishLinkToNotes(linesToInsert);
            }

            var linesToUpdate = lines.Where(o => !String.IsNullOrEmpty(o.Properties.GetProperty("InventoryLotId").Value as string)).ToList();
            if (linesToUpdate.Any())
            {
                trackLines(linesToUpdate.Select(e => e.SourceObject).ToList(), true);
                _proxyDef.GetEntitiesAsNativeObject(linesToUpdate, _dynamicProxyAssembly);
                _dataServiceContext.SaveChanges(Ax7Globals.GetBatchSaveOptions(true));

                establishLinkToNotes(linesToUpdate);
            }

            Log.WriteDiagIf(3, $"Done Updating {_entityType}");
        }

        private void trackLines(List<object> lines, bool isExisting)
        {
            // Only order lines, quotation lines and the sales/purchase line type are tracked; any
            // other type tracks nothing, and its lines are not attached before the save.
            switch(_entityType)
            {
                case MSAxConfigurableType.SalesLine:
                case MSAxConfigurableType.SalesOrderLine:
                case MSAxConfigurableType.OrderLine:
                    _proxy.BeginExpSalesOrderLineChangeTracking(lines, isExisting);
                    break;

                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.ProjectQuotationLine:
                case MSAxConfigurableType.MySalesPurchaseLine:
                    _proxy.BeginExpSalesQuotationLineChangeTracking(lines.ToList(), isExisting);
                    break;
            }
        }

        private void establishLinkToNotes(List<MSAxEntity> lines)
        {
            if (!lines.Any())
                return;

            // The property is looked up once on the first line's type and reused for every line,
            // so all lines must share that type. A null id makes ToString throw.
            var lineIdProperty = lines[0].SourceObject.GetType().GetProperty("InventoryLotId");
            if(lineIdProperty == null)
                throw new Exception("InventoryLotId property not found.");

            foreach (var line in lines)
            {
                if (!line.Notes.Any())
                    continue;

                var lineId = lineIdProperty.GetValue(line.SourceObject).ToString();
                foreach (var note in line.Notes)
                {
                    note.SetValue("ExpRefRecNaturalKey", lineId, true);
                }
            }
        }
    }
}
