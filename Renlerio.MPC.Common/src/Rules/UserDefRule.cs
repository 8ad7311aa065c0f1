/*
 * A definition rule that, when its state changes, chains forward through the rules that depend on
 * it.
 */
using System.Diagnostics;
using System.Linq;

namespace Renlerio.MPC.Common.Rules
{
  using StateManagement;

  public sealed class UserDefRule : UserRule, IRuleEvaluationElement
  {
    public RuleSetRef Affects { get; }
    public RuleSetRef AffectsDefn { get; }
    
    /// <summary>
    /// Both rule-set references are keyed by this rule's Id plus the property name, so each rule
    /// gets its own two sets.
    /// </summary>
    internal UserDefRule(MasterRule master, CompatEngine compatEngine) :
    base(master, compatEngine)
    {
        Affects = compatEngine.RuleMgr.CreateRuleSetRef<UserDefRule>(Id, nameof(Affects));
        AffectsDefn = compatEngine.RuleMgr.CreateRuleSetRef<UserDefRule>(Id, nameof(AffectsDefn));
    }
    
    /// <summary>
    /// Nothing happens unless StateChange reports a change. The same depthCount is passed to each
    /// chained rule unchanged.
    /// </summary>
    public void FWChain(int depthCount = 0)
    {
        if( StateChange( depthCount ) )
        {
        // Chain through all affected rules.
        Debug.WriteLine( "firing defn " + State.ToString().Substring( 0, 1 ) + " " + Id + ":    " + Premise + "  " + RawType + "  " + Conclusion );
        var rsm = CompatEngine.RuleMgr;
        // Dependent definition rules are fired recursively, depth first, before the ordinary
        // affected rules are queued.
        foreach( UserDefRule defRule in rsm[ AffectsDefn ].EnumRules( false ).Cast<UserDefRule>() )
        {
            defRule.FWChain( depthCount );
        }
        // The Affects rules go into FwChainRules after PrepForAdd, so they are collected for a
        // later forward-chaining pass rather than fired here.
        rsm.PrepForAdd( CompatEngine.FwChainRules ).Add( rsm[ Affects ] );
        }
    }
  }
}
