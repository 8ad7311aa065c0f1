/*
 * Base for spreadsheet functions that ask the AvaTax service for tax on a line item and return one
 * part of the answer. Evaluate first looks for a cached result keyed on all arguments. Otherwise
 * it maps the positional arguments to tax parameters and calls the service with the site's Avalara
 * settings. It then passes the successful result and the matching tax line to the subclass's
 * GetResult and caches what that returns. A null result, a non-success code or any exception is
 * logged and returns NotAvailable.
 */
using System;
using Avalara.AvaTax.Adapter;
using Avalara.AvaTax.Adapter.TaxService;
using SeverityLevel = Avalara.AvaTax.Adapter.SeverityLevel;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Utility;
using FarPoint.CalcEngine;

namespace Renlerio.MPC.Common.CustomFunctions
{
    public abstract class AvaTaxBase : CustomFunctionBase
    {
        protected AvaTaxBase(ICustomFunctionCache cache) : base(cache) { }

        /// <summary>
        /// Receives the successful result and the tax line matching the line item number; taxLine
        /// is null when the result has no TaxLines, so overrides must cope with that.
        /// </summary>
        public abstract object GetResult(GetTaxResult taxResult, TaxLine taxLine);

        public override int MinArgs => 12;
        /// <summary>
        /// Positions run to index 25 although only 12 are required; Get returns the type's default
        /// for any index past the supplied count.
        /// </summary>
        public override int MaxArgs => 26;

        public override object Evaluate(object[] args)
        {
            try
            {
                var cacheKey = GetActualCacheKey(args.StringJoin(null, ":"));
                if (TryGetFromCache(this, cacheKey, out var result, null))
                {
                    return result;
                }

                var settings = Renlerio.Common.Configuration.Settings.ExpSettings.Site.CPQ.Functions.Avalara;
                var taxParams = getTaxParameters(args);
                var taxResult = AvaTaxUtil.GetAvaTaxResult(settings, taxParams);

                // Failure paths return without calling SaveToCache, so the next evaluation with
                // the same arguments calls the service again.
                if (taxResult is null)
                {
                    Log.Write("Unable to get tax result from the AvaTax service, result was null. Please check your settings and your formula values.");
                    return CalcError.NotAvailable;
                }

                if (taxResult.ResultCode != SeverityLevel.Success)
                {
                    var logText = this.getLogText(settings, taxParams);
                    foreach (Message m in taxResult.Messages)
                    {
                        Log.Write("AvaTax Service Message: \r\n" + m.Summary + " \r\n\r\n" + logText);
                    }

                    return CalcError.NotAvailable;
                }

                var taxLine = taxResult.TaxLines?.GetItemByNo(taxParams.LineItemNo);
                result = GetResult(taxResult, taxLine);
                SaveToCache(this, cacheKey, result, Cache);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error calling AvaTax service.");
                return CalcError.NotAvailable;
            }
        }

        private AvaTaxUtil.GetTaxParams getTaxParameters(object[] args)
        {
            // Indexes 4 to 10 form the origin address and 19 to 25 the destination; the rest feed
            // BuildParams in the order shown.
            var origin = AvaTaxUtil.BuildAddress(args.Get<string>(4), args.Get<string>(5), args.Get<string>(6), args.Get<string>(7), args.Get<string>(8), args.Get<string>(9), args.Get<string>(10));
            var destination = AvaTaxUtil.BuildAddress(args.Get<string>(19), args.Get<string>(20), args.Get<string>(21), args.Get<string>(22), args.Get<string>(23), args.Get<string>(24), args.Get<string>(25));

            var taxParams = AvaTaxUtil.BuildParams(args.Get<string>(0), args.Get<string>(1), args.Get<decimal>(2), args.Get<int>(3), origin, args.Get<string>(11), args.Get<string>(12), args.Get<string>(13), args.Get<string>(14), args.Get<string>(15), args.Get<string>(16),
                                                   args.Get<DateTime>(17), args.Get<bool>(18), destination);
            return taxParams;
        }

        private string getLogText(Renlerio.Common.Configuration.Settings.SiteSettings.CPQSettings.FunctionSettings.AvalaraSettings settings, AvaTaxUtil.GetTaxParams taxParams)
        {
            // The clone is masked so the live settings keep the real license key, and the fixed
            // 11-character mask shows nothing of the key's length in the log.
            var settingsClone = settings?.Clone();
            if (settingsClone != null)
            {
                settingsClone.LicenseKey = new string('*', 11);
            }

            var settingsText = getXml(settingsClone);
            var taxParamsText = getXml(taxParams);
            return string.Concat("Account Settings:\r\n", settingsText, "\r\n\r\nParameters:\r\n", taxParamsText);
        }

        internal static string getXml(object obj)
        {
            return obj is null ? "(NULL)" : Serializer.ToXml(obj);
        }
    }

    internal static class Extensions
    {
        /// <summary>
        /// An out-of-range index or a null element gives default(T), such as 0, false, null or
        /// DateTime.MinValue. Other types go through Convert.ChangeType, so a double 3.0 read as
        /// int becomes 3.
        /// </summary>
        public static T Get<T>(this object[] args, int index)
        {
            if (index < 0 || index + 1 > args.Length)
            {
                return default(T);
            }

            var value = args[index];
            if (value is null) return default;
            if (value is T) return (T) value;
            // Dates go to ToUtcDateTime with the current user's time zone, or the server's local
            // zone when there is no user state or zone.
            if (typeof(T) == typeof(DateTime))
            {
                var timeZoneInfo = StateManagement.UserState.Get(true)?.TimeZone ?? TimeZoneInfo.Local;
                return (T) Convert.ChangeType(value.ToUtcDateTime(timeZoneInfo), typeof(T));
            }

            return (T) Convert.ChangeType(value, typeof(T));
        }
    }
}
