#region

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Web;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System;

#endregion

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
	/// <summary>
	///		Handler ASPX web page that will host the web control that will be used as the area in
	///		which child configuration options will be displayed, configured, and interact with the
	///		parent compat engine.
	/// </summary>
	public class ChildConfigHost : ConfigPageBase
	{
		#region Protected Members

		/// <summary>The control that displays the active child config selection.</summary>
		protected Configurator.Controls.ChildConfigSurface config;

		/// <summary>
		///		Handler that is fired when the page is initializing and the current state
		///		information must be loaded. This method also initializes the child config 
		///		control.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// base
			base.OnLoad(e);

			#region Request Argument Validation and Parameter Loading Code

			// extract the request arguments
			var parentEngineClientId = WebCommon.GetQueryStringValue("engineId");
			// A missing engine id sends the request to the error page with no code; every later
			// lookup depends on it.
			if (parentEngineClientId == null)
			{
				badRequest();
				return;
			}
			var childOptionClientId = WebCommon.GetQueryStringValue("optionId");
			if (childOptionClientId == null)
			{
				badRequest();
				return;
			}
			// extract engine and selections
			//   (assume that the requested child option exists in one of the categories and that there are no duplicates)
			var state = UserState.Get();
			// Session state is loaded only after both query values are present, so a malformed
			// request never touches the graph.
			var graph = state.CompatEngineGraph;
			var parentEngine = graph.GetCompatEngine(parentEngineClientId);
			if (parentEngine == null)
			{
				badRequest();
				return;
			}
			// The cast yields null for a selection that exists but cannot host a child config,
			// which is treated the same as an unknown id.
			var childSelection = parentEngine.CategoryOptionInfo.GetSelectionByClientId(childOptionClientId) as ConfigurableSelection;
			if (childSelection == null)
			{
				badRequest();
				return;
			}

			// validate that we made it far enough to either have an existing child config or be able to create one
			if (!childSelection.HasChildConfig)
			{
				// check if we're too deep to be able to create another child config
				var curDepth = graph.CalcCompatEngineDepth(parentEngine);
				// Depth is checked only before creating a new child config; an existing child
				// config deeper than the limit still opens.
				if (curDepth >= ExpSettings.Site.CPQ.MaxConfigDepth)
				{
					badRequest("002");
					return;
				}

				// look at the child config behaviors flags that are active and see if we can
				// do either the automatic creation or finish ourselves because we're allowed to
				// start our own child config
				var configBehavior = childSelection.ChildConfigBehavior;
				// determine if automatic create can be chosen in THEORY
				if (configBehavior.HasFlag(ChildConfigBehavior.AutoCreateOnSelect) &&
					// always check if manual starts are disabled or not allowed
					!(configBehavior.HasFlag(ChildConfigBehavior.AllowUserCreate)) &&
					// lastly ensure that our restraints match the requirements
					graph.CalcChildConfigConstraints(childSelection).TryGetOnlySeriesModel(out _, out _))
				{
					// do an automatic create
					if (!graph.TryAutoCreateChildConfig(childSelection, retainSelections: true, result: out var result))
					{
						// Only the depth failure maps to code 002; every other auto-create
						// failure maps to 001.
						switch (result)
						{
							case ChildConfigAutoCreateResult.ExcessiveDepth:
							{
								badRequest("002");
								break;
							}
							default:
							{
								badRequest("001");
								break;
							}
						}
						// if we reach this spot, we need to stop processing, somehow because
						//   the page isn't going to keep loading
						return;
					}
				}
				else if (!childSelection.ChildConfigBehavior.HasFlag(ChildConfigBehavior.AllowUserCreate))
				{
					// can't do manual, but looking at what's enabled, we can't do automatic
					//   because the child config options are too wide
					badRequest("001");
					// Reached when manual start is off and auto-create was ruled out by its flag
					// or by constraints wider than one series and one model.
					return;
				}
				// else -- do nothing because we can continue with the manual process
			}
			#endregion

			// both cases need to do this anyway to make the configuration appear
			config.SetSelection(childSelection);
		}
		#endregion

		#region Private Members

		/// <summary>Kicks the current request over to the child config bad request error page.</summary>
		/// <param name="code">Code to include with the error page indicating the reason the request was bad.</param>
		private void badRequest(string code = null)
		{
			// Server.Transfer keeps the browser URL and ends the current request, so callers
			// return right after only to make the flow plain.
			var errPage = WebPath.GetPath(WebPathEntry.ConfiguratorErrorPages, "BadChildConfig.aspx", WebPathType.VirtualNoSlash);

			// The original query string is passed through so the error page sees engineId and
			// optionId; the code is appended after it.
			errPage += "?" + this.ClientQueryString;
			if (code != null)
				errPage += "&code=" + code;

			Server.Transfer(errPage);
		}
		#endregion
	}
}
