/*
 * Wraps a RuleSetMgr and exposes its Engine, reading it again on every access instead of keeping a
 * copy.
 */
namespace Renlerio.MPC.Common.Rules
{
    internal class RuleSetRefObj
    {
        private readonly RuleSetMgr _ruleSetMgr;
        internal RuleSetRefObj(RuleSetMgr ruleSetMgr) { _ruleSetMgr = ruleSetMgr; }
        internal CompatEngine Engine { get { return _ruleSetMgr.Engine; } }
    }
}
