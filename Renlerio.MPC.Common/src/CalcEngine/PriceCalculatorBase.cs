/*
 * Base for price calculators. At construction it resolves the price list's discount and markup,
 * the price list currency (falling back to the publish set's default currency) and the runtime
 * currency, and it starts with an identity currency conversion. Subclasses implement Calc and may
 * replace ConvCurrency by composing the two conversion factors, which are re-read from the publish
 * set on each call.
 */
using System;
using Renlerio.Common;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.CalcEngine
{
	public abstract class PriceCalculatorBase : IPriceCalculator
	{
		private readonly UserState         _userState;
		private readonly PublishSetInfo    _psi;
		protected        Func<decimal, decimal> ConvCurrency { get; set; }

		public abstract decimal Calc(decimal price, PriceFactors priceFactors = null);

		protected PriceCalculatorBase(UserCategoryOptionInfo ucoi, decimal? defaultFactorValue = 0.0m, UserState userState = null)
		{
			_psi           = ucoi.PublishSetInfo;

			// Resolve price list factors
			_userState = userState ?? UserState.Get(true);
			PriceListInfo priceListInfo  = ucoi.Model.PriceList;
			PriceListFactors = priceListInfo.PriceFactors.Resolve(defaultFactorValue, userState);
			PriceListCurrency = priceListInfo.BaseCurrency ?? DefaultCurrency;

			// Resolve the runtime currency. Directly from publish set?... or via a reference?
			RuntimeCurrency = resolveRuntimeCurrency(userState, _psi);

			// Set last in the base constructor so that a derived constructor, which runs
			// afterwards, can overwrite it; PriceCalculator does so only when
			// CurrencyConversionRequired.
			ConvCurrency = v => v;
		}

		protected bool CurrencyConversionRequired => !StringExt.AreEqual(PriceListCurrency, RuntimeCurrency);

		protected decimal CalcPriceListToDefaultConversion()
		{
			// Currency conversion
			decimal priceListToDefaultConvFactor = InboundPropUtil.ResolveToDecimal(_psi.ConvPriceListToDefaultCurrency, 1.0m, _userState) ?? 0;
			if (_psi.InvertPriceListToDefaultCurrency) priceListToDefaultConvFactor = invert(priceListToDefaultConvFactor);

			return priceListToDefaultConvFactor;
		}

		protected decimal CalcDefaultToRuntimeConversion()
		{
			decimal defaultToRuntimeConvFactor = InboundPropUtil.ResolveToDecimal(_psi.ConvDefaultToRuntimeCurrency, 1.0m, _userState) ?? 0;
			if (_psi.InvertDefaultToRuntimeCurrency) defaultToRuntimeConvFactor = invert(defaultToRuntimeConvFactor);

			return defaultToRuntimeConvFactor;
		}

		public PriceFactors PriceListFactors { get; }
		
		public string DefaultCurrency => _psi.DefaultCurrency;

		public string PriceListCurrency { get; }

		public string RuntimeCurrency { get; }

		public virtual PropertyFormatBase RuntimePriceFormat => null;

		/// <summary>
		/// Zero maps to zero instead of throwing on division; otherwise a rate of 4 becomes 0.25.
		/// </summary>
		private decimal invert(decimal v) => v == 0 ? v : 1.0m / v;

		private string resolveRuntimeCurrency(UserState userState, PublishSetInfo psi)
		{
			var result = psi.RuntimeCurrency;

			string resolvedCurrency;
			bool isPropRef; ValueTuple<string, string> refTokens;
			// A property reference with a non-blank resolved value yields that value, a property
			// reference without one falls back to "USD", and anything else keeps the publish set's
			// raw RuntimeCurrency.
			resolvedCurrency = InboundPropUtil.TryResolvePropertyReference(result, out isPropRef, out refTokens, userState)
			                   && isPropRef && !String.IsNullOrWhiteSpace(refTokens.Item2)
				? refTokens.Item2
				: isPropRef
					? "USD"
					: result; // At this point its no property ref

			return resolvedCurrency;
		}
	}
}
