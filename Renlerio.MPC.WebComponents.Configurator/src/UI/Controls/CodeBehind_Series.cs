/*
 * Sets up and renders a series-selection page section, on the same lines as the model section.
 * SetDataNode stores the heading text, page section count, publish-required and
 * consolidated-publish-set flags, and series id/name, and it fills the option region.
 * InternalRender uses those fields to decide whether to draw the heading and to choose the info
 * bar settings. GetOptions fixes the order of series options, and SetDataNode itself calls it to
 * derive the publish flag. ChildControlTokenReplacement puts the series id and name into tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public class CodeBehind_Series : CodeBehind_PageSectionBase
	{
		private string _seriesId;
		private string _seriesName;
		private string _description;
		private int _pageSectionCount;
		private bool _publishRequired;
		private bool _hasConsolidatedPubSets;
		
		internal override void SetDataNode(UIDefnOptionPageSectionBase secDefn)
		{
			try
			{
				FilePrefix = secDefn.FilePrefix;
				SectionId = secDefn.Id;

				if (!string.IsNullOrEmpty(secDefn.HeadingText))
				{
					_description = secDefn.HeadingText;
				}

				if (secDefn.HasConsolidatedPubSets)
				{
					_hasConsolidatedPubSets = true;
					// With consolidated publish sets, the flag is true if any option needs
					// publishing. For example, three options with one PublishRequired give true,
					// and no options give false. In the other branch, missing publish-set info
					// also gives false.
					_publishRequired = GetOptions(secDefn).Cast<SeriesOption>().Any(o => o.PublishRequired);
				}
				else
				{
					_hasConsolidatedPubSets = false;
					_publishRequired = MasterCacheUtil.GetPublishSetInfo(secDefn.PublishSet)?.PublishRequired ?? false;
				}
				
				_pageSectionCount = secDefn.UIDefn.PageSectionCount;
				var sd = secDefn.UIDefn.SeriesMetadata;
				if (sd != null)
				{
					_seriesId = sd.Id;
					_seriesName = sd.Description;
				}

				if (optionRegion != null && optionRegion.Visible)
				{
					if (secDefn.HasOptions)
					{
						PopulateOptionRegionFlowData(secDefn);
					}
					else
					{
						CreateMessageOptionRegion(":GEN_MSG_NOSERIES");
					}
				}

			}


			catch (Exception ex)
			{
				// The message names the section type: SeriesPageSection is tested first and gives
				// " series", then ModelPageSection gives " model"; anything else gets no word.
				var sd = secDefn as SeriesPageSection != null ? " series" : secDefn as ModelPageSection != null ? " model" : string.Empty;
				throw new Exception("An error occurred in initializing data for the" + sd + " screen.", ex);
			}			
		}


		protected override void InternalRender(HtmlTextWriter writer)
		{
			// Example: with a description, a count of 1, an expanded state and no consolidation,
			// no heading is drawn. A count of 2 draws it. A collapsed state with a count of 1
			// draws it even when _description is null.
			if ((_description != null && _pageSectionCount > 1) || (_pageSectionCount > 0 && pss.ExpandCollapseState == CategoryExpandCollapseState.Collapsed) || (_description != null && _hasConsolidatedPubSets)) 
			{
				PageSectionHeading.Render(writer, SectionId, _description, pss, Strings);
			}

			if (tbs.LinkCount > 0 || !string.IsNullOrEmpty(tbs.ToolbarText))
			{
				PageSectionToolbar.Render(writer, null, UserState, UserAccess, null, tbs, SectionId, FilePrefix, LocalizationData);
			}

			// The consolidated flag goes to the info bar settings together with the publish flag,
			// so the series info bar can differ from the model one.
			var psis = PageSectionInfoBarSettings.ForSeriesScreen(_publishRequired, _hasConsolidatedPubSets);
			PageSectionInfoBar.Render(writer, psis, UserAccess, null, null);
			optionRegion.RenderControl(writer);
		}


		protected override string ChildControlTokenReplacement(string token, string data)
		{
			// Only a data value of "url" URL-encodes the series id or name.
			bool shouldUriEscape = StringExt.AreEqual(data, "url");

			//return the default if no series is found
			if (String.IsNullOrEmpty(this._seriesId))
			{
				return base.ChildControlTokenReplacement(token, data);
			}

			if (StringExt.AreEqual(token, "$seriesid"))
			{
				return shouldUriEscape ? HttpContext.Current.Server.UrlEncode(this._seriesId) : this._seriesId;
			}
			if (StringExt.AreEqual(token, "$seriesname"))
			{
				return shouldUriEscape ? HttpContext.Current.Server.UrlEncode(this._seriesName) : this._seriesName;
			}

			return base.ChildControlTokenReplacement(token, data);
		}

		protected override IEnumerable<UIOptionBase> GetOptions(UIDefnOptionPageSectionBase secDefn)
		{
			/*
				Need to sort by the most granular sort order, so that if we have a consolidated literals screen, we sort in a way
				that makes sense and minimizes the amount of times the user has to scroll up/down.

				The proper sort order in the consolidated literals screen is based on the ProductionTableType view, ordered by:
					i. ProductionTableType.SeqNo
					ii. PublishSet.SeqNo
					iii. SeriesOption.SeqNo
			*/
			return secDefn.EnumOptions().Cast<SeriesOption>()
				.OrderBy(x => x.PubSetSeqNo)
					.ThenBy(x => x.PublishSetId)
						.ThenBy(x => x.SeqNo);
		}
	}
}
