using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Editors.FunctionTraceLevel
{
	using FunctionTraceLevel = Renlerio.Common.Configuration.Settings.FunctionTraceLevel;

	/// <summary>
	/// Property-grid editor for a FunctionTraceLevel setting: the form edits the value as its name
	/// string, which is parsed back into a FunctionTraceLevel.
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
				using (FunctionTraceLevelForm form = new FunctionTraceLevelForm())
				{
					//
					// Set the form's current value
					//
					form.Value = (value is FunctionTraceLevel) ? ((FunctionTraceLevel)value).ToStringValue() : null;

					//
					// Show the dialog
					//
					if (DialogResult.OK == editorService.ShowDialog(form))
					{
						// Only OK replaces the value; cancelling returns the original object.
						retVal = form.Value.ToEnumValue<FunctionTraceLevel>(FunctionTraceLevel.None, false);
					}
				}
			}
			return retVal;
		}

		#endregion
	}
}
