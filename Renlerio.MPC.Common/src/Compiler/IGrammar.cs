/*
 * Exposes a grammar's start symbol and rules, finds the rules beginning with a symbol, and looks
 * up terminals by their text.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Compiler
{
    internal interface IGrammar
    {
        CfgNonTermSymbol StartSymbol { get; }
        List<CfgRule> GetStartRules();
        List<CfgRule> GetRulesStartingWith(CfgSymbol symbol);
        CfgTermSymbol GetTermSymbol(string symbolVal);
    }
}
