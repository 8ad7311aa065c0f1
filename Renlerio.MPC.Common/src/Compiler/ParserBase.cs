/*
 * Base for parsers that turn a token list into an Ast using the grammar given at construction.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Compiler
{
	internal abstract class ParserBase
	{
		protected readonly IGrammar _grammar;

		protected ParserBase(IGrammar grammar)
		{
			_grammar = grammar;
		}

		public abstract Ast Parse(List<Token> sentence);
	}
}
