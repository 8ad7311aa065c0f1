using System.Collections.Generic;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Compiler
{
	/// <summary>
	/// Translates a category's filter formula (spreadsheet syntax: AND/OR/NOT, IF, comparisons,
	/// arithmetic, functions, "text", numbers, TRUE/FALSE and fields [CAT.PROP] or [.PROP]) into
	/// the SQL of the category's popup query. A field of a Boolean property is a condition on its
	/// own; any other field is a value.
	/// </summary>
	internal sealed class MpcTranslator : Translator
	{
		public MpcTranslator() : base(MpcTranslateContext.Instance)
		{
		}

		public string Translate(string formula, int pubSetId, string catId, IEnumerable<FilterFormulaColumnInfo> dispProps,
			TranslationPropLookup boolProps, FilterFormula.PropTypeGetter propTypeGetter, bool isAccessDb, MasterCategoryExtensionQuery extensionQuery)
		{
			using (var visitor = new MpcFilterFormulaAst.SqlTextAstVisitor(pubSetId, catId, dispProps, propTypeGetter, isAccessDb, extensionQuery))
				return Translate(formula, visitor, new BooleanFieldMarker(boolProps, catId));
		}

		/// <summary>
		/// Retypes the opening bracket of every field that names a Boolean property, so that the
		/// grammar reads that field as a condition (DCFLDB) rather than a value (DCFLD).
		/// </summary>
		private sealed class BooleanFieldMarker : PreParseWorker
		{
			private readonly TranslationPropLookup _boolProps;
			private readonly string _catId;

			public BooleanFieldMarker(TranslationPropLookup boolProps, string catId)
			{
				_boolProps = boolProps;
				_catId = catId;
			}

			public override void Process(List<Token> tokens)
			{
				for (int i = 0; i < tokens.Count; i++)
				{
					if (tokens[i].TypeName != MpcTranslateContext.LBracket) continue;
					// [CAT.PROP] or [.PROP]
					string catId = null, propId = null;
					if (i + 4 < tokens.Count && tokens[i + 1].TypeName == "name" && tokens[i + 2].TypeName == "dot" && tokens[i + 3].TypeName == "name")
					{
						catId = tokens[i + 1].Value;
						propId = tokens[i + 3].Value;
					}
					else if (i + 3 < tokens.Count && tokens[i + 1].TypeName == "dot" && tokens[i + 2].TypeName == "name")
					{
						catId = _catId;
						propId = tokens[i + 2].Value;
					}
					if (propId != null && _boolProps.IsBoolean(catId, propId))
						tokens[i] = new Token(tokens[i].Value, MpcTranslateContext.Instance.BoolFieldBracket);
				}
			}
		}
	}

	/// <summary>
	/// Token types and grammar of filter formulas. Rule ids are the ones MpcFilterFormulaAst
	/// builds its nodes from.
	/// </summary>
	internal sealed class MpcTranslateContext : ITranslateContext
	{
		public const string LBracket = "lbracket";
		public static readonly MpcTranslateContext Instance = new MpcTranslateContext();

		private readonly TokenType[] _tokenTypes;
		private readonly Cfg _grammar;

		private MpcTranslateContext()
		{
			BoolFieldBracket = new TokenType("lbracketb", @"^\[");
			// Tried in this order at the start of the remaining text.
			_tokenTypes = new[]
			{
				new TokenType("ws", @"^\s+", true),
				new TokenType("string", @"^""([^""]|"""")*"""),
				new TokenType("number", @"^(\d+(\.\d*)?|\.\d+)([eE][-+]?\d+)?"),
				new TokenType("relop", @"^(<>|<=|>=|<|>|=)"),
				new TokenType("plus", @"^\+"),
				new TokenType("minus", @"^-"),
				new TokenType("times", @"^\*"),
				new TokenType("divide", @"^/"),
				new TokenType("lparen", @"^\("),
				new TokenType("rparen", @"^\)"),
				new TokenType("comma", @"^[,;]"),
				new TokenType("dot", @"^\."),
				new TokenType(LBracket, @"^\["),
				new TokenType("rbracket", @"^\]"),
				new TokenType("boolfn", @"^(AND|OR|NOT)(?=\s*\()"),
				new TokenType("if", @"^IF(?=\s*\()"),
				new TokenType("pi", @"^PI(?=\s*\()"),
				new TokenType("true", @"^TRUE\b(\s*\(\s*\))?"),
				new TokenType("false", @"^FALSE\b(\s*\(\s*\))?"),
				new TokenType("fname", @"^[A-Z_][A-Z0-9_.]*(?=\s*\()"),
				new TokenType("name", @"^[^\s\[\]().,;""]+"),
				BoolFieldBracket,
			};

			var g = new Cfg(_tokenTypes, "S");
			g.AddRule("S", "S", "BEXPR");
			g.AddRule("BEXPR_FUNC", "BEXPR", "BOOLFUNC");
			g.AddRule("BEXPR_TRUE", "BEXPR", "TRUE");
			g.AddRule("BEXPR_FALSE", "BEXPR", "FALSE");
			g.AddRule("BEXPR_FLD", "BEXPR", "DCFLDB");
			g.AddRule("BEXPR_BRELOP", "BEXPR", "BEXPR :relop BEXPR");
			g.AddRule("BEXPR_RELOP", "BEXPR", "EXPR :relop EXPR");
			g.AddRule("BEXPR_()", "BEXPR", ":lparen BEXPR :rparen");
			g.AddRule("BOOLFUNC", "BOOLFUNC", ":boolfn :lparen BARGS :rparen");
			g.AddRule("BARGS_1", "BARGS", "BEXPR");
			g.AddRule("BARGS_N", "BARGS", "BEXPR BARGEXT");
			g.AddRule("BARGEXT_1", "BARGEXT", "BARG");
			g.AddRule("BARGEXT_N", "BARGEXT", "BARG BARGEXT");
			g.AddRule("BARG", "BARG", ":comma BEXPR");
			g.AddRule("ARGS_1", "ARGS", "EXPR");
			g.AddRule("ARGS_N", "ARGS", "EXPR ARGEXT");
			g.AddRule("ARGEXT_1", "ARGEXT", "ARG");
			g.AddRule("ARGEXT_N", "ARGEXT", "ARG ARGEXT");
			g.AddRule("ARG", "ARG", ":comma EXPR");
			g.AddRule("EXPR_ARITH", "EXPR", "AEXPR");
			g.AddRule("AEXPR_+", "AEXPR", "AEXPR :plus T");
			g.AddRule("AEXPR_-", "AEXPR", "AEXPR :minus T");
			g.AddRule("AEXPR_T", "AEXPR", "T");
			g.AddRule("T_*", "T", "T :times F");
			g.AddRule("T_/", "T", "T :divide F");
			g.AddRule("T_F", "T", "F");
			g.AddRule("F_FLD", "F", "DCFLD");
			g.AddRule("F_NUM", "F", "NUM");
			g.AddRule("F_STR", "F", "STRING");
			g.AddRule("F_FUNC", "F", "MPCFUNC");
			g.AddRule("F_IF", "F", "MPCIF");
			g.AddRule("F_PI", "F", "PI");
			g.AddRule("F_()", "F", ":lparen EXPR :rparen");
			g.AddRule("DCFLD_CAT", "DCFLD", ":lbracket :name :dot :name :rbracket");
			g.AddRule("DCFLD_NOCAT", "DCFLD", ":lbracket :dot :name :rbracket");
			g.AddRule("DCFLDB_CAT", "DCFLDB", ":lbracketb :name :dot :name :rbracket");
			g.AddRule("DCFLDB_NOCAT", "DCFLDB", ":lbracketb :dot :name :rbracket");
			g.AddRule("MPCFUNC", "MPCFUNC", ":fname :lparen ARGS :rparen");
			g.AddRule("MPCIF", "MPCIF", ":if :lparen BEXPR :comma EXPR :comma EXPR :rparen");
			g.AddRule("NUM", "NUM", ":number");
			g.AddRule("STRING", "STRING", ":string");
			g.AddRule("TRUE", "TRUE", ":true");
			g.AddRule("FALSE", "FALSE", ":false");
			g.AddRule("PI", "PI", ":pi :lparen :rparen");
			_grammar = g;
		}

		/// <summary>
		/// The opening bracket of a field naming a Boolean property (set by the translator before
		/// parsing; never matched by the scanner, which meets the plain bracket first).
		/// </summary>
		public TokenType BoolFieldBracket { get; }

		public TokenType[] GetTokenTypes() => _tokenTypes;

		public IGrammar GetBoolFormulaGrammar() => _grammar;
	}
}
