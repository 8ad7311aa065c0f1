/*
 * Parses formula text with a recursive-descent PEG grammar built on the PegCharParser combinators
 * (And, OptRepeat, Char, In, Fatal). It covers comparisons, '&' concatenation, '+'/'-', '*'/'/',
 * '^', unary signs, parentheses, literals, bracketed property references and function calls. Each
 * rule is a boolean predicate that consumes input on success. TreeAST or TreeNT records the rule's
 * match as a tree node tagged with an EDCFormula id. Operator precedence comes from the call
 * chain, where each level takes its operands from the next tighter level, and parsing starts at
 * outer_expr.
 */
using System;
using System.IO;
using Peg.Base;

namespace DCFormula
{// BEGIN namespace DCFormula

class DCFormula : PegCharParser
{// BEGIN class DCFormula




public DCFormula()
{
}

public DCFormula(String src, TextWriter FerrOut) : base(src, FerrOut)
{
}

public static EncodingClass encodingClass = EncodingClass.ascii;
public static UnicodeDetection unicodeDetection = UnicodeDetection.notApplicable;

	/// <summary>
	/// Casting an id that has no named EDCFormula member gives a digit string from ToString, such
	/// as "42". That parses as an integer, so the base name is used instead, and any exception
	/// falls back the same way.
	/// </summary>
	public override String GetRuleNameFromId(Int32 id) 
	{ 
		try
		{
			EDCFormula rulenum = (EDCFormula) id;
			String name = rulenum.ToString();
			Int32 nameNum = 0;
			if(Int32.TryParse(name, out nameNum))
			{
				return base.GetRuleNameFromId(id);
			}
			else
			{
				return name;
			}
		}
		catch(Exception ex)
		{
			return base.GetRuleNameFromId(id);
		}
	}

	/// <summary>
	/// Reports the static settings, which all instances share.
	/// </summary>
	public override void GetProperties(out EncodingClass encoding, out UnicodeDetection detection)
	{
		encoding	= encodingClass;
		detection	= unicodeDetection;
	}


#region Rules
	/// <summary>
	/// Not(Any()) succeeds only at end of input, so text left after a complete expression is
	/// reported through Fatal.
	/// </summary>
	public bool outer_expr()
	{
		return TreeNT((Int32)EDCFormula.outer_expr, ()=>
		And(()=>S() &&
			expr() &&
			(Not(()=>Any()) || Fatal("passed end of expression"))));
	}

	public bool expr()
	{
		return TreeAST((Int32)EDCFormula.expr, ()=> relational_expr());
	}

	/// <summary>
	/// Once an operator has matched, a missing operand is fatal instead of backtracking. No S()
	/// runs before an operator, because operands already consume their trailing whitespace.
	/// </summary>
	public bool relational_expr()
	{
		return TreeAST((Int32)EDCFormula.relational_expr, ()=> 
		And(()=>rel_operand() &&
			OptRepeat(()=>And(()=>rel_op() &&
				               S () &&
							   (rel_operand () || Fatal ("<<rel_operand>> expected"))))));
	}

	/// <summary>
	/// The two-character forms must come before '&lt;' and '&gt;'. Otherwise "&lt;=" would match
	/// '&lt;' and leave '=' unconsumed.
	/// </summary>
	public bool rel_op()
	{
		return TreeAST((Int32)EDCFormula.rel_op, ()=>
			Char('=') ||
			Char('<','>') ||
			Char('<','=') ||
			Char('>','=') ||
			Char('<') ||
			Char('>'));
	}

	public bool rel_operand()
	{
		return TreeAST((Int32)EDCFormula.rel_operand, ()=> concatenation_expr());
	}

	public bool concatenation_expr()
	{
		return TreeAST((Int32)EDCFormula.concatenation_expr, ()=> 
			And(()=>concat_operand() &&
				OptRepeat(()=>And(()=>concat_op() &&
					               S () &&
								   (concat_operand () || Fatal ("<<concat_operand>> expected"))))));
	}

	public bool concat_op()
	{
		return Char('&');		
	}

	public bool concat_operand()
	{
		return TreeAST((Int32)EDCFormula.concat_operand, ()=> additive_expr());
	}

	public bool additive_expr()
	{
		return TreeAST((Int32)EDCFormula.additive_expr, ()=> 
		And(()=> term() &&
			OptRepeat(()=>And(()=>add_op() &&
				               S() &&
							   (term() || Fatal("<<term>> expected"))))));
	}

