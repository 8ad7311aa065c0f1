/*
 * Holds a master price list's discount and markup as strings and turns them into numeric
 * PriceFactors on demand, so the same stored text can resolve differently per user state.
 */
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine
{
  public sealed class MasterPriceListPriceFactors
  {
    internal MasterPriceListPriceFactors(string discountPct, string markupPct)
    {
      DiscountPct = discountPct;
      MarkupPct = markupPct;
    }

    private const decimal DefaultFactorValue = 0.0m;

    public static MasterPriceListPriceFactors Default { get; } =
      new MasterPriceListPriceFactors(null, null);

    public string DiscountPct { get; }
    public string MarkupPct { get; }

    /// <summary>
    /// Both strings go through the same resolver with the same default and user state, and each
    /// result is passed straight into the returned PriceFactors.
    /// </summary>
    public PriceFactors Resolve(decimal? defaultFactorValue = DefaultFactorValue, UserState userState = null)
    {
      var discountPct = InboundPropUtil.ResolveToDecimal(DiscountPct, defaultFactorValue, userState);
      var markupPct = InboundPropUtil.ResolveToDecimal(MarkupPct, defaultFactorValue, userState);
      return new PriceFactors(discountPct, markupPct);
    }
  }
}
