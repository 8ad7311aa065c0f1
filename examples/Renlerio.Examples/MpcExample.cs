/*
 * Runs one of two subcommands on a text file. config checks a saved configuration against its
 * schema and prints its categories, selections and properties. premise evaluates a rule premise,
 * treating every argument after the file as a selected option id. Run checks the arguments and
 * reads the file, then passes the text to config, or trimmed to premise. Exit code 2 means bad
 * usage and 1 an invalid configuration or premise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Renlerio.MPC.Common.BoolExprParser;
using Renlerio.MPC.Common.BoolExprParser.Visitors;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using Renlerio.RegexLib.WebConfig;

namespace Renlerio.Examples
{
    /// <summary>
    /// mpc config FILE: validates a saved configuration against its schema, reads it and prints its
    /// categories, selections and properties.
    /// mpc premise FILE [OPTION...]: evaluates the rule premise in FILE ("S:RED AND NOT S:LARGE"),
    /// with the options given selected, and prints the reduced premise and its value.
    /// </summary>
    public static class MpcExample
    {
        public static int Run(string[] args)
        {
            // The file check runs only after the length test has passed, so args[1] is never read
            // when too few arguments are given.
            if (args.Length < 2 || !File.Exists(args[1]) || (args[0] != "config" && args[0] != "premise"))
            {
                Console.Error.WriteLine("usage: mpc config FILE | mpc premise FILE [OPTION...]");
                return 2;
            }
            string text = File.ReadAllText(args[1]);
            return args[0] == "config" ? config(text) : premise(text.Trim(), args.Skip(2).ToList());
        }

        static int config(string xml)
        {
            bool valid = ConfigurationReaderFactory.IsValid(xml, out List<string> warnings);
            Console.WriteLine("valid:    " + (valid ? "yes" : "no"));
            // Warnings may come back null, which prints nothing.
            foreach (var w in warnings ?? new List<string>()) Console.WriteLine("  " + w);
            var cfg = ConfigurationReaderFactory.Read(xml);
            if (cfg == null) return 1;
            Console.WriteLine("line item {0}: series {1}, model {2}, price list {3}, revision {4}", cfg.Id, cfg.SeriesId, cfg.ModelId, cfg.PriceListId, cfg.Revision);
            foreach (var cat in cfg.Categories)
            {
                Console.WriteLine("  {0}{1}", cat.Id, string.Concat(cat.Properties.Select(p => "  " + p.Id + "=" + p.Value)));
                foreach (var sel in cat.Selections)
                    Console.WriteLine("    {0} {1}{2}", sel.Option.Id, sel.Description, string.Concat(sel.Properties.Select(p => "  " + p.Id + "=" + p.Value)));
            }
            // The exit code follows schema validity, so a configuration that reads but fails
            // validation still returns 1.
            return valid ? 0 : 1;
        }

        static int premise(string text, List<string> selected)
        {
            // Each regex match becomes a token with a preset value. Operators and parentheses get
            // null. The literal true gets true, as does an option whose id after the first ':' is
            // selected; anything else gets false. For S:RED with RED selected, IndexOf gives 1 and
            // Substring(2) gives RED, so the token is true. A token without ':' gets IndexOf -1
            // and is compared whole.
            var tokens = new RegRulePremise().Matches(text).Cast<Match>()
                .Select(m => (IParseToken)new RulePremiseParseToken(m.Value,
                    RuleTokenCheck.IsOperator(m.Value) || RuleTokenCheck.IsParen(m.Value) ? (bool?)null
                    : m.Value.Equals("true", StringComparison.OrdinalIgnoreCase) || selected.Contains(m.Value.Substring(m.Value.IndexOf(':') + 1))))
                .ToList();
            try
            {
                var ast = LtrEvaluator.Evaluate(tokens);
                Console.WriteLine("premise:  " + ReprintVisitor.Reprint(ast, true));
                Console.WriteLine("selected: " + string.Join(", ", selected));
                // A null root value prints as false.
                Console.WriteLine("value:    " + (ast.Root.Value == true ? "true" : "false"));
                return 0;
            }
            catch (ParserException ex)
            {
                Console.Error.WriteLine("invalid premise: " + ex.Message);
                return 1;
            }
        }
    }
}
