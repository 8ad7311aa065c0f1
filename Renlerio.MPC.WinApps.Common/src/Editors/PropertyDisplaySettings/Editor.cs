/*
 * Lets a property grid edit a value through a modal PropertyDisplaySettingsForm dialog. The
 * current value goes in as a string, or as an empty string for null, and the form's Value replaces
 * it only when the dialog closes with OK. Any other result returns the original value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WinApps.Common.Editors.PropertyDisplaySettings
{
	public sealed class Editor : UITypeEditor
	{
		#region Public

		//
		// Methods
		//

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// With no provider, or no editor service, no dialog opens and the value is returned
			// unchanged.
			IWindowsFormsEditorService editorService = provider != null ? provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService : null;
			object retVal = value;

			if (editorService != null)
			{
				using (PropertyDisplaySettingsForm form = new PropertyDisplaySettingsForm())
				{
					//
					// Set the form's current value
					//
					form.Value = ((value != null)? value.ToString() : null) ?? string.Empty;

					//
					// Show the dialog
					//
					if (DialogResult.OK == editorService.ShowDialog(form))
					{
						retVal = form.Value;
					}
				}
			}
			return retVal;
		}

		#endregion
	}
}
