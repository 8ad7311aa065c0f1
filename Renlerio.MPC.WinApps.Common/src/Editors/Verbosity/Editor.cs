using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WinApps.Common.Editors.Verbosity
{
	/// <summary>
	/// Property-grid editor for a LogVerbosity setting: the form edits the value as its name string
	/// (Log.GetLogVerbosityString), which is parsed back into a LogVerbosity.
	/// </summary>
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
			// Without a provider or editor service no dialog can be shown, and the value is
			// returned unchanged.
			IWindowsFormsEditorService editorService = provider != null ? provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService : null;
			object retVal = value;

			if (editorService != null)
			{
				using (VerbosityForm form = new VerbosityForm())
				{
					//
					// Set the form's current value
					//
					form.Value = (value is LogVerbosity) ? Log.GetLogVerbosityString((LogVerbosity)value) : null;

					//
					// Show the dialog
					//
					if (DialogResult.OK == editorService.ShowDialog(form))
					{
						// Only OK replaces the value; cancelling returns the original object.
						retVal = (LogVerbosity)Enum.Parse(typeof(LogVerbosity), form.Value, true);
					}
				}
			}
			return retVal;
		}

		#endregion
	}
}
