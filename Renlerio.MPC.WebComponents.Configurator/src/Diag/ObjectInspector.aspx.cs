using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using static Renlerio.MPC.Common.StateManagement.UserState;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
    /// <summary>
    /// Implements the object inspector to request inspectable object instances and returns them as JSON.
    /// </summary>
    public partial class ObjectInspector : ConfigPageBase
    {
        #region Public Events

        #region OnInit()

        /// <summary>
        /// Handles the initialization event when the page is created.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> containing the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            checkPanelAvailability();
        }

        #endregion OnInit()

        #endregion Public Events

        #region Private Methods

        #region checkPanelAvailability()

        /// <summary>
        /// Checks whether the panel is available for use.
        /// </summary>
        private static void checkPanelAvailability()
        {
            // The ObjectInspector panel settings are checked, and an active configurator session
            // is required. If either check fails, the response is ended before any web method body
            // runs.
            DiagPanelHelper.ValidatePanelAvailability(HttpContext.Current.Response, ExpSettings.Diagnostics.Web.Panels.ObjectInspector, true);
        }

        #endregion checkPanelAvailability()

        #region checkPanelInspectability()

        /// <summary>
        /// Checks whether the panel is inspectable.
        /// </summary>
        /// <param name="panel">The <see cref="DiagnosticsSettings.WebSettings.PanelSettingsBase"/> object representing the panel.</param>
        private static void checkPanelInspectability(DiagnosticsSettings.WebSettings.PanelSettingsBase panel)
        {
            DiagPanelHelper.ValidatePanelInspectability(HttpContext.Current.Response, panel);
        }

        #endregion checkPanelInspectability()

        #endregion Private Methods

        #region Public Members

        #region Types

        /// <summary>
        /// Object inspection request definition.
        /// </summary>
        public class InspectObjRequestDefn
        {
            #region Fields

            #region type

            /// <summary>
            /// Gets or sets the type associated with the requested object to inspect.
            /// </summary>
            public String type;

            #endregion type

            #region id

            /// <summary>
            /// Gets or sets the identifier associated with the requested object to inspect.
            /// </summary>
            public String id;

            #endregion id

            #region clientId

            /// <summary>
            /// Gets or sets the client identifier associated with the requested object to inspect.
            /// </summary>
            public String clientId;

            #endregion clientId

            #endregion Fields
        }

        #endregion Types

        #region SetAdvancedMode()

        /// <summary>
        /// Sets a value indicating whether advanced mode is enabled in the object inspector.
        /// </summary>
        /// <param name="value">The advanced mode.</param>
        [WebMethod(true)]
        public static void SetAdvancedMode(Boolean value)
        {
            checkPanelAvailability();

            // This writes to the shared diagnostics panel settings object, so the chosen mode
            // persists beyond this request for as long as that object lives.
            var panelSettings = ExpSettings.Diagnostics.Web.Panels.ObjectInspector;
            panelSettings.AdvancedMode = value;
        }

        #endregion SetAdvancedMode()

        #region GetInitialObjectRequests()

        /// <summary>
        /// Gets the initial, default set of inspectable objects to request.
        /// </summary>
        /// <param name="panelIndex">Index of panel to retrieve requests for.</param>
        /// <returns>The initial set of default requests.</returns>
        [WebMethod(true)]
        public static Object GetInitialObjectRequests(Int32 panelIndex)
        {
            checkPanelAvailability();
            // The panel is looked up by the client-supplied index. Its inspectability is checked
            // below, and the request ends there if object inspection is not allowed for that panel
            // type.
            var panel = ExpSettings.Diagnostics.Web.Panels.GetPanelByIndex(panelIndex);
            checkPanelInspectability(panel);

            try
            {
                var requests = new List<Object>();

                // PreviousRequests is stored untyped. A value of any other shape gives null here,
                // so an empty list is returned rather than an error.
                var allRequests = (panel.PreviousRequests as Dictionary<String, InspectObjRequestDefn[]>);
                if (allRequests != null)
                {
                    var engine = UserState.Util.GetEngineDirect();
                    // Saved requests are keyed by the engine Id, so each configurator engine
                    // restores only its own last set of requests.
                    if (allRequests.ContainsKey(engine.Id))
                    {
                        requests = allRequests[engine.Id].ToList<Object>();
                    }
                }

                // An empty list means either no request set has been saved yet or none exists for
                // the current engine.
                return requests;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetInitialObjectRequests().");
                // The original exception is logged and kept as the inner exception, while the
                // caller sees a generic message.
                throw new Exception("Unable to retrieve the object information.", ex);
            }
        }

        #endregion GetInitialObjectRequests()

        #region GetObjects()

        /// <summary>
        /// Gets object instances with contents defined by the object inspection request.
        /// </summary>
        /// <param name="items">The object inspection requests to fulfill.</param>
        /// <param name="panelIndex">Index of panel to retrieve requests for.</param>
        /// <returns>The requested objects instances.</returns>
        [WebMethod(true)]
        public static Object GetObjects(InspectObjRequestDefn[] items, Int32 panelIndex)
        {
            checkPanelAvailability();
            var panel = ExpSettings.Diagnostics.Web.Panels.GetPanelByIndex(panelIndex);
            checkPanelInspectability(panel);

            // If no typed dictionary is stored yet, a new one is created and attached to the panel
            // so later calls to GetInitialObjectRequests can find it.
            var requests = (panel.PreviousRequests as Dictionary<String, InspectObjRequestDefn[]>);
            if (requests == null)
            {
                requests = new Dictionary<String, InspectObjRequestDefn[]>();
                panel.PreviousRequests = requests;
            }

            if (requests != null)
            {
                // The request set for this engine is replaced, never merged. Remove-then-Add
                // avoids the duplicate-key exception that Dictionary.Add throws.
                var engine = UserState.Util.GetEngineDirect();
                if (requests.ContainsKey(engine.Id))
                {
                    requests.Remove(engine.Id);
                }

                // The incoming array is stored before any object is resolved, so it is still saved
                // even if resolving fails below.
                requests.Add(engine.Id, items);
            }

            try
            {
                var fact = new InspectFactory();
                var results = new List<Object>();
                // Results keep the same order as the requested items, one result per request.
                foreach (var item in items)
                {
                    // If a single item fails to resolve, the whole call fails through the catch
                    // below. No partial results are returned.
                    results.Add(fact.GetInspectObject(item));
                }

                return results;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unexpected error occurred in GetObjects().");
                throw new Exception("Unable to retrieve the object information.", ex);
            }
        }

        #endregion GetObjects()

        #endregion Public Members
    }
}
