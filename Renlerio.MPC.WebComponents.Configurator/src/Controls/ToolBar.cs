/*
 * Renders the configurator toolbar in two ways. One is an ASP.NET server control whose declared
 * Button children become ToolBarButton controls, wrapped in an xTbBtns div. The other is a static
 * HTML string that BuildHtml builds from a UIDefn. BuildHtml reads the current step, user access,
 * engine, user state and site settings, picks which command anchors appear and in what order, then
 * adds an optional branding block and a series/model label. Every button is an anchor whose
 * onclick passes a command number to expTbClick, so the client tells buttons apart by that number.
 * ToolbarBuilder limits the parsed children to Button tags and discards literal text.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.Features;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.UI.Components;
using Renlerio.MPC.Common.Web;

using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.WebComponents.Configurator.Controls
{
	/// <summary>
	/// Together with ToolbarBuilder, nested Button tags are parsed into ToolBarButton child
	/// controls, and text between them is dropped.
	/// </summary>
	[ParseChildren(false)]	// Important to produce correct hierarchy - buttons are siblings, NOT part of preceeding children
	[ControlBuilder(typeof(ToolbarBuilder))]
	public sealed class ToolBar : SurfaceControlBase
	{
		/// <summary>
		/// Passes a div tag and the xTb string to the base constructor; RenderBeginTag below writes
		/// its own opening markup instead of a base-generated tag.
		/// </summary>
		public ToolBar() : base("div", "xTb")
		{
		}

		/// <summary>
		/// Writes two elements: a self-closed mask div and the still-open toolbar div, which
		/// RenderEndTag closes. Both ids are prefixed with the parent surface's ClientID. If the
		/// parent is not a SurfaceBase, the prefix is null and string formatting renders it as
		/// empty, giving ids such as "_toolBar".
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			string surfaceId = (Parent as SurfaceBase)?.ClientID;

			// Surface (outer-iframe) mask (to prevent use prior to download) - see SurfaceControlBase.js for more
			writer.Write("<div id={0}_toolBarMask class=xTbMask></div>", surfaceId);

			// GetCssString output is placed directly after the id inside the tag, with no space
			// added here.
			writer.Write("<div id={0}_toolBar{1}>", surfaceId, GetCssString());
		}

		/// <summary>
		/// The xTbBtns wrapper is written only when at least one child control exists, so an empty
		/// toolbar emits no button container.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Exceptions are logged and not rethrown, so the rest of the page keeps rendering.
			try
			{
				if (Controls.Count > 0) // i.e. ToolBarButtons
				{
					writer.Write("<div class=xTbBtns>");
					base.RenderContents(writer);
					writer.Write("</div>");
				}
			}
			catch(Exception e)
			{
				Log.WriteException(e, "Failed to render the Toolbar control.");
			}
		}

		/// <summary>
		/// Closes only the toolbar div, because the mask div was already closed in RenderBeginTag.
		/// </summary>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			writer.Write("</div>");
		}

		#region Internal

		/// <summary>
		/// Builds the whole toolbar as one string. It writes the xTbBtns div with lock or access
		/// messages and step-specific buttons, then an optional branding div, then the xTbText
		/// series/model label. Buttons are written in the order they should appear. The step
		/// decides the main branch: SelectLineItem gets line-item commands, and every other step
		/// gets navigation, save, view and date commands gated by access, lock and engine state.
		/// </summary>
		internal static string BuildHtml(UIDefn uiDefn)
		{
			ConfigStep step = uiDefn.Step;
			UIToolBar toolBar = uiDefn.Settings.ToolBar;
			UserAccess userAccess = uiDefn.UserAccess;
			StringCacheEntry strings = uiDefn.Strings;
			CompatEngine engine = uiDefn.Engine;
			UserState userState = engine.UserState;
			CompatEngineGraph graph = userState.CompatEngineGraph;
			Settings.SiteSettings.UserInterfaceSettings settings = Settings.ExpSettings.Site.UserInterface;
			UserConfigState hostConfigState = userState.ConfigContext.HostConfigState;
			// Accommodate the rare scenario whereby the current user hasn't locked the config but another user HAS
			// We indicate the config is locked and we also display the other users name
			UserConfigState cfgState = hostConfigState.IsLocked && !hostConfigState.IsCurrentUser ? hostConfigState : engine.ConfigState;

			using (SimpleHtmlWriter sw = new SimpleHtmlWriter())
			{
				HtmlTextWriter writer = sw.Writer;

				// Prefix for every button image src in this method.
				string webRootPath = WebPath.GetPath(WebUserPathEntry.Unencrypted);

				// Closed after all command buttons, before the branding and label divs.
				writer.Write("<div class=xTbBtns>");

				// Global commands

				if(Settings.ExpSettings.Site.UserInterface.ToolBar.ShowFeedbackButton)
				{
					writer.Write("<a id=b22 onclick='return expTbClick(event, 22);' title='{2}'><img src='{0}/btnFeedback.png' /><span id='xMainToolbarFeedbackHidden' style='display: none'>{1}</span></a>", webRootPath, strings["BT_OP_FB"], strings["TT_OP_FB"]);
				}

				// The lock icon and the access message are mutually exclusive. When another user
				// holds the lock, no access message is shown.
				if(cfgState.IsLocked && !cfgState.IsCurrentUser)
				{
					if(!string.IsNullOrEmpty(cfgState.UserName))
					{
						// The user name is HTML-encoded before it is formatted into the localized
						// warning, because the result lands in a single-quoted title attribute.
						writer.Write("<a class=xTbLock title='{0}'></a>", string.Format(strings["GEN_WRN_LOCKEDBY"], HttpUtility.HtmlEncode(cfgState.UserName)));
					}
					else
					{
						string userName = cfgState.UserId?.Split('\\').Last();	// Strip out domain / workgroup name
						writer.Write("<a class=xTbLock title='{0}'></a>", string.Format(strings["GEN_WRN_LOCKEDBYOTHER"], HttpUtility.HtmlEncode(userName)));
					}
				}
				else
				{
					// A reason starting with ':' is a string-table key, e.g. ":KEY" looks up
					// strings["KEY"], and the localized text is used as is. Any other reason,
					// including a lone ":", is HTML-encoded literal text. No reason stays null.
					string reason = null != userAccess.Reason ? (userAccess.Reason.Length > 1 && userAccess.Reason[0] == ':' ? strings[userAccess.Reason.Substring(1)] : HttpUtility.HtmlEncode(userAccess.Reason)) : null;

					// The message is skipped only for full access with no reason. A full-access
					// user with a reason still sees it.
					if(!(null == reason && AccessLevel.Full == userAccess.Level))
					{
						if(null == reason)
						{
							// Fallback caption by access level, used when no explicit reason was
							// supplied.
							reason = AccessLevel.ReadOnly == userAccess.Level ? strings["READONLY_CAP"] : AccessLevel.None == userAccess.Level ? strings["ACCESSDENIED_CAP"] : "Unexpected access level";
						}

						writer.Write("<div class=xTbMsg>{0}</div>", reason);
					}
				}

				bool hasMultipleConfigEnabled = ExpSettings.Site.CPQ.MultipleConfigurations;
				// True as soon as the graph holds any configuration.
				bool hasMultipleConfigs = graph.ConfigurationCount > 0;
				// Refresh mode means series and model are chosen but the engine reports a publish
				// is required. Save, edit and view-tool buttons are suppressed in that state.
				bool isInRefreshMode = engine.SeriesId != null && engine.ModelId != null && engine.PublishSetInfo.PublishRequired;
				bool isRootConfig = graph.IsRootConfig();
				bool indicateChangesMade = userState.Snapshots.Any();
				bool otherUserHasHostLock = hostConfigState.IsLocked && !hostConfigState.IsCurrentUser;
				// && binds tighter than ||, so this is "host locked by another" or "config state
				// locked by another".
				bool isConfigLocked = otherUserHasHostLock || cfgState.IsLocked && !cfgState.IsCurrentUser;
				bool hasIntegration = WebIntegratorProxyFactory.HasIntegrator || settings.ToolBar.ShowSaveButtonWithoutIntegration;

				// Decides the close button's label for child configurations. It is true only when
				// the referring page is ChildConfigHost.aspx and its query begins with
				// returnEngineId set to this engine's parent id. ParentEngine is read only when
				// the configuration is not the root.
				bool openedFromChildConfigHost = false;
				if(!isRootConfig)
				{
					Uri referrer = HttpContext.Current.Request.UrlReferrer;
					if(null != referrer && referrer.AbsolutePath.EndsWith("/ChildConfigHost.aspx", StringComparison.InvariantCultureIgnoreCase))
					{
						openedFromChildConfigHost = referrer.Query.StartsWith("?returnEngineId=" + engine.ParentEngine.Id, StringComparison.InvariantCultureIgnoreCase);
					}
				}

				// The line-item step offers New and Import (only without a foreign host lock),
				// Compare, and Cancel.
				if(ConfigStep.SelectLineItem == step)
				{
					if(userAccess.CanEdit())
					{
						// New is allowed when multiple configurations are enabled, or when none
						// exist yet.
						if(hasMultipleConfigEnabled || !hasMultipleConfigs)
						{
							if(!otherUserHasHostLock)
							{
								writer.Write("<a id=b9 onclick='return expTbClick(event, 9);' title='{2}'><img src='{0}/btnNew.png' /><span>{1}</span></a>", webRootPath, strings["BT_LI_AC"], strings["TT_LI_AC"]);
								if(engine.CanImportConfiguration)
								{
									writer.Write("<a id=b25 onclick='return expTbClick(event, 25);' title='{2}'><img src='{0}/btnConfigImport.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_CI"], strings["TT_OP_CI"]);
								}
							}
						}
					}

					if(userAccess.CanView())
					{
						// Compare needs at least two configurations.
						if(1 < graph.ConfigurationCount)
						{
							writer.Write("<a id=b17 onclick='return expTbClick(event, 17);' title='{2}'><img src='{0}/btnCompare.png' /><span>{1}</span></a>", webRootPath, strings["BT_LI_CA"], strings["TT_LI_CP"]);
						}
					}

					writer.Write("<a id=b13 onclick='return expTbClick(event, 13);' title='{2}'><img src='{0}/btnCancel.png' /><span>{1}</span></a>", webRootPath, strings["BT_LI_CL"], strings["TT_LI_CL"]);
				}
				else
				{
					// Forced to 1 when the root was started with a preselected series, so
					// series-count tests below treat the series choice as fixed.
					int seriesCount = isRootConfig && (userState.InitSettings.SeriesId != null /* special case for bom pre-select config where user can't navigate back */ ) ? 1 : graph.Constraints.GetSeriesCount();
					ConfigurableSelection parentSelection = isRootConfig ? null : graph.GetParentSelection(engine);

					// The close command differs by level. The root uses id 13 with argument true,
					// and a child uses id 23 with false. The access-None button below also reuses
					// closeId.
					string closeParam = isRootConfig ? "true" : "false";
					int closeId = isRootConfig ? 13 : 23;

					// With no access, only a close button is rendered (see the else branch).
					if(AccessLevel.None != userAccess.Level)
					{
						if(ConfigStep.Configure == step)
						{
							if(isRootConfig && !graph.IsAddOnlyMode)
							{
								writer.Write("<a id=b16 onclick='return expTbClick(event, 16, true);' title='{1}'><img src='{0}/btnHome.png' /><span id='xMainToolbarHomeHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_HM"], strings["BT_OP_HM"]);
							}

							// Like seriesCount, a preselected model on the root counts as a single
							// model.
							int modelCount = isRootConfig && userState.InitSettings.ModelId != null ? 1 : graph.Constraints.GetModelCount(graph.CompatEngine.SeriesId);
							int modelVariantCount = graph.Constraints.GetModelVariantCount(graph.CompatEngine.PublishSetId, graph.CompatEngine.SeriesId, graph.CompatEngine.ModelId, userState.EffectiveConfigurationDate.EffectiveConfigDate);
							// Back is offered unless the model-change behaviour or a window lock
							// forbids it, and only when there is something to go back to. For
							// example, seriesCount 1, modelCount 1 and 0 variants shows Back only
							// when this is the root and ForceModelSelection is on.
							if(Settings.ModelChangeBehavior.RepresentativeNoChoice != userState.ConfigContext.ModelChangeBehavior
								&& ConfigLockState.WindowLocked != uiDefn.LockState
								&& (1 < seriesCount || 1 < modelCount || 0 < modelVariantCount || (1 == modelCount && isRootConfig && Settings.ExpSettings.Site.CPQ.ForceModelSelection)))
							{
								writer.Write("<a id=b11 onclick='return expTbClick(event, 11, true);' title='{1}'><img src='{0}/btnBackStep.png' /><span id='xMainToolbarBackHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_BACK"], strings["BT_BACK"]);
							}
						}
						else if(((ConfigStep.SelectSeries == step || ConfigStep.SelectModel == step) && (hasMultipleConfigs || indicateChangesMade))
							|| (!hasMultipleConfigEnabled && ConfigStep.Configure != step && null != engine.SeriesId && 0 < seriesCount)
							|| (hasMultipleConfigEnabled && ((null != engine.SeriesId && 1 < seriesCount) || (ConfigStep.SelectLineItem != step && hasMultipleConfigs) || (ConfigStep.SelectLineItem != step && hasMultipleConfigs && -1 == engine.LineItemId))))
						{
							// In add-only mode, Home and Back are both suppressed.
							if(!graph.IsAddOnlyMode)
							{
								if(isRootConfig && (hasMultipleConfigs || indicateChangesMade))
								{
									string isModelChangeStr = graph.CompatEngine.IsModelChangeInProgress.ToString().ToLowerInvariant();
									writer.Write("<a id=b16 onclick='return expTbClick(event, 16, {3});' title='{1}'><img src='{0}/btnHome.png' /><span id='xMainToolbarHomeHidden' style='display: none'>{2}</span></a>",
										webRootPath, strings["TT_OP_HM"], strings["BT_OP_HM"], isModelChangeStr);
								}

								// Back never appears at SelectSeries. At SelectModel it appears
								// only when more than one series exists (seriesCount 0 or greater
								// than 1). With the custom model selector, it additionally needs
								// seriesCount other than 1.
								if(ConfigStep.SelectSeries != step)
								{
									if(ConfigStep.SelectModel != step || seriesCount != 1)
									{
										if(! ExpSettings.Site.CPQ.UseCustomModelSelector || (ConfigStep.SelectSeries != step && seriesCount != 1))
										{
											writer.Write("<a id=b11 onclick='return expTbClick(event, 11);'><img src='{0}/btnBackStep.png' title='{1}' /><span id='xMainToolbarBackHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_BACK"], strings["BT_BACK"]);
										}
									}
								}
							}
						}

						// Import is offered before any series is chosen and only while nobody else
						// holds a lock.
						if(null == engine.SeriesId && engine.CanImportConfiguration && !isConfigLocked)
						{
							writer.Write("<a id=b25 onclick='return expTbClick(event, 25);' title='{2}'><img src='{0}/btnConfigImport.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_CI"], strings["TT_OP_CI"]);
						}

						// The full command set needs a chosen series and model, no model change in
						// progress, and no refresh mode. Otherwise only the close button is
						// written.
						if((null != engine.SeriesId && null != engine.ModelId && !engine.IsModelChangeInProgress) && !isInRefreshMode)
						{
							// Save buttons need save access, an integrator or the setting that
							// shows save without one, and no foreign lock.
							if(userAccess.CanSave() && hasIntegration && !isConfigLocked)
							{
								if(isRootConfig)
								{
									// Default and any unknown behaviour fall to the lock-aware
									// save. Under OnSave it uses id 29 with the extra true
									// argument instead of id 1.
									switch(settings.ToolBar.SaveButtonBehavior)
									{
										// Plain save uses command 26 and the TT_OP_SH tooltip
										// instead of TT_OP_SV.
										case Settings.SaveButtonBehavior.Save:
											{
												writer.Write("<a id=b26 onclick='return expTbClick(event, 26);' title='{1}'><img src='{0}/btnSave.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SH"], strings["BT_OP_SV"]);
												break;
											}
										case Settings.SaveButtonBehavior.None:
											{
												// Intentionally Empty
												break;
											}
										case Settings.SaveButtonBehavior.Default:
										default:
											{
												if(Settings.AllowConfigLock.OnSave == Settings.ExpSettings.Site.CPQ.AllowConfigLock)
												{
													writer.Write("<a id=b29 onclick='return expTbClick(event, 29, true);' title='{1}'><img src='{0}/btnSave.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SV"], strings["BT_OP_SV"]);
												}
												else
												{
													writer.Write("<a id=b1 onclick='return expTbClick(event, 1);' title='{1}'><img src='{0}/btnSave.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SV"], strings["BT_OP_SV"]);
												}
												break;
											}
									}

									// Save-and-duplicate additionally requires multiple
									// configurations to be enabled.
									if(settings.ToolBar.ShowSaveAndDuplicateButton && hasMultipleConfigEnabled)
									{
										writer.Write("<a id=b27 onclick='return expTbClick(event, 27);' title='{1}'><img src='{0}/btnSaveDup.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SD"], strings["BT_OP_SD"]);
									}

									writer.Write("<a id=b10 onclick='return expTbClick(event, 10);' title='{2}'><img src='{0}/btnSaveClose.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_SC"], strings["TT_OP_SC"]);
								}
								else if(Settings.ExpSettings.Site.UserInterface.ToolBar.ShowSaveButtonOnChildConfig)
								{
									if(Settings.AllowConfigLock.OnSave == Settings.ExpSettings.Site.CPQ.AllowConfigLock)
									{
										writer.Write("<a id=b29 onclick='return expTbClick(event, 29, true);' title='{1}'><img src='{0}/btnSave.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SFC"], strings["BT_OP_SFC"]);
									}
									else
									{
										writer.Write("<a id=b1 onclick='return expTbClick(event, 1);' title='{1}'><img src='{0}/btnSave.png' /><span id='xMainToolbarSaveHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_SFC"], strings["BT_OP_SFC"]);
									}
								}
							}

							// Close button: the root gets BT_OP_CL and btnCancel.png. A child gets
							// btnCheck.png with the _CH strings when opened from the child host
							// page, otherwise _CH1. For example, a child from the host page
							// renders id b23 calling expTbClick(event, 23, false).
							writer.Write("<a id=b{4} onclick='return expTbClick(event, {4}, {3});' title='{2}'><img src='{0}/{5}' /><span>{1}</span></a>",
								webRootPath, isRootConfig ? strings["BT_OP_CL"] : openedFromChildConfigHost ? strings["BT_OP_CL_CH"] : strings["BT_OP_CL_CH1"],
								isRootConfig ? strings["TT_OP_CL"] : openedFromChildConfigHost ? strings["TT_OP_CL_CH"] : strings["TT_OP_CL_CH1"], closeParam, closeId, isRootConfig ? "btnCancel.png" : "btnCheck.png");
							// The separator image follows the close button only for child
							// configurations.
							if(!isRootConfig)
							{
								writer.Write("<img src='{0}/btnSep.png' />", webRootPath);
							}

							if(settings.ToolBar.ShowPrintButton)
							{
								writer.Write("<a id=b7 onclick='return expTbClick(event, 7);' title='{1}'><img src='{0}/btnPrint.png' /><span id='xMainToolbarPrintHidden' style='display: none'>{2}</span></a>", webRootPath, strings["TT_OP_PR"], strings["BT_OP_PR"]);
							}

							if(userAccess.CanEdit() && !isConfigLocked)
							{
								// Undo is hidden by inline style rather than omitted when the
								// history is empty, so the element is still present in the markup.
								string undoDisplayStyle = 0 == graph.UndoHistory.Count ? "style='display:none;' " : null;
								writer.Write("<a id=b5 onclick='return expTbClick(event, 5, true);' {3}title='{2}'><img src='{0}/btnUndo.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_UN"], strings["TT_OP_UN"], undoDisplayStyle);

								// Reset is shown for the root (no parent selection) or when the
								// parent selection allows reset.
								if (parentSelection is null || (parentSelection?.AllowReset ?? false))
								{
									writer.Write("<a id=b3 onclick='return expTbClick(event, 3, true);' title='{2}'><img src='{0}/btnReset.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_RS"], strings["TT_OP_RS"]);
								}

								// This compare button is icon-only, with a tooltip and no caption
								// span.
								writer.Write("<a id=b17 onclick='return expTbClick(event, 17);' title='{1}'><img src='{0}/btnCompare.png' /></a>", webRootPath, strings["TT_OP_CP"]);

								if(toolBar.ShowGlobalPopup)
								{
									writer.Write("<a id=b18 onclick='return expTbClick(event, 18, true);' title='{2}'><img src='{0}/btnNew.png' /><span>{1}</span></a>", webRootPath, strings["BT_OP_GP"], strings["TT_OP_GP"]);
								}
							}
						}
						else
						{
							writer.Write("<a id=b{4} onclick='return expTbClick(event, {4}, {3});' title='{2}'><img src='{0}/{5}' /><span>{1}</span></a>",
								webRootPath, isRootConfig ? strings["BT_OP_CL"] : openedFromChildConfigHost ? strings["BT_OP_CL_CH"] : strings["BT_OP_CL_CH1"],
								isRootConfig ? strings["TT_OP_CL"] : openedFromChildConfigHost ? strings["TT_OP_CL_CH"] : strings["TT_OP_CL_CH1"], closeParam, closeId, isRootConfig ? "btnCancel.png" : "btnCheck.png");
						}

						if(null != engine.SeriesId && null != engine.ModelId && !engine.IsModelChangeInProgress)
						{
							Settings.SiteSettings.UserInterfaceSettings.QuickViewDialogSettings qv = Settings.ExpSettings.Site.UserInterface.Dialogs.QuickViewDialog;

							string xslt = qv.QuickViewXslt;
							// Both the empty string and the literal "None" disable the quick-view
							// button; the BOM button below uses the same test.
							if(!string.IsNullOrEmpty(xslt) && "None" != xslt)
							{
								writer.Write("<a id=b4 onclick='return expTbClick(event, 4, true);' title='{2}'><img src='{0}/btnQuickView.png' /><span>{1}</span></a>",
								webRootPath, strings["BT_OP_QV"], strings["TT_OP_QV"]);
							}

							string bomXslt = qv.BomXslt;
							if(Settings.ExpSettings.Site.UserInterface.ToolBar.ShowBomViewButton && !string.IsNullOrEmpty(bomXslt) && "None" != bomXslt)
							{
								writer.Write("<a id=b20 onclick='return expTbClick(event, 20, true);' title='{2}'><img src='{0}/btnBomView.png' /><span>{1}</span></a>",
								webRootPath, strings["BT_OP_BV"], strings["TT_OP_BV"]);
							}

							if(!isInRefreshMode && userAccess.CanEdit())
							{
								// Hierarchy-capable graphs get the hierarchy button. Others get
								// the fix button, written hidden by inline style.
								if(graph.SupportsHierarchy)
								{
									writer.Write("<a id=b24 onclick='return expTbClick(event, 24, true);' title='{2}'><img src='{0}/btnConfigHierarchy.png' /><span>{1}</span></a>",
									webRootPath, strings["BT_OP_CH"], strings["TT_OP_CH"]);
								}
								else
								{
									writer.Write("<a id=b6 onclick='return expTbClick(event, 6, true);' style='display:none;' title='{2}'><img src='{0}/btnFix.png' /><span>{1}</span></a>",
									webRootPath, strings["BT_OP_FE"], strings["TT_OP_FE"]);
								}

								// Sort is offered only when popup options are not auto-sorted and
								// some category is sortable.
								if(!Settings.ExpSettings.Site.UserInterface.AutoSortPopupOptions && engine.CategoryOptionInfo.HasSortedCategory())
								{
									writer.Write("<a id=b15 onclick='return expTbClick(event, 15);' title='{2}'><img src='{0}/btnSort.png' /><span>{1}</span></a>",
									webRootPath, strings["BT_OP_SO"], strings["TT_OP_SO"]);
								}

								// The validate button is always written hidden by inline style
								// when editing is allowed here.
								writer.Write("<a id=b21 onclick='return expTbClick(event, 21, true);' style='display:none;' title='{2}'><img src='{0}/btnValidate.png' /><span>{1}</span></a>",
								webRootPath, strings["BT_OP_VAL"], strings["TT_OP_VAL"]);
							}

							// Icon-less anchor with an empty div body.
							writer.Write("<a id=b14 onclick='return expTbClick(event, 14);' title='{0}'><div></div></a>", strings["TT_OP_MS"]);
						}

						EffectiveConfigurationDate effectiveDate = userState.EffectiveConfigurationDate;
						// The date/settings button is root-only and depends on the step permitting
						// date edits. Its data travels as extra attributes collected in qs.
						if(isRootConfig && effectiveDate.UserCanEditDate(step))
						{
							// Distinct effective dates across publish sets; more than one means
							// the schedules differ.
							DateTime[] scheduleDates = effectiveDate.GetPublishSetEffectiveDateInfo().Select(x => x.Item2).Distinct().ToArray();
							bool hasMultipleSchedules = scheduleDates.Length > 1;

							DelimitedString qs = new DelimitedString(" ");

							if(effectiveDate.HasOverrideDate)
							{
								qs.Append(string.Format("userDate='{0:yyyy-MM-dd}'", effectiveDate.UserDate.Value));
							}
							// At SelectSeries with dates, several distinct dates give
							// variedDates='1', and a single date gives defaultDate set to that
							// date. Any other case uses the calculated date.
							if(ConfigStep.SelectSeries == step && scheduleDates.Any())
							{
								qs.Append(hasMultipleSchedules ? $"variedDates='1'" : string.Format("defaultDate='{0:yyyy-MM-dd}'", scheduleDates[0]));
							}
							else
							{
								qs.Append(string.Format("defaultDate='{0:yyyy-MM-dd}'", effectiveDate.CalcDate));

								if(ConfigStep.Configure == step)
								{
									(DateTime, DateTime) startEndDates = MasterCacheUtil.GetModelStartEndDates(engine.Model, effectiveDate.EffectiveConfigDate, userState);
									DateTime startDate = startEndDates.Item1;
									DateTime endDate = startEndDates.Item2;

									// MinValue and MaxValue stand for an open start or end, so
									// those bounds are left out.
									if(startDate != DateTime.MinValue)
									{
										qs.Append(string.Format("earliestDate='{0:yyyy-MM-dd}'", startDate));
									}
									if(endDate != DateTime.MaxValue)
									{
										qs.Append(string.Format("latestDate='{0:yyyy-MM-dd}'", endDate));
									}
								}
							}

							// qs is interpolated directly after the title attribute's closing
							// quote.
							writer.Write($"<a id=b28 onclick='return expTbClick(event, 28);' title='{strings["TT_OP_ST"]}'{qs}><img src='{webRootPath}/btnSettings.png' /></a>");
						}

						// Draft uses the same gates as root save, plus edit access. Its tooltip
						// switches when config locking is set to Always.
						if(isRootConfig && null != engine.SeriesId && null != engine.ModelId && !engine.IsModelChangeInProgress && !isInRefreshMode && userAccess.CanSave() && userAccess.CanEdit() && hasIntegration && !isConfigLocked)
						{
							string draftToolTip = ExpSettings.Site.CPQ.AllowConfigLock == Settings.AllowConfigLock.Always ? strings["TT_OP_DL"] : strings["TT_OP_DF"];
							writer.Write("<a id=b19 onclick='return expTbClick(event, 19, true);' title='" + draftToolTip + "'><img src='" + webRootPath + "/btnDraft.png' /></a>");
							if(ConfigurationForwardingFeature.IsEnabled)
							{
								writer.RenderElement(ConfigurationForwardingFeature.GenerateConfigurationViewIndicator(engine.ForwardState, engine.LineItemId));
							}
						}
					}
					else // Access Level None
					{
						// The access-None close button uses line-item strings, the step's closeId
						// and no third argument.
						writer.Write("<a id=b{3} onclick='return expTbClick(event, {3});' title='{2}'><img src='{0}/btnCancel.png' /><span>{1}</span></a>",
							webRootPath, strings["BT_LI_CL"], strings["TT_LI_CL"], closeId);
					}
				}

				writer.Write("</div>");

				// The branding block is root-only and sits outside the buttons div.
				if(isRootConfig && Settings.ExpSettings.Site.UserInterface.ToolBar.ShowBranding)
				{
					writer.Write("<div class=xTbBranding><a onclick='return expShowAbout(event);'><img src='{0}' /></a></div>", UI.UIStyleUtil.ToolbarBrandingImageUrl);
				}

				// Series / Model Label
				writer.Write("<div class=xTbText>");
				// The label div is always written, but it is empty unless the user can view and
				// the setting is on. Template placeholders are replaced with HTML-encoded values,
				// while the localized templates themselves are written unencoded.
				if(userAccess.CanView() && Settings.ExpSettings.Site.UserInterface.ToolBar.ShowSeriesModelInfo )
				{
					if(null != engine.SeriesId)
					{
						string seriesText = strings["SERIES_CAP"]
							.Replace("{SERIESID}", HttpUtility.HtmlEncode(engine.SeriesId))
							.Replace("{SERIESDESC}", HttpUtility.HtmlEncode(engine.SeriesInfo.Name))
							.Replace("{SERIESLONGDESC}", HttpUtility.HtmlEncode(engine.SeriesInfo.Notes));
						writer.Write(seriesText);
					}

					if(null != engine.ModelId)
					{
						// The separator is written whenever a model exists, even with no series.
						writer.Write(strings["SERIES_MODEL_SEP"]);
						string modelText = strings["MODEL_CAP"]
							.Replace("{MODELID}", HttpUtility.HtmlEncode(engine.ModelId))
							.Replace("{MODELDESC}", HttpUtility.HtmlEncode(engine.CategoryOptionInfo.ModelInfo.Name))
							.Replace("{MODELLONGDESC}", HttpUtility.HtmlEncode(engine.CategoryOptionInfo.ModelInfo.Notes))
							.Replace("{MODELVARIANTID}", HttpUtility.HtmlEncode(engine.ModelVariantId))
							.Replace("{MODELVARIANTDESC}", HttpUtility.HtmlEncode(engine.CategoryOptionInfo.ModelInfo.ModelVariantName))
							.Replace("{MODELVARIANTLONGDESC}", HttpUtility.HtmlEncode(engine.CategoryOptionInfo.ModelInfo.Notes));
						writer.Write(modelText);
					}
				}
				writer.Write("</div>");

				// Returns the markup before the using block disposes the writer.
				return sw.GetText();
			}
		}
		#endregion // Internal
	}

	/// <summary>
	/// Makes Button tags, matched case-insensitively through ToUpper, into ToolBarButton children.
	/// Any other tag name gets null from GetChildControlType.
	/// </summary>
	internal sealed class ToolbarBuilder : ControlBuilder
	{
		public override Type GetChildControlType(string tagName, IDictionary attribs)
		{
			switch(tagName.ToUpper())
			{
				case "BUTTON":
					return typeof(ToolBarButton);
				default:
					return null;
			}
		}

		/// <summary>
		/// The empty body drops whitespace and text between child tags, so only button controls
		/// become children.
		/// </summary>
		public override void AppendLiteralString(string s)
		{
		}
	}

	/// <summary>
	/// Declarative toolbar button, rendered in the same anchor shape BuildHtml uses.
	/// </summary>
	public sealed class ToolBarButton : WebControl
	{
		public string ButtonId { get; set; }
		public string Text { get; set; }
		/// <summary>
		/// Replacement text shown when the mouse hover's on the toolbar button.
		/// </summary>
		public string TooltipText { get; set; }
		/// <summary>
		/// Sub-url (subfolder) from within core css wkg dir - WebUserPathEntry.Unencrypted.
		/// </summary>
		public string ImageUrl { get; set; }

		/// <summary>
		/// Picks the image base path: the Core accordion path when true, otherwise the unencrypted
		/// user path, the same base BuildHtml uses.
		/// </summary>
		public bool UseCoreCssPath { get; set; }

		#region Control Overrides
		protected override void Render(HtmlTextWriter writer)
		{
			var webPath =
				UseCoreCssPath
				? WebPath.GetPath(WebPathEntry.Accordion, "Core")
				: WebPath.GetPath(WebUserPathEntry.Unencrypted);

			// ID becomes the element id, and ButtonId is written verbatim as expTbClick's second
			// argument, like the numeric ids in BuildHtml. The text and tooltip are written as
			// given.
			writer.Write("<a id={0} onclick='return expTbClick(event, {1});' title='{2}'><img src='{3}/{4}' /><span>{5}</span></a>", ID, ButtonId, TooltipText, webPath, ImageUrl, Text);
		}
		#endregion // Control Overrides
	}
}