	public bool add_op()
	{
		return TreeAST((Int32)EDCFormula.add_op, ()=> Char('+') || Char('-'));
	}

	public bool term()
	{
		return TreeAST((Int32)EDCFormula.term, ()=> multiplicative_expr());
	}

	public bool multiplicative_expr()
	{
		return TreeAST((Int32)EDCFormula.multiplicative_expr, ()=> 
		And(()=>factor1() &&
		OptRepeat(()=>And(()=>mul_op() &&
						   S() &&
						   (factor1() || Fatal("<<factor1>> expected"))))));
	}

	public bool mul_op()
	{
		return TreeAST((Int32)EDCFormula.mul_op, ()=> Char('*') || Char('/'));
	}


	/// <summary>
	/// Adds no tree node of its own, and neither does factor2.
	/// </summary>
	public bool factor1()
	{
		return exponent_expr();
	}

	/// <summary>
	/// "2^3^2" is matched as one flat repetition of operands and operators, not as nested rules.
	/// </summary>
	public bool exponent_expr()
	{
		return TreeAST((Int32)EDCFormula.exponent_expr, ()=>
		       And(()=>factor2() &&
		       OptRepeat(()=>And(()=>exp_op() &&
							      S() &&
								  (factor2() || Fatal("<<factor2>> expected"))))));
	}

	public bool exp_op()
	{
		return TreeAST((Int32)EDCFormula.exp_op, ()=> Char('^'));
	}

	public bool factor2()
	{
		return contained_value();
	}

	/// <summary>
	/// Order matters: parentheses first, then unary signs. Literals and property references go
	/// before function_call.
	/// </summary>
	public bool contained_value()
	{
		return parenthesized_expr() || 
			   unary_expr() ||
			   leaf_value() ||
			   function_call();
	}

	public bool parenthesized_expr()
	{
		return TreeAST((Int32)EDCFormula.parenthesized_expr, ()=>
			And(()=>Char('(') &&
				S() &&
				expr() &&
				(Char(')') || Fatal ("<<')'>> expected")) &&
				S()));
				
	}

	/// <summary>
	/// The operand is a contained_value, not a binary expression. So in "-2^2" the sign binds to 2
	/// alone, giving (-2) as the first factor2 of the exponent chain.
	/// </summary>
	public bool unary_expr()
	{
		return TreeAST((Int32)EDCFormula.unary_expr, ()=>
			And(()=>unary_op () && 
				S () &&
				contained_value ()));
	}

	public bool unary_op()
	{
		return TreeAST((Int32)EDCFormula.unary_op, ()=> Char('+') || Char('-'));
	}

	public bool leaf_value()
	{
		return TreeAST((Int32)EDCFormula.leaf_value, ()=>
			And(()=>(literal() || identifier()) &&
			        S()));
	}
	
	/// <summary>
	/// A missing '(' is a plain failure, not Fatal, so other alternatives can still be tried.
	/// </summary>
	public bool function_call()
	{
		return TreeNT((Int32)EDCFormula.function_call, ()=>
		 And(()=>  function_name() &&
		           S() &&
				   Char('(') &&
				   S() &&
				   Option(()=>arg_list()) &&
				  (Char(')') || Fatal("<<')'>> expected")) &&
				   S()));
	}

	public bool function_name()
	{
		return TreeNT((Int32)EDCFormula.function_name, ()=> 
		And(()=>(In('A','Z', 'a', 'z') || OneOf ("_")) &&
			OptRepeat(()=>In('A','Z', 'a', 'z', '0', '9') || OneOf ("_"))));
	}

	/// <summary>
	/// arg always succeeds because it falls back to empty_arg. For "f(,1,)" this yields an empty
	/// argument, then 1, then another empty argument.
	/// </summary>
	public bool arg_list()
	{
		return TreeNT((Int32)EDCFormula.arg_list, ()=> 
		And(()=>Option(()=>arg()) &&
		       OptRepeat(()=>And(()=>Char(',') &&
			                   S() &&
							   Option(()=>arg()))))); 
	}

	public bool arg()
	{
		return TreeAST((Int32)EDCFormula.arg, ()=> expr()	|| 
												   empty_arg()); 	
	}

	/// <summary>
	/// Consumes nothing; it marks an omitted argument with a node.
	/// </summary>
	public bool empty_arg()
	{
		return TreeNT((Int32)EDCFormula.empty_arg, ()=> true);
	}


