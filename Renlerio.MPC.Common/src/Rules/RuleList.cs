/*
 * Holds a set of UserRule objects. Adding a rule that the set already holds, by UserRule's
 * equality, has no effect. Rules returns the set itself, so callers see later Add and Clear calls,
 * and enumeration order is not defined.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Rules
{
    internal class RuleList
    {
        public void Clear() { _rules.Clear(); }

        private readonly HashSet<UserRule> _rules = new HashSet<UserRule>();

        public IEnumerable<UserRule> Rules { get { return _rules; } }

        public void Add(UserRule rule) { _rules.Add(rule); }
    }
}
