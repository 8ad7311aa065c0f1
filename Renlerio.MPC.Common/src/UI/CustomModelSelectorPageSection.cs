/*
 * Builds the page section for the model-selector page and loads its section template from the
 * CP_GetCustomModelSelectorTemplate stored procedure, with no publish set attached.
 */
using System;
using System.Data;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Common.UI
{
	public sealed class CustomModelSelectorPageSection : UIDefnPageSectionBase
	{
		public CustomModelSelectorPageSection(UIDefn uiDefn) : base(uiDefn, SeriesIdentifier.Unspecified)
		{
			using (var cmd = new DataCommand("CP_GetCustomModelSelectorTemplate", CommandType.StoredProcedure))
			{
				try
				{
					SectionTemplate = Data.GetValue<string>(cmd,"default");
				}
				catch (Exception ex)
				{
					// A failed read is logged and swallowed, so the section is still built and
					// SectionTemplate stays null.
					Log.WriteException(ex, "Unable to read WebSettings - Custom Model Selector Selection.");
				}
			}
		}
	}
}
