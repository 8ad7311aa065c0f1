/*
 * Shows the site maintenance notice, chosen in OnLoad from the configured maintenance mode. In
 * publisher mode with a publisher service reference, it opens a service client, queries the
 * publish queue and appends an HTML table of the current and pending publish sets. The static
 * SvcProcessing flag is shared by every request in the application domain. It is set when an
 * active queue is seen and cleared by the standard and administrator modes, so a later request can
 * report that processing continued after activity was seen.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Core.Network;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Network.Services;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Microsoft.AspNet.SignalR;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
   public class Maintenance : Page
   {
      protected Literal litMaintenanceNotice;

      /// <summary>
      /// Loaded once per application domain, so these strings stay in the culture active at first
      /// use, not the current request's. Loaded at first use (not when the page object is made,
      /// before the request has its session), as the runtime may run a type's initializers early.
      /// </summary>
      protected static StringCacheEntry strings => _strings ?? (_strings = StringCache.GetStrings());
      private static StringCacheEntry _strings;

      /// <summary>
      /// Process-wide rather than per request: records that some request has seen an active publish
      /// queue.
      /// </summary>
      protected static bool SvcProcessing = false;

      protected override void OnLoad(EventArgs e)
      {
         base.OnLoad(e);
         // Modes not listed here leave the notice literal untouched.
         switch (ExpSettings.SiteMaintenanceMode)
         {
            case SiteMaintenanceMode.Standard:
            {
               SvcProcessing = false;

               // IndexOf returning anything but 0 means the path does not begin with the
               // maintenance URL (compared without case); such requests are redirected to their
               // own raw URL.
               if (Request.FilePath.IndexOf(WebPath.MaintenanceUrl, StringComparison.InvariantCultureIgnoreCase) != 0)
                  Response.Redirect(Request.RawUrl);
               break;
            }
            case SiteMaintenanceMode.Publisher:
            {
               if (ExpSettings.Site.Services.Publisher.PublisherServiceReference)
               {
                  litMaintenanceNotice.Text = strings["MAINT_PUBLISH_PUBLISHING"];

                  // The client is disposed once the status has been read.
                  using (var publishService = PublisherServiceHelper.CreateServiceClient(
                     new PublisherServiceCredentials(PublisherServiceHelper.RetrievePublisherServiceUrl(Request), null, null)))
                  {
                     reportPublishStatus(publishService);
                  }
               }
               else
               {
                  // Without a service reference no status can be queried, so only the notice is
                  // shown.
                  litMaintenanceNotice.Text = strings["MAINT_PUBLISH_PUBLISHING"];
               }
               break;
            }
            case SiteMaintenanceMode.Administrator:
            {
               SvcProcessing = false;

               litMaintenanceNotice.Text = strings["MAINT_PUBLISH_ADMINISTRATOR"];
               break;
            }
         }
      }

      /// <summary>
      /// Appends a status table to the notice while the queue is active.
      /// </summary>
      protected void reportPublishStatus(PublishClient client)
      {
         var status = PublisherServiceHelper.GetPublishStatus(client);
         var queuedState = status.Status;
         // An inactive queue produces no table; the second branch adds a note only if an earlier
         // request saw activity.
         if (queuedState != PublishQueueStatus.Inactive)
         {
            var operationQueue = status.CurrentPublishSetName;
            var opsInQueue = status.QueuedOperations;
            var startTime = status.CurrentPublishSetStartDate;

            // The first row is the set being published, with its state, its start time and queue
            // position 0.
            litMaintenanceNotice.Text += "<br /><br /> " +
               "<table class=\"pubSvcTbl\">\r\n" +
               "\t<caption>" + strings["MAINT_PUBLISH_OPERATIONS"] + "</caption>\r\n" +
               "\t<thead>\r\n" +
               "\t<tr>\r\n" +
               "\t\t<th>" + strings["MAINT_PUBLISH_STATUS"] + "</th>\r\n" +
               "\t\t<th>" + strings["MAINT_PUBLISH_NAME"] + "</th>\r\n" +
               "\t\t<th>" + strings["MAINT_PUBLISH_START_TIME"] + "</th>\r\n" +
               "\t\t<th>" + strings["MAINT_PUBLISH_IN_QUEUE"] + "</th>\r\n" +
               "\t</tr>\r\n" +
               "\t</thead>\r\n" +
               "\t<tbody>\r\n" +

               //Display first item
               "\t<tr>\r\n" +
               "\t\t<td>" + queuedState.ToString() + "</td>\r\n" +
               "\t\t<td>" + operationQueue[0] + "</td>\r\n" +
               "\t\t" + string.Format("<td>{0}</td>\r\n\t\t", startTime) +
               "<td>0</td>\r\n" +
               "\t</tr>\r\n" +
               "\t";

            //Display remaining items in queue
            for (var qCnt = 1; qCnt < operationQueue.Length; qCnt++)
            {
               // Each later set is shown as pending with no start time yet, and its position is
               // its index. Example: three set names give positions 0, 1 and 2.
               litMaintenanceNotice.Text += "<tr>\r\n" +
                  "\t\t<td>Pending</td>\r\n" +
                  "\t\t<td>" + operationQueue[qCnt] + "</td>\r\n" +
                  "\t\t<td>TBD</td>\r\n" +
                  "\t\t" + string.Format("<td>{0}</td>\r\n\t", qCnt) +
                  "</tr>\r\n" +
                  "\t";
            }

            litMaintenanceNotice.Text += "</tbody>\r\n" + "</table>";
            // Lets later requests add the processing note once the queue turns inactive.
            SvcProcessing = true;
         }
         else if ((queuedState == PublishQueueStatus.Inactive) && SvcProcessing == true)
         {
            // The flag is not cleared here, so the note repeats on each inactive check until a
            // standard or administrator request resets it.
            litMaintenanceNotice.Text += "<br />" + strings["MAINT_PUBLISH_PROCESSING"];
         }
      }
   }
}
