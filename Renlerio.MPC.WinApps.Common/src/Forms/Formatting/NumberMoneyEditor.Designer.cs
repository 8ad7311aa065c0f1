using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

using Renlerio.Core.Utility.Globalization;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WinApps.Common.Controls;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
  public partial class NumberMoneyEditor : NumberEditorBase
  {
    #region ctors

    public NumberMoneyEditor()
    {
      InitializeComponent();

      if (!DesignMode)
      {
        cboSymbol.DataSource = getCurrencySymbols().ToArray();
        cboSymbol.DisplayMember = nameof(CurrencySymbol.DisplayName);
        cboSymbol.SelectedValueChanged += (sender, args) =>
                                          {
                                            chkPaddingSpace.Visible = isCurrencySymbolLeftAligned((CurrencySymbol) cboSymbol.SelectedValue);
                                            OnFormatPropertyChanged();
                                          };

        BindingHelper.BindEnum<ExpMidpointRounding>(cboRounding);
        cboRounding.SelectedValueChanged += (sender, args) => OnFormatPropertyChanged();
      }
    }

    #endregion

    #region private properties...

    private bool _synchingValues;
    private MidpointRounding _rounding => (MidpointRounding) cboRounding.SelectedValue;

    #endregion

    #region NumberEditorBase implementation...

    public override Type FormatMetadataType => typeof(NumberMoneyPropertyFormat);

    public override PropertyFormatBase FormatMetadata
    {
      get
      {
        CurrencySymbol symbol = (CurrencySymbol) cboSymbol.SelectedValue;

        NumberMoneyPropertyFormat format = new NumberMoneyPropertyFormat
        {
          Culture = GetSelectedCultureName(),
          MinDecimalPlaces = Convert.ToInt32(udMinDecimalPlaces.Value),
          MaxDecimalPlaces = Convert.ToInt32(udMaxDecimalPlaces.Value),
          Precision = Convert.ToInt32(udPrecision.Value),
          Symbol = symbol.Symbol,
          SymbolCulture = symbol.Culture?.Name,
          PaddingSpace = chkPaddingSpace.Checked,
          FormatString = formatString,
          NegativeInParentheses = chkNegativeInParentheses.Checked,
          Rounding = _rounding
        };

        return format;
      }
    }

    public override string DesignCenterFormat
    {
      get
      {
        // always use us culture for design center formats
        CultureInfo us = new CultureInfo("en-US");

        // build the explicit format string using the current settings
        CurrencySymbol selected = (CurrencySymbol) cboSymbol.SelectedValue;

        return getExplicitFormatString(us, selected);
      }
    }

    public override void SetFormats(string designCenterFormat, PropertyFormatBase formatMetadata)
    {
      // Settings of any other format type are ignored and the panel keeps its current value.
      if (!(formatMetadata is NumberMoneyPropertyFormat m))
        return;

      // The spinners are set together, so min and max do not push each other while one is set.
      _synchingValues = true;
      udMinDecimalPlaces.Value = m.MinDecimalPlaces;
      udMaxDecimalPlaces.Value = m.MaxDecimalPlaces;
      udPrecision.Value = m.Precision;
      _synchingValues = false;

      chkPaddingSpace.Checked = m.PaddingSpace;
      chkNegativeInParentheses.Checked = m.NegativeInParentheses;
      cboRounding.SelectedValue = (ExpMidpointRounding) m.Rounding;

      // A symbol the list does not hold (null, the culture's own) falls back to the first entry.
      cboSymbol.SelectedIndex = Math.Max(0, findSymbol(m.Symbol, m.SymbolCulture));
      OnFormatPropertyChanged();
    }

    public override bool IsValid => true;

    protected override object ApplyFormat(double value)
    {
      NumberFormatInfo nfi = (NumberFormatInfo) (Culture ?? CultureInfo.CurrentUICulture).NumberFormat.Clone();

      // make working come the the explicit symbol
      CurrencySymbol selected = (CurrencySymbol) cboSymbol.SelectedValue;
      string symbol = selected.Symbol;

      if (symbol != null)
        nfi.CurrencySymbol = symbol;

      value = Math.Round(value, Math.Min(15, Convert.ToInt32(udMaxDecimalPlaces.Value)), _rounding);

      return value.ToString(formatString, nfi);
    }

    #endregion

    #region private methods...

    private string formatString
    {
      get
      {
        CurrencySymbol currencySymbol = (CurrencySymbol) cboSymbol.SelectedValue;

        // make a simple case for default formats
        if (currencySymbol.Symbol == null                                && // default symbol
            chkPaddingSpace.Checked == false                             && // default padding setting
            udMinDecimalPlaces.Value == udMaxDecimalPlaces.Value         && // no decimal elision
            chkNegativeInParentheses.Checked == false                    )  // no negative parentheses
        {
          System.Text.StringBuilder builder = new System.Text.StringBuilder();
          builder.Append("C");
          builder.Append(udMinDecimalPlaces.Value);
          return builder.ToString();
        }

        // build the explicit format string using the current settings
        return getExplicitFormatString(Culture ?? new CultureInfo("en-US"), currencySymbol);
      }
    }

    private string getExplicitFormatString(CultureInfo c, CurrencySymbol cs)
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();

      if (cs.Symbol == null) // assign as default
        cs = new CurrencySymbol(null, c.NumberFormat.CurrencySymbol, c);

      bool hasSymbol = cs.Symbol.Length > 0;
      bool leftAligned = !hasSymbol || isCurrencySymbolLeftAligned(cs);
      bool parentheses = chkNegativeInParentheses.Checked;

      // positive and negative segments
      for (int seg = 0; seg < 2; seg++)
      {
        if (seg == 1)
          builder.Append(parentheses ? ";(" : ";-");

        if (hasSymbol & leftAligned)
        {
          builder.Append(escapeFormatLiteral(cs.Symbol));

          if (chkPaddingSpace.Checked)
            builder.Append(" ");
        }
        
        // base format
        builder.Append("#,##0");

        if ((udMinDecimalPlaces.Value > 0) ||
            (udMaxDecimalPlaces.Value > udMinDecimalPlaces.Value && udMinDecimalPlaces.Value == 0))
        {
          builder.Append(".");
          builder.Append('0', (int) udMinDecimalPlaces.Value);
          builder.Append('#', (int) (udMaxDecimalPlaces.Value - udMinDecimalPlaces.Value));
        }

        if (hasSymbol && leftAligned == false)
        {
          builder.Append(" ");
          builder.Append(escapeFormatLiteral(cs.Symbol));
        }

        if (seg == 1 && parentheses)
          builder.Append(")");
      }

      return builder.ToString();
    }

    private static string escapeFormatLiteral(string s)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      foreach (char ch in s)
      {
        if (char.IsDigit(ch) || ".,%‰#;\\'\"eE".IndexOf(ch) >= 0)
          sb.Append('\\');
        sb.Append(ch);
      }
      return sb.ToString();
    }

    private bool isCurrencySymbolLeftAligned(CurrencySymbol cs)
    {
      if (cs == null || string.IsNullOrEmpty(cs.Symbol))
        return false;

      CultureInfo c = cs.Culture ?? CultureUtil.DefaultCulture;
      string num = 0.ToString("C", c);

      return num.StartsWith(cs.Symbol);
    }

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

    private void chkPaddingSpace_CheckedChanged(object sender, EventArgs e)
    {
      OnFormatPropertyChanged();
    }

    private void chkNegativeInParentheses_CheckedChanged(object sender, EventArgs e)
    {
      OnFormatPropertyChanged();
    }

    private int findSymbol(string symbol, string symbolCulture)
    {
      return getCurrencySymbols().FirstIndexOf(s => s.Symbol == symbol && (symbolCulture == null && s.Culture == null || s.Culture != null && s.Culture.Name == symbolCulture));
    }

    private IEnumerable<CurrencySymbol> getCurrencySymbols()
    {
      yield return new CurrencySymbol("$", "$");
      yield return new CurrencySymbol("€", "€");
      yield return new CurrencySymbol("£", "£");
      yield return new CurrencySymbol("No Symbol", string.Empty);

      foreach (var ci in CultureUtil.Cultures.OrderBy(c => c.NumberFormat.CurrencySymbol))
        yield return new CurrencySymbol($"{ci.NumberFormat.CurrencySymbol} {ci.EnglishName}", ci.NumberFormat.CurrencySymbol, ci);

      foreach (var iso in CultureUtil.Regions.Select(r => r.ISOCurrencySymbol).Distinct().OrderBy(x => x))
        yield return new CurrencySymbol(iso, iso);
    }

    #endregion
  }
}
