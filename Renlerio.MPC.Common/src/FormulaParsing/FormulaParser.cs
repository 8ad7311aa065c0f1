/*
 * Parses a formula string with the DCFormula PEG parser, starting at its outer_expr rule. It
 * returns either a FormulaParseTree or a printed text tree of the raw PEG nodes. Each call builds
 * a fresh parser, so no parser state is shared between calls. Both methods return null when
 * outer_expr reports failure.
 */
using System.IO;
using Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree;
using Renlerio.MPC.Common.FormulaParsing.ParseTree;
using DCFormula;
using Renlerio.MPC.Common.FormulaParsing.PEG;
using Peg.Base;

namespace Renlerio.MPC.Common.FormulaParsing
{
    public static class FormulaParser
    {
        public static FormulaParseTree ParseToParseTree(string input)
        {
            FormulaParseTree result = null;
            using (StringWriter sw = new StringWriter())
            {
                var parser = new DCFormula.DCFormula();
                PegCharParser cp = parser;
                cp.Construct(input, sw);
                bool success = parser.outer_expr();
                if (success)
                {
                    PegNode rootNode = cp.GetRoot();
                    // The lambda maps each PegNode's id_ to its grammar rule name, which the
                    // builder uses to label nodes. It captures this call's parser, so the ids are
                    // read against the same grammar that produced them.
                    result = new DCFormulaParseTreeBuilder(input, (node => (parser.GetRuleNameFromId(node.id_)))).BuildTree(rootNode);
                }                
            }
            return result;
        }

        public static string ParseToString(string input)
        {
            string result = null;
            using (StringWriter workspace = new StringWriter())
            {
                var parser = new DCFormula.DCFormula();
                PegCharParser cp = parser;
                cp.Construct(input, workspace);
                bool success = parser.outer_expr();
                if (success)
                {
                    PegNode rootNode = cp.GetRoot();
                    using (StringWriter tmpSw = new StringWriter())
                    {
                        // The printer takes the same id-to-rule-name mapping as ParseToParseTree,
                        // so both outputs label nodes with the same rule names.
                        TreePrint tree = new TreePrint(tmpSw, input, 32767, (node => parser.GetRuleNameFromId(node.id_)), true);
                        tree.PrintTree(rootNode, 0, 0);
                        result = tmpSw.ToString();
                    }
                }
            }
            return result;
        }
    }
}
