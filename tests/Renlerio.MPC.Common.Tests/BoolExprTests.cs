/*
 * Checks the boolean premise parser for rules. A regex splits a premise into tokens, and each
 * option token's value comes from the test's selection. The left-to-right evaluator builds a
 * reduced tree, while Parser.Parse builds the full tree that Reduce later flattens. Visitors then
 * evaluate, reprint or mark invalid nodes, and malformed token sequences throw ParserException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.BoolExprParser.Visitors;
using Renlerio.MPC.Common.Rules;
using Renlerio.RegexLib.WebConfig;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class BoolExprTests
    {
        // Tokenizes a premise as UserRule.GetEvaluationTree does; an option token is true when selected.
        static List<IParseToken> tokens(string premise, params string[] selected) =>
            new RegRulePremise().Matches(premise).Cast<Match>()
                .Select(m => (IParseToken)new RulePremiseParseToken(m.Value,
                    m.Value.StartsWith("S:") ? selected.Contains(m.Value.Substring(2)) : m.Value == "true" ? true : (bool?)null))
                .ToList();

        [Theory]
        [InlineData("RED", true)]
        [InlineData("BLUE", false)]
        [InlineData("RED,LARGE", false)]
        public void PremiseIsParsedReducedAndEvaluated(string selection, bool expected)
        {
            // RED alone: RED OR GREEN is true and NOT LARGE is true, so the result is true. BLUE
            // leaves the parenthesis false. RED with LARGE makes NOT LARGE false.
            var ast = LtrEvaluator.Evaluate(tokens("(S:RED OR S:GREEN) AND NOT S:LARGE", selection.Split(',')));
            Assert.Equal(expected, ast.Root.Value);
            Assert.Equal(expected, EvaluatorVisitor.Evaluate(ast));
            // After evaluation the root is the AND node itself, with no parenthesis node left
            // around it.
            Assert.IsType<BooleanOperation_And>(ast.Root);
        }

        [Fact]
        public void ParenthesesAreKeptByTheFullParserAndDroppedOnReduce()
        {
            var toks = tokens("S:A AND (S:B OR true)", "A");
            // Parse keeps the parenthesis as its own node and Reduce drops it. A is true and B OR
            // true is true, so the whole premise is true.
            var pt = Parser.Parse(toks);
            Assert.Contains(((BooleanOperation)pt.Root).Operands, n => n is ParentheticalExpression);
            var ast = pt.Reduce();
            Assert.DoesNotContain(((BooleanOperation)ast.Root).Operands, n => n is ParentheticalExpression);
            Assert.True(EvaluatorVisitor.Evaluate(ast));
        }

        [Fact]
        public void InvalidTokenMakesItsBranchFalse()
        {
            var toks = tokens("S:A OR S:B", "A", "B");
            ((RulePremiseParseToken)toks[0]).IsInvalid = true;
            // The invalid flag is set after tokenizing, so the evaluator sees a token that is
            // selected but invalid.
            var ast = LtrEvaluator.Evaluate(toks);
            var invalid = ((BooleanOperation)ast.Root).Operands[0];
            Assert.True(invalid.IsInvalid);
            // The invalid branch counts as false even though A is selected, and the OR with the
            // selected B keeps the root true. Reprint still prints the invalid token.
            Assert.False(invalid.Value);
            Assert.True(ast.Root.Value);
            Assert.Equal("S:A OR S:B", ReprintVisitor.Reprint(ast));
        }

        [Fact]
        public void ParenthesesAroundValidParenthesesAreValid()
        {
            // Nested parentheses around valid tokens stay valid, and the outer parenthesis remains
            // the root.
            var pt = InvalidNodeVisitor.EvaluateInvalid(Parser.Parse(tokens("((S:A) OR (S:B))", "A")));
            Assert.IsType<ParentheticalExpression>(pt.Root);
            Assert.False(pt.Root.IsInvalid);
        }

        [Theory]
        [InlineData("S:A AND")]
        [InlineData("(S:A OR S:B")]
        [InlineData("S:A S:B")]
        public void MalformedPremiseThrows(string premise)
        {
            // The three cases are a trailing operator, an unclosed parenthesis, and two operands
            // with no operator between them.
            Assert.Throws<ParserException>(() => LtrParser.Parse(tokens(premise)));
        }
    }
}