	/// <summary>
	/// floating_literal is tried before integer_literal. B() accepts '.' after digits, so
	/// integer_literal would match "1" in "1.5" and leave ".5".
	/// </summary>
	public bool literal()
	{
		return TreeAST((Int32)EDCFormula.literal, ()=>
			boolean_literal() ||
			floating_literal() ||
			integer_literal ()||
			string_literal ());
	}

	/// <summary>
	/// B() rejects a following letter, digit or underscore, so "truex" is not read as true;
	/// matching is case-insensitive.
	/// </summary>
	public bool boolean_literal()
	{
		return TreeAST((Int32)EDCFormula.boolean_literal, ()=> 
			And(()=>IChar ('t','r','u','e') && B()) || 
			And(()=>IChar ('f','a','l','s','e') && B()));
	}

	public bool string_literal()
	{
		return TreeAST((Int32)EDCFormula.string_literal, ()=> 
			And(()=>Char('\"') && 
					Option (()=>string_literal_chars ()) && 
					(Char ('\"') || Fatal ("<<'\"'>> expected"))));
	}

	public bool string_literal_chars()
	{
		return PlusRepeat(()=>string_literal_char());
	}


	/// <summary>
	/// The single character is tried first, but it never accepts a quote. So in "a""b" the doubled
	/// quote is taken as an escape, while a lone quote ends the characters.
	/// </summary>
	public bool string_literal_char()
	{
		return single_string_literal_char() ||
			   quote_escape_sequence();
	}

	public bool single_string_literal_char()
	{
		return NotOneOf ("\"");
	}

	public bool quote_escape_sequence()
	{
		return Char ('\"', '\"');
	}

	public bool integer_literal()
	{
		return TreeAST((Int32)EDCFormula.integer_literal, ()=> 
			And(()=>decimal_digits() && B()));
	}

	/// <summary>
	/// Accepts forms such as "1e5", "1.", ".5" and "1.5e-3". Digits followed by neither part fail
	/// here and fall through to integer_literal.
	/// </summary>
	public bool floating_literal()
	{
		return TreeAST((Int32)EDCFormula.floating_literal, ()=> 
			And(()=>decimal_digits() &&
					(exponent_part() || fraction())) || fraction());
	}

	public bool fraction()
	{
		return And(()=>Char('.') &&
			           Option (()=>decimal_digits()) &&
					   Option (()=>exponent_part()));
	}

	public bool exponent_part()
	{
		return And(()=>OneOf ("eE") &&
					   Option (()=>OneOf ("+-")) &&
			           decimal_digits());
	}

	public bool decimal_digits()
	{
		return PlusRepeat (()=>decimal_digit());
	}

	public bool decimal_digit()
	{
		return In ('0', '9');
	}

	public bool identifier()
	{
		return TreeAST((Int32)EDCFormula.identifier, ()=> property_ref ());
	}

	/// <summary>
	/// Matches "[cat.prop]", or "[.prop]" with the category omitted. Whitespace is allowed after
	/// '[' and before ']' but not around '.'. Only the category may contain hyphens.
	/// </summary>
	public bool property_ref()
	{
		return TreeNT((Int32)EDCFormula.property_ref, ()=>
			And(()=>Char('[') &&
					S() &&
			        Option(()=>catid ()) &&
					Char('.') && 
					propid () && 
					S () &&
					(Char(']') || Fatal("<<']'>> expected"))));
	}

	public bool catid()
	{
		return TreeNT ((Int32)EDCFormula.catid, ()=> dc_id_withhyphen());
	}

	public bool propid()
	{
		return TreeNT ((Int32)EDCFormula.propid, ()=> dc_id ());
	}

	public bool dc_id()
	{
		return PlusRepeat (()=>In('A','Z', 'a', 'z', '0', '9') || OneOf("_"));
	}

	public bool dc_id_withhyphen()
	{
		return PlusRepeat (()=>In('A','Z', 'a', 'z', '0', '9') || OneOf("_-"));
	}

	/// <summary>
	/// Skips spaces, CR, LF, vertical tab and tab. It matches zero or more, so it always succeeds.
	/// </summary>
	public bool S()
	{
		return OptRepeat (()=>OneOf (" \r\n\u000b\t"));
	}

	/// <summary>
	/// A lookahead that consumes nothing; it ends a word at a character that cannot continue it.
	/// </summary>
	public bool B()
	{
		return Not (()=>In('A','Z', 'a', 'z', '0', '9') || OneOf("_"));
	}
#endregion
}	// END class DCFormula
}	// END namespace DCFormula
