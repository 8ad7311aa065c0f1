using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Compiler
{
	/// <summary>
	/// Bottom-up (left-corner) chart parser over a context-free grammar: every token is a complete
	/// constituent of its token type; a complete constituent of symbol X starts an edge for each
	/// rule whose right side begins with X, and extends every edge waiting for X where it starts.
	/// Left-recursive rules are fine; of several parses of the same span the first one found is
	/// kept. The parse of the start symbol over all tokens becomes an <see cref="MpcFilterFormulaAst"/>.
	/// </summary>
	internal sealed class ChartParser : ParserBase, IDisposable
	{
		public ChartParser(IGrammar grammar) : base(grammar)
		{
		}

		public override Ast Parse(List<Token> sentence)
		{
			var chart = new Chart(_grammar, sentence.Count);
			for (int i = 0; i < sentence.Count; i++)
				chart.Add(new Edge(null, _grammar.GetTermSymbol(sentence[i].TypeName), i, i + 1, sentence[i]));
			chart.Run();

			var startRules = _grammar.GetStartRules();
			var root = chart.Complete(_grammar.StartSymbol, 0, sentence.Count).FirstOrDefault(e => startRules.Contains(e.Rule));
			if (root == null)
				throw new ApplicationException(string.Format("The formula \"{0}\" does not match the grammar.", string.Join(" ", sentence.Select(t => t.Value))));
			return new MpcFilterFormulaAst(root);
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// A constituent: complete when Dot has reached the end of the rule's right side (a token
		/// is complete with no rule). Children are the complete constituents matched so far.
		/// </summary>
		private sealed class Edge : IParseTreeNode
		{
			public Edge(CfgRule rule, CfgSymbol symbol, int start, int end, Token token = null, Edge[] children = null)
			{
				Rule = rule;
				Symbol = symbol;
				Start = start;
				End = end;
				Token = token;
				Children = children ?? new Edge[0];
			}

			public CfgRule Rule { get; }
			public CfgSymbol Symbol { get; }
			public int Start { get; }
			public int End { get; }
			public Token Token { get; }
			public Edge[] Children { get; }
			public int Dot => Children.Length;
			public bool IsComplete => Rule == null || Dot == Rule.RhsLength;
			public CfgSymbol Next => IsComplete ? null : Rule.GetRhs(Dot);

			public Edge Extend(Edge child) => new Edge(Rule, Symbol, Start, child.End, null, Children.Concat(new[] { child }).ToArray());

			/// <summary>The token text, or for a rule the text of its tokens.</summary>
			public string Value => Token != null ? Token.Value : string.Concat(Children.Select(c => c.Value));

			public string NodeType => Symbol.Value;

			/// <summary>The rule id, or for a token its token type.</summary>
			public string Id => Rule != null ? Rule.RuleId : Symbol.Value;

			public IParseTreeNode GetChild(int index) => Children[index];

			public string Key => (Rule?.RuleId ?? "'" + Symbol.Value) + "|" + Dot + "|" + Start + "|" + End;
		}

		private sealed class Chart
		{
			private readonly IGrammar _grammar;
			private readonly HashSet<string> _seen = new HashSet<string>();
			private readonly Queue<Edge> _agenda = new Queue<Edge>();
			private readonly List<Edge>[] _completeByStart;
			private readonly List<Edge>[] _activeByEnd;

			public Chart(IGrammar grammar, int length)
			{
				_grammar = grammar;
				_completeByStart = Enumerable.Range(0, length + 1).Select(i => new List<Edge>()).ToArray();
				_activeByEnd = Enumerable.Range(0, length + 1).Select(i => new List<Edge>()).ToArray();
			}

			public void Add(Edge edge)
			{
				if (_seen.Add(edge.Key)) _agenda.Enqueue(edge);
			}

			public IEnumerable<Edge> Complete(CfgSymbol symbol, int start, int end) =>
				_completeByStart[start].Where(e => e.End == end && e.Symbol.Equals(symbol));

			public void Run()
			{
				while (_agenda.Count > 0)
				{
					var edge = _agenda.Dequeue();
					if (edge.IsComplete)
					{
						_completeByStart[edge.Start].Add(edge);
						foreach (var rule in _grammar.GetRulesStartingWith(edge.Symbol))
							Add(new Edge(rule, rule.Lhs, edge.Start, edge.Start).Extend(edge));
						foreach (var active in _activeByEnd[edge.Start].Where(a => a.Next.Equals(edge.Symbol)).ToList())
							Add(active.Extend(edge));
					}
					else
					{
						_activeByEnd[edge.End].Add(edge);
						foreach (var complete in _completeByStart[edge.End].Where(c => c.Symbol.Equals(edge.Next)).ToList())
							Add(edge.Extend(complete));
					}
				}
			}
		}
	}
}
