using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine
{
	internal partial class PriceCalculator : PriceCalculatorBase
	{
		/// <summary>
		/// Prices come in the price list's currency; when the runtime currency differs they are
		/// converted through the default currency, with the factors resolved on each call.
		/// </summary>
		public PriceCalculator(UserCategoryOptionInfo ucoi, UserState userState)
			: base(ucoi, 0.0m, userState)
		{
			if (CurrencyConversionRequired)
				ConvCurrency = v => v * CalcPriceListToDefaultConversion() * CalcDefaultToRuntimeConversion();
		}

		public override decimal Calc(decimal price, PriceFactors priceFactors = null)
		{
			// recall, a zero price is a valid value
			if (0.0m == price) return price;

			// Per-call factors override the price-list factors one by one; a missing factor counts
			// as 0.
			var actualFactors = new {
				discountPct = priceFactors?.DiscountPct ?? PriceListFactors.DiscountPct ?? 0,
				markupPct   = priceFactors?.MarkupPct   ?? PriceListFactors.MarkupPct   ?? 0,
			};

			// Discount & Markup
			decimal discountedPrice = price - price * actualFactors.discountPct;
			decimal markedUpPrice = discountedPrice + discountedPrice * actualFactors.markupPct;

			// Currency conversion... Often these RP_ are actually at their final runtime currency.  But... there's an RP_CONVERT_CURRENCY, which is often the 'final' conversion.
			return ConvCurrency(markedUpPrice);
		}
	}
}
