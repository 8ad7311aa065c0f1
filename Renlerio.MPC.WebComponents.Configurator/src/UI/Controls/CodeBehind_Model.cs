/*
 * Sets up and renders a model-selection page section. SetDataNode copies the heading text, file
 * prefix, section id, publish-required flag and series id/name from a section definition into
 * fields, and fills the option region. InternalRender then writes the heading, toolbar, info bar
 * and option region from that state. ChildControlTokenReplacement puts the stored series values
 * into tokens. SetDataNode has to run first, or the other two see unset fields.
 */
using System;
using System.Web;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.UI;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
	public class CodeBehind_Model : CodeBehind_PageSectionBase
	{
		private string _seriesId;
		private string _seriesName;
		private string _description;
		private bool _publishRequired;
		
		internal override void SetDataNode(UIDefnOptionPageSectionBase secDefn)
		{
			try
			{
				FilePrefix = secDefn.FilePrefix;
				SectionId = secDefn.Id;

				// _description stays null when the heading text is null or empty, and
				// InternalRender then skips the heading.
				if (!string.IsNullOrEmpty(secDefn.HeadingText))
				{
					_description = secDefn.HeadingText;
				}

				_publishRequired = MasterCacheUtil.GetPublishSetInfo(secDefn.PublishSet).PublishRequired;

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
						var mb = secDefn as ModelPageSection;
						// In vertical orientation, the model-variant options are removed from the
						// definition before it is turned into option data. A section that is not a
						// ModelPageSection is passed on unchanged.
						if (mb != null && this.pss.ModelVariantDisplayOrientation == ModelVariantDisplayOrientation.Vertical)
						{
							mb.RemoveModelVariantOptions();
						}
						PopulateOptionRegionFlowData(secDefn);
					}
					else
					{
						CreateMessageOptionRegion(":GEN_MSG_NOMODELS");
					}
				}

			}


			catch (Exception ex)
			{
				// Any failure is rethrown with the original as its inner exception. For a
				// ModelPageSection the message reads "...for the model screen."; otherwise it
				// reads "...for the screen."
				var sd = secDefn as ModelPageSection != null ? " model" : string.Empty;
				throw new Exception("An error occurred in initializing data for the" + sd + " screen.", ex);
			}			
		}


		protected override void InternalRender(System.Web.UI.HtmlTextWriter writer)
		{
			if (_description != null)
			{
				PageSectionHeading.Render(writer, SectionId, _description, pss, Strings);
			}

			if (tbs.LinkCount > 0 || !string.IsNullOrEmpty(tbs.ToolbarText))
			{
				PageSectionToolbar.Render(writer, null, UserState, UserAccess, null, tbs, SectionId, FilePrefix, LocalizationData);
			}

			var psis = PageSectionInfoBarSettings.ForModelScreen(_publishRequired);
			PageSectionInfoBar.Render(writer, psis, UserAccess, null, null);
			optionRegion.RenderControl(writer);
		}


		protected override string ChildControlTokenReplacement(string token, string data)
		{
			// Only a data value equal to "url" under StringExt.AreEqual makes the series values
			// URL-encoded; any other value returns them as stored.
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
	}
}
