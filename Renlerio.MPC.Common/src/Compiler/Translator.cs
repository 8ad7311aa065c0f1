/*
 * Translates formula text in four steps. The context's token types scan the text into tokens, and
 * a pre-parse worker then processes that token list. A chart parser builds an Ast from it using
 * the context's boolean formula grammar, and the supplied string visitor walks the Ast root to
 * produce the returned text. Tokens carry their TokenType, and that TokenType decides whether the
 * scanner keeps or drops the match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Compiler
{
	internal class Translator: IDisposable
	{
		protected readonly ITranslateContext _context;

		public Translator(ITranslateContext context)
		{
			_context = context;
		}

		public virtual string Translate(string text, MpcFilterFormulaAst.AstStringVisitor translateVisitor, PreParseWorker preParseWorker)
		{
			List<Token> tokens;
			using(var scanner = new Scanner(_context.GetTokenTypes()))
				tokens = scanner.Scan(text);

			// Runs after scanning and before parsing, so the worker may alter the token list the
			// parser sees.
			preParseWorker.Process(tokens);

			Ast ast;
			using(var parser = new ChartParser(_context.GetBoolFormulaGrammar()))
				ast = parser.Parse(tokens);

			ast.Accept(translateVisitor);
			return translateVisitor.GetText();
		}

		public virtual void Dispose()
		{ }

		internal abstract class PreParseWorker
		{
			public abstract void Process(List<Token> tokens);
		}

		internal class Scanner: IDisposable
		{
			private readonly TokenType[] _tokenTypes;

			public Scanner(TokenType[] tokenTypes)
			{
				_tokenTypes = tokenTypes;
			}

			public List<Token> Scan(string text)
			{
				var tokenList = new List<Token>();
				var inStr = text;
				// Each pass consumes one match from the front of the remaining text until nothing
				// is left.
				while(inStr.Length > 0)
				{
					var foundIt = false;
					var i = 0;
					// Token types are tried in array order and the first that matches wins, so
					// earlier types take precedence over later ones.
					while(!foundIt && (i < _tokenTypes.Length))
					{
						var curTokenType = _tokenTypes[i];
						var matcher = curTokenType.PerformMatch(inStr);
						foundIt = matcher.Success;
						if(foundIt)
						{
							if(!curTokenType.Ignore)
							{
								tokenList.Add(new Token(matcher.Value, curTokenType));
							}
							// Match is not anchored, so everything up to the end of the match is
							// dropped, including any characters before matcher.Index.
							inStr = inStr.Substring(matcher.Index + matcher.Length);
						}
						else
						{
							i++;
						}
					}
					if(!foundIt)
					{
						// Thrown when no token type matches anywhere in the remaining text, and
						// the message quotes that text.
						throw new ApplicationException(string.Format("Failed to scan formula ending \"{0}\".", inStr));
					}
				}
				return tokenList;
			}
			public void Dispose()
			{ }
		}
	}

	internal abstract class Ast
	{
		public AstNode Root { get; protected set; }

		internal string Accept(MpcFilterFormulaAst.AstStringVisitor v)
		{
			return Root.Accept(v);
		}

		internal abstract class AstNode
		{
			internal abstract string Accept(MpcFilterFormulaAst.AstStringVisitor v);
		}

		public delegate AstNode AstNodeMaker(IParseTreeNode parseTreeNode);
	}

	internal sealed class TokenType
	{
		// Use Singleline mode to enable newlines to match
		// any character which is important for comment stripping
		private const RegexOptions _regexOptions = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		private readonly Regex _regex;
		public string Name { get; private set; }
		public bool Ignore { get; private set; }

		public TokenType(string name, string regexStr): this(name, regexStr, false) { }

		public TokenType(string name, string regexStr, bool ignore)
		{
			this.Name = name;
			this.Ignore = ignore;
			_regex = new Regex(regexStr, _regexOptions);
		}

		public Match PerformMatch(string input) { return _regex.Match(input); }
	}

	internal sealed class Token
	{
		public TokenType Type { get; private set; }
		public string Value { get; private set; }
		public string TypeName { get { return Type.Name; } }

		public Token(string value, TokenType type)
		{
			Value = value;
			Type = type;
		}
		/// <summary>
		/// For example, a token of type NUM with value 12 prints as NUM("12").
		/// </summary>
		public override string ToString() { return string.Format("{0}(\"{1}\")", TypeName, Value); }
	}
}
