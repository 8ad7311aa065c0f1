/*
 * Defines an attribute, allowed on any target, that takes a reason and an author string and keeps
 * them in private fields.
 */
using System;
using System.Linq;

namespace Renlerio.Common.AbstractDataTypes.Code
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DeprecatedAttribute : Attribute
    {
        private readonly string _reason;
        private readonly string _author;

        public DeprecatedAttribute(string reason, string author)
        {
            _reason = reason;
            _author = author;
        }
    }
}
