/*
 * Immutable pair of nullable discount and markup rates; null means unset, which lets callers such
 * as PriceCalculator fall back to other factors.
 */
namespace Renlerio.MPC.Common.CalcEngine
{
	public sealed class PriceFactors
	{
		public static PriceFactors Default { get; } = new PriceFactors(null, null);

		public PriceFactors(decimal? discountPct, decimal? markupPct)
		{
			DiscountPct = discountPct;
			MarkupPct   = markupPct;
		}

		public decimal? DiscountPct { get; }
		public decimal? MarkupPct { get; }
	}
}
