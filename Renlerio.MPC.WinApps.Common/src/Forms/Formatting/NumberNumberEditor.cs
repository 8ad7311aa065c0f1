/*
 * Turns the chosen decimal places, thousands separator and midpoint rounding into one custom
 * numeric format string, which feeds the saved metadata, the design center format and the
 * ApplyFormat preview alike. The min and max spinners keep min at or below max by pushing each
 * other, guarded by _synchingValues so the push does not echo back, and each user change raises
 * OnFormatPropertyChanged.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
  public partial class NumberNumberEditor : NumberEditorBase
  {
    public NumberNumberEditor()
    {
      InitializeComponent();

      // The rounding list is filled and wired only at run time, and _rounding casts whatever it
      // selects.
      if (!DesignMode)
      {
        BindingHelper.BindEnum<ExpMidpointRounding>(cboRounding);
        cboRounding.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
      }
    }

    #region private properties...

    /// <summary>
    /// True while code sets a spinner, so the ValueChanged handlers neither push the other spinner
    /// nor raise a change event.
    /// </summary>
    private bool _synchingValues;
    private MidpointRounding _rounding => (MidpointRounding) cboRounding.SelectedValue;

    #endregion

    #region NumberEditorBase implementation...

    public override Type FormatMetadataType => typeof(NumberNumberPropertyFormat);

    public override PropertyFormatBase FormatMetadata
    {
      get
      {
        NumberNumberPropertyFormat format = new NumberNumberPropertyFormat
        {
          Culture = GetSelectedCultureName(),
          MinDecimalPlaces = Convert.ToInt32(udMinDecimalPlaces.Value),
          MaxDecimalPlaces = Convert.ToInt32(udMaxDecimalPlaces.Value),
          Precision = Convert.ToInt32(udPrecision.Value),
          ThousandsSeparator = chkThousands.Checked,
          FormatString = getExplicitFormatString(),
          Rounding = _rounding
        };

        return format;
      }
    }

    public override string DesignCenterFormat => getExplicitFormatString();

    public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
    {
      // Metadata of any other type leaves every control as it was.
      if (!(formatMetadata is NumberNumberPropertyFormat m))
        return;

      // The spinners are set together, so min and max do not push each other while one is set.
      _synchingValues = true;
      udMinDecimalPlaces.Value = m.MinDecimalPlaces;
      udMaxDecimalPlaces.Value = m.MaxDecimalPlaces;
      udPrecision.Value = m.Precision;
      _synchingValues = false;

      chkThousands.Checked = m.ThousandsSeparator;
      cboRounding.SelectedValue = (ExpMidpointRounding) m.Rounding;
      // One change event for the whole load, since the guarded spinner sets above raise none.
      OnFormatPropertyChanged();
    }

    public override bool IsValid => true;

    protected override object ApplyFormat(double value)
    {
      // Rounds with the chosen midpoint rule before formatting; the cap of 15 keeps a 16 from the
      // spinner within what double rounding accepts. E.g. 2.5 with max 0 gives 2 under ToEven but
      // 3 under AwayFromZero.
      value = Math.Round(value, Math.Min(Convert.ToInt32(udMaxDecimalPlaces.Value), 15), _rounding);
      return value.ToString(getExplicitFormatString(), (Culture ?? CultureInfo.CurrentUICulture));
    }

    #endregion

    #region private methods...

    /// <summary>
    /// Builds optional grouping, one required integer digit, then min zeros and (max - min)
    /// optional digits. E.g. separator on, min 1, max 3 gives "#,##0.0##", so 1234.5 shows as
    /// 1,234.5.
    /// </summary>
    private string getExplicitFormatString()
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();

      if (chkThousands.Checked)
        builder.Append("#,##");

      builder.Append("0");

      // The point appears only if a digit follows it: min 0, max 0 gives "0"; min 0, max 2 gives
      // "0.##".
      if ((udMinDecimalPlaces.Value > 0) ||
          (udMaxDecimalPlaces.Value > udMinDecimalPlaces.Value && udMinDecimalPlaces.Value == 0))
      {
        builder.Append(".");
        builder.Append('0', (int) udMinDecimalPlaces.Value);
        builder.Append('#', (int) (udMaxDecimalPlaces.Value - udMinDecimalPlaces.Value));
      }

      return builder.ToString();
    }


    /// <summary>
    /// Raising min above max drags max up with it, and only this handler raises the change event.
    /// </summary>
    private void udMinDecimalPlaces_ValueChanged(object sender, EventArgs e)
    {
      if (!_synchingValues)
      {
        if (udMinDecimalPlaces.Value > udMaxDecimalPlaces.Value)
        {
          _synchingValues = true;
          udMaxDecimalPlaces.Value = udMinDecimalPlaces.Value;
          _synchingValues = false;
        }

        OnFormatPropertyChanged();
      }
    }

    /// <summary>
    /// Lowering max below min drags min down, again with a single change event.
    /// </summary>
    private void udMaxDecimalPlaces_ValueChanged(object sender, EventArgs e)
    {
      if (!_synchingValues)
      {
        if (udMaxDecimalPlaces.Value < udMinDecimalPlaces.Value)
        {
          _synchingValues = true;
          udMinDecimalPlaces.Value = udMaxDecimalPlaces.Value;
          _synchingValues = false;
        }

        OnFormatPropertyChanged();
      }
    }

    private void chkThousands_CheckedChanged(object sender, EventArgs e)
    {
      OnFormatPropertyChanged();
    }

    #endregion
  }
}
