/*
 * Formats a sample number as an integer in base 2, 8, 10, 16 or 36, padded to a chosen length and
 * optionally in lowercase. The combo box is filled from getRadices, and ApplyFormat maps its
 * selected index through radixValues, so the two lists must stay in the same order. Base 10 and
 * base 16 use the .NET D and X specifiers, and the other bases go through toRadix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Editor control for formatting a numberic value in a specified radix/base
	/// </summary>
	public class NumberRadixEditor: NumberEditorBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private NumericSpinner udLength;
		private CheckBox chkLowercase;
		private ComboBox cboRadix;

		public NumberRadixEditor()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				cboRadix.DataSource = getRadices().ToArray();
				cboRadix.DisplayMember = "DisplayName";
				cboRadix.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
			}
		}

		public override object DefaultSampleValue => "2500";

		protected override object ApplyFormat(double value)
		{
			int intVal;
			try
			{
				// Convert.ToInt32 rounds to the nearest integer. Values outside the int range, and
				// NaN, throw OverflowException and are clamped; NaN goes to int.MinValue because
				// it is not above zero.
				intVal = Convert.ToInt32(value);
			}
			catch (OverflowException)
			{
				intVal = (value > 0 ? int.MaxValue : int.MinValue);
			}

			// In hexadecimal, the sample 2500 with a length of 4 formats as "09C4", or "09c4" when
			// lowercase is checked. The length spinner runs from 1 to 8, which matches the eight hex
			// digits of an int.
			int radix = cboRadix.SelectedIndex >= 0 ? radixValues[cboRadix.SelectedIndex] : 16;
			// D pads with zeros to the length, so 2500 with length 8 gives 00002500.
			if (radix == 10)
				return intVal.ToString("D" + udLength.Value.ToString(CultureInfo.InvariantCulture), Culture ?? CultureInfo.CurrentUICulture);
			// Because toRadix works on the unsigned bit pattern, negative values in base 2, 8 and
			// 36 come out in two's complement form, as X gives for base 16.
			if (radix != 16)
				return toRadix(intVal, radix, chkLowercase.Checked, (int)udLength.Value);
			return intVal.ToString(formatString, Culture ?? CultureInfo.CurrentUICulture);
		}

		private string formatString
		{
			get
			{
				var format = new StringBuilder();
				format.Append(chkLowercase.Checked ? 'x' : 'X');
				format.Append(udLength.Value.ToString(CultureInfo.InvariantCulture));
				return format.ToString();
			}
		}

		private void udLength_ValueChanged(object sender, EventArgs e)
		{
			OnFormatPropertyChanged();
		}

		private void chkLowercase_CheckedChanged(object sender, EventArgs e)
		{
			OnFormatPropertyChanged();
		}

		/// <summary>
		/// Radix values in the same order as the items yielded by getRadices.
		/// </summary>
		private static readonly int[] radixValues = { 2, 8, 10, 16, 36 };

		/// <summary>
		/// Builds the digits from the least significant up by repeated division, and the do loop
		/// makes 0 give 0. In base 36, 2500 is 1×1296 + 33×36 + 16, which gives 1XG, padded to 01XG
		/// with length 4. PadLeft never truncates, so a longer result stays whole.
		/// </summary>
		private static string toRadix(int value, int radix, bool lowercase, int length)
		{
			const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			uint n = unchecked((uint)value);
			var result = new StringBuilder();
			do
			{
				result.Insert(0, digits[(int)(n % (uint)radix)]);
				n /= (uint)radix;
			} while (n != 0);
			string text = result.ToString().PadLeft(length, '0');
			return lowercase ? text.ToLowerInvariant() : text;
		}

		private IEnumerable<RadixItem> getRadices()
		{
			yield return new RadixItem("Binary (Base-2)", 2);
			yield return new RadixItem("Octal (Base-8)", 8);
			yield return new RadixItem("Decimal (Base-10)", 10);
			yield return new RadixItem("Hexadecimal (Base-16)", 16);
			yield return new RadixItem("Base-36", 36);
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.udLength = new Renlerio.MPC.WinApps.Common.Controls.NumericSpinner();
			this.chkLowercase = new System.Windows.Forms.CheckBox();
			this.cboRadix = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Label lblLength;
			System.Windows.Forms.Label lblBase;
			lblLength = new System.Windows.Forms.Label();
			lblBase = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblLength
			// 
			lblLength.AutoSize = true;
			lblLength.Location = new System.Drawing.Point(3, 33);
			lblLength.Name = "lblLength";
			lblLength.Size = new System.Drawing.Size(46, 13);
			lblLength.TabIndex = 2;
			lblLength.Text = "&Length:";
			// 
			// lblBase
			// 
			lblBase.AutoSize = true;
			lblBase.Location = new System.Drawing.Point(3, 6);
			lblBase.Name = "lblBase";
			lblBase.Size = new System.Drawing.Size(71, 13);
			lblBase.TabIndex = 0;
			lblBase.Text = "&Radix (Base):";
			// 
			// udLength
			// 
			this.udLength.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.udLength.Location = new System.Drawing.Point(117, 30);
			this.udLength.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
			this.udLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udLength.Name = "udLength";
			this.udLength.Size = new System.Drawing.Size(74, 22);
			this.udLength.TabIndex = 3;
			this.udLength.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.udLength.ValueChanged += new System.EventHandler(this.udLength_ValueChanged);
			// 
			// chkLowercase
			// 
			this.chkLowercase.AutoSize = true;
			this.chkLowercase.Location = new System.Drawing.Point(117, 58);
			this.chkLowercase.Name = "chkLowercase";
			this.chkLowercase.Size = new System.Drawing.Size(79, 17);
			this.chkLowercase.TabIndex = 4;
			this.chkLowercase.Text = "&Lowercase";
			this.chkLowercase.UseVisualStyleBackColor = true;
			this.chkLowercase.CheckedChanged += new System.EventHandler(this.chkLowercase_CheckedChanged);
			// 
			// cboRadix
			// 
			this.cboRadix.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.cboRadix.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboRadix.FormattingEnabled = true;
			this.cboRadix.Location = new System.Drawing.Point(117, 3);
			this.cboRadix.Name = "cboRadix";
			this.cboRadix.Size = new System.Drawing.Size(213, 21);
			this.cboRadix.TabIndex = 1;
			// 
			// NumberRadixEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(lblBase);
			this.Controls.Add(this.cboRadix);
			this.Controls.Add(this.chkLowercase);
			this.Controls.Add(this.udLength);
			this.Controls.Add(lblLength);
			this.Name = "NumberRadixEditor";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
