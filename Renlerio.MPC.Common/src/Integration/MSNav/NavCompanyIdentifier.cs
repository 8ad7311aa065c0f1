/*
 * Keeps a company name in decoded form, decoding it once when built and re-encoding it on demand
 * for URL paths. Two shared instances without a name stand for reserved meanings, and cloning
 * returns those unchanged.
 */
using Renlerio.Core.Utility.Diagnostics;
using System;
using System.Web;

namespace Renlerio.MPC.Common.Integration.MSNav
{
    public sealed class NavCompanyIdentifier : ICloneable, IDiagnosticOutputable
    {
        private static readonly NavCompanyIdentifier _unspecified = new NavCompanyIdentifier(ReservedType.Unspecified);
        private static readonly NavCompanyIdentifier _prompt = new NavCompanyIdentifier(ReservedType.Prompt);
        private enum ReservedType
        {
            NotReserved = 0,
            Unspecified = 1,
            Prompt = 2
        }
        private readonly string _name;
        public static NavCompanyIdentifier Unspecified { get { return _unspecified; } }
        public static NavCompanyIdentifier Prompt { get { return _prompt; } }
        /// <summary>
        /// Chains to the string constructor with null so _name is set there, then records the
        /// reserved kind.
        /// </summary>
        private NavCompanyIdentifier(ReservedType reservedType)
            : this((string)null)
        {
            _reservedType = reservedType;
        }
        private readonly ReservedType _reservedType = ReservedType.NotReserved;
        public NavCompanyIdentifier(string name)
        {
            // Both encoded and plain input end up plain, e.g. "A%20B" or "A+B" becomes "A B".
            _name = urlDecodeName(name);
        }
        public string Name { get { return _name; } }
        private static string urlDecodeName(string name)
        {
            return HttpUtility.UrlDecode(name);
        }
        /// <summary>
        /// UrlPathEncode escapes spaces as %20, so "A B" yields "A%20B".
        /// </summary>
        public string UrlEncodedName { get { return HttpUtility.UrlPathEncode(_name); } }
        object ICloneable.Clone()
        {
            return Clone();
        }
        public NavCompanyIdentifier Clone()
        {
            // Compares by reference and returns the reserved singletons themselves so identity
            // checks against them keep working; any other name gets a new instance.
            return (this == (NavCompanyIdentifier)Unspecified) ? (NavCompanyIdentifier)Unspecified :
                    (this == (NavCompanyIdentifier)Prompt) ? (NavCompanyIdentifier)Prompt :
                    new NavCompanyIdentifier(_name);
        }
        public string ToDebugString(string linePrefix = "")
        {
            return string.Format("{0} ({1})", Diag.StringInfo(Name), Diag.StringInfo(UrlEncodedName));
        }
    }
}
