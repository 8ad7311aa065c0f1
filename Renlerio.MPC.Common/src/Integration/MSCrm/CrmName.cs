/*
 * Holds a CRM logical name trimmed and lower-cased on construction, so equality and hashing
 * compare the normalised text ordinally; " Quote " equals the quote instance.
 */
using System;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
    /// <summary>
    /// A CRM logical name (entity or attribute), compared without regard to case.
    /// </summary>
    [Serializable]
    public sealed class CrmName : IEquatable<CrmName>
    {
        /// <summary>
        /// A null or whitespace-only name also normalises to empty, so it equals Empty.
        /// </summary>
        public static readonly CrmName Empty = new CrmName(string.Empty);

        public static readonly CrmName quote = new CrmName("quote");
        public static readonly CrmName quotedetail = new CrmName("quotedetail");
        public static readonly CrmName salesorderdetail = new CrmName("salesorderdetail");
        public static readonly CrmName opportunityproduct = new CrmName("opportunityproduct");
        public static readonly CrmName contractdetail = new CrmName("contractdetail");

        private readonly string _name;

        public CrmName(string name)
        {
            // Logical names are lower case in CRM.
            _name = (name ?? string.Empty).Trim().ToLowerInvariant();
        }

        public bool IsEmpty => _name.Length == 0;

        /// <summary>
        /// A null CrmName converts to a null string rather than throwing.
        /// </summary>
        public static explicit operator string(CrmName name) => name?._name;

        /// <summary>
        /// Comparing with null gives false.
        /// </summary>
        public bool Equals(CrmName other) => other != null && other._name == _name;

        public override bool Equals(object obj) => Equals(obj as CrmName);

        public override int GetHashCode() => _name.GetHashCode();

        public override string ToString() => _name;
    }
}
