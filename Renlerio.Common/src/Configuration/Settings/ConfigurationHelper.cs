/*
 * Resolves per-request overrides for configuration properties and reads element properties with a
 * fallback. Each override target carries a target type, one or more semicolon-separated target
 * values, an invert flag and per-property override values. GetPropertyOverride builds one
 * EvalParams for the current HTTP user and walks the targets in order. For each target it picks a
 * single-value or list test from two arrays indexed by the target type, and the first target that
 * matches supplies the value. GetProperty converts that string to T, or falls back to the caller's
 * delegate when there is no collection or no match.
 */
using Renlerio.Common.Identity;
using Renlerio.Common.Network;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using Renlerio.Core.Utility;

namespace Renlerio.Common.Configuration.Settings
{
    internal static class ConfigurationHelper
    {
        /// <summary>
        /// Any exception from the read is logged, then the default is written back into the element
        /// so later reads find a valid value, and the default is returned; an exception thrown by
        /// SetPropertyValue itself is not caught here.
        /// </summary>
        public static T GetValid<T>(this IConfigElement element, string propertyName, T defaultValue = default)
        {
            try
            {
                return element.GetPropertyValue<T>(propertyName, defaultValue);
            }
            catch (Exception exc)
            {
                Log.WriteException(exc);
                element.SetPropertyValue(propertyName, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>
        /// Every test goes through this helper: fn runs once and its result is negated when invert
        /// is true, so an inverted target applies to requests that do not match.
        /// </summary>
        private static bool fnEval(bool invert, Func<bool> fn)
        {
            return invert ? !fn() : fn();
        }

        private static bool fnEvalOverrideByUserName(EvalParams p, string targetValue, bool invert = false)
        {
            Func<bool> fn = () =>
            {
                bool bRet = false;
                ConfiguratorPrincipal user = p.User;
                // A match means the principal's identity name equals the single target value as
                // judged by AreEqual.
                if (user.Identity.Name.AreEqual(targetValue))
                    bRet = true;
                return bRet;
            };
            return fnEval(invert, fn);
        }

        private static bool fnEvalOverrideByUserNames(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            // The inner calls use the default invert of false, so invert is applied once to the
            // whole list result; for values "a;b" and user "b" with invert set, Any returns true
            // and the target does not apply.
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideByUserName(p, value)));
        }

        private static bool fnEvalOverrideByWindowsGroupName(EvalParams p, string targetValue, bool invert = false)
        {
            return fnEval(invert, () => p.EnumWindowsGroupNames().Any(group => group.AreEqual(targetValue)));
        }

        private static bool fnEvalOverrideByWindowsGroupNames(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideByWindowsGroupName(p, value)));
        }

        private static bool fnEvalOverrideBySID(EvalParams p, string targetValue, bool invert = false)
        {
            return fnEval(invert, () => p.EnumSIDs().Any(sid => sid.AreEqual(targetValue)));
        }

        private static bool fnEvalOverrideBySIDs(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideBySID(p, value)));
        }

        private static bool fnEvalOverrideByHostName(EvalParams p, string targetValue, bool invert = false)
        {
            Func<bool> fn = () =>
            {
                // REMOTE_HOST is resolved through DNS on each call, so every listed host value
                // makes its own lookup, and an exception from the lookup is not caught here.
                string hostName = Dns.GetHostEntry(p.ServerVariables["REMOTE_HOST"]).HostName;
                // Target "srv" matches the host name "srv" itself or any name beginning with
                // "srv.", so a bare host name covers its fully qualified forms.
                return hostName.AreEqual(targetValue) || hostName.StartsWith(targetValue + ".");
            };
            return fnEval(invert, fn);
        }

        private static bool fnEvalOverrideByHostNames(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideByHostName(p, value)));
        }

        private static bool fnEvalOverrideByIPAddress(EvalParams p, string targetValue, bool invert = false)
        {
            Func<bool> fn = () =>
            {
                string ipAddr = p.ServerVariables["REMOTE_ADDR"];
                // The target is parsed as an IPAddressRange on each call, and REMOTE_ADDR is
                // tested against that range.
                IPAddressRange range = new IPAddressRange(targetValue);
                return range.IsInRange(ipAddr);
            };
            return fnEval(invert, fn);
        }

        private static bool fnEvalOverrideByIPAddresses(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideByIPAddress(p, value)));
        }

        private static bool fnEvalOverrideByBrowser(EvalParams p, string targetValue, bool invert = false)
        {
            Func<bool> fn = () =>
            {
                BrowserType targetBrowserType = targetValue.ToEnumValue<BrowserType>();
                // The request's browser flags must contain every flag of the parsed target value.
                return p.BrowserType.HasFlag(targetBrowserType);
            };
            return fnEval(invert, fn);
        }

        private static bool fnEvalOverrideByBrowsers(EvalParams p, IEnumerable<string> targetValues, bool invert = false)
        {
            return fnEval(invert, () => targetValues.Any(value => fnEvalOverrideByBrowser(p, value)));
        }

        /// <summary>
        /// Each entry's position is the index that GetPropertyOverride takes from
        /// (int)element.TargetType, so the order must follow the target-type numbering: user name,
        /// Windows group, SID, host name, IP address, browser.
        /// </summary>
        private static readonly Func<EvalParams, string, bool, bool>[] fnEvalOverride = new Func<EvalParams, string, bool, bool>[]
        {
            fnEvalOverrideByUserName,
            fnEvalOverrideByWindowsGroupName,
            fnEvalOverrideBySID,
            fnEvalOverrideByHostName,
            fnEvalOverrideByIPAddress,
            fnEvalOverrideByBrowser,
        };

        /// <summary>
        /// These list forms sit in the same positions as fnEvalOverride and are used only when the
        /// target value contains a semicolon.
        /// </summary>
        private static readonly Func<EvalParams, IEnumerable<string>, bool, bool>[] fnEvalArrayOverride = new Func<EvalParams, IEnumerable<string>, bool, bool>[]
        {
            fnEvalOverrideByUserNames,
            fnEvalOverrideByWindowsGroupNames,
            fnEvalOverrideBySIDs,
            fnEvalOverrideByHostNames,
            fnEvalOverrideByIPAddresses,
            fnEvalOverrideByBrowsers,
        };

        /// <summary>
        /// Returns null when the request user is not a ConfiguratorPrincipal or when no target
        /// matches. Otherwise it returns the override value of the first matching target, so
        /// earlier targets take precedence over later ones.
        /// </summary>
        public static string GetPropertyOverride(string propertyName, OverrideTargetElementCollection overrides)
        {
            if (!(HttpContext.Current.User is ConfiguratorPrincipal currentUser))
                return null;

            // A single EvalParams is shared by all targets, so the browser and server variables
            // are read at most once per call.
            EvalParams p = new EvalParams(currentUser);
            string propValue = null;

            foreach (OverrideTargetElement element in overrides.EnumElements())
            {
                string value = element.TargetValue;
                string overrideValue = element.GetOverrideValue(propertyName);
                bool invert = element.TargetInvert;

                // Targets with an empty value, or with no override for this property, are skipped
                // and never evaluated.
                if (!string.IsNullOrEmpty(value) && overrideValue != null)
                {
                    // The value "a" takes the single test, while "a; b" is split and trimmed to
                    // "a" and "b" for the list test.
                    if (value.IndexOf(';') == -1)
                    {
                        if (!fnEvalOverride[(int)element.TargetType](p, value.Trim(), invert))
                            continue;
                        propValue = overrideValue;
                        break;
                    }
                    else
                    {
                        // A trailing semicolon, as in "a;", yields an empty string as an extra
                        // value.
                        IEnumerable<string> values = value.Split(';').Select(v => v.Trim());
                        if (fnEvalArrayOverride[(int)element.TargetType](p, values, invert))
                        {
                            propValue = overrideValue;
                            break;
                        }
                    }
                }
            }

            return propValue;
        }

        /// <summary>
        /// The delegate supplies the base value and is called only when overrides is null or no
        /// target matches.
        /// </summary>
        public static T GetProperty<T>(string propertyName, OverrideTargetElementCollection overrides, Func<T> fnGetPropValue)
        {
            if (overrides == null)
                return fnGetPropValue();

            string overrideValue = GetPropertyOverride(propertyName, overrides);
            if (overrideValue == null)
                return fnGetPropValue();

            Type enumType = typeof(T);
            if (enumType.IsEnum)
                return (T)Convert.ChangeType(overrideValue.ToEnumValue<T>(), enumType);

            if (enumType == typeof(bool))
                return (T)Convert.ChangeType("true" == overrideValue, enumType);

            // Other types go through Convert.ChangeType, which throws on unconvertible text; "abc"
            // as int raises FormatException.
            return (T)Convert.ChangeType(overrideValue, enumType);
        }

        /// <summary>
        /// Holds the evaluation inputs for one GetPropertyOverride call and caches the
        /// request-derived values on first use.
        /// </summary>
        private class EvalParams
        {
            private BrowserType? _browserType = null;
            private System.Collections.Specialized.NameValueCollection _serverVariables = null;

            public EvalParams(ConfiguratorPrincipal user)
            {
                this.User = user;
            }

            public ConfiguratorPrincipal User { get; }

            public BrowserType BrowserType
            {
                get
                {
                    // The nullable field marks whether the browser was already detected, so
                    // detection runs at most once per instance.
                    if (!_browserType.HasValue)
                        _browserType = ClientBrowser.GetCurrentRequestBrowser();
                    return _browserType.Value;
                }
            }

            public System.Collections.Specialized.NameValueCollection ServerVariables
            {
                get
                {
                    if (_serverVariables == null)
                        _serverVariables = HttpContext.Current.Request.ServerVariables;
                    return _serverVariables;
                }
            }

            /// <summary>
            /// Returns the object IDs of the securables typed as Windows group or Windows user.
            /// </summary>
            public IEnumerable<string> EnumSIDs()
            {
                return User.EnumIdentitySecurables(false)
                           .Where(s => s.TypeId == Configurator.SecurableTypeId.WindowsGroup ||
                                       s.TypeId == Configurator.SecurableTypeId.WindowsUser)
                           .Select(s => s.ObjectId);
            }

            public IEnumerable<string> EnumWindowsGroupNames()
            {
                // Only Windows group securables with a non-null name are kept, so AreEqual never
                // sees a null name.
                return User.EnumIdentitySecurables(true)
                           .Where(s => s.TypeId == Configurator.SecurableTypeId.WindowsGroup &&
                                       s.ObjectName != null)
                           .Select(s => s.ObjectName);
            }
        }
    }
}
