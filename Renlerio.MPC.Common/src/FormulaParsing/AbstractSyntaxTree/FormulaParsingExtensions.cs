/*
 * Maps relational, additive, multiplicative and unary operator enum values to the symbols used for
 * them in formula text. Each mapping is a switch whose default throws ArgumentOutOfRangeException
 * for any value without a case, such as an integer cast to the enum type, so a new enum member
 * without a case here throws when displayed.
 */
namespace Renlerio.MPC.Common.FormulaParsing.AbstractSyntaxTree {
using System;

public static class FormulaParsingExtensions {
	public static string ToDisplayString(this RelationalOperator op) {
		switch (op) {
			case RelationalOperator.EqualTo: return "=";
			// Not-equal is shown as "<>", not "!=".
			case RelationalOperator.NotEqualTo: return "<>";
			case RelationalOperator.LessThanOrEqualTo: return "<=";
			case RelationalOperator.GreaterThanOrEqualTo: return ">=";
			case RelationalOperator.LessThan: return "<";
			case RelationalOperator.GreaterThan: return ">";
			default: throw new ArgumentOutOfRangeException(nameof(op), op, null);
		}
	}

	public static string ToDisplayString(this AdditiveOperator op) {
		switch (op) {
			case AdditiveOperator.Plus: return "+";
			case AdditiveOperator.Minus: return "-";
			default: throw new ArgumentOutOfRangeException(nameof(op), op, null);
		}
	}

	public static string ToDisplayString(this MultiplicativeOperator op) {
		switch (op) {
			case MultiplicativeOperator.Times: return "*";
			case MultiplicativeOperator.DivideBy: return "/";
			default: throw new ArgumentOutOfRangeException(nameof(op), op, null);
		}
	}

	public static string ToDisplayString(this UnaryOperator op) {
		switch (op) {
			// These are the same symbols as additive Plus and Minus, so only the enum type tells a
			// sign apart from a binary operator.
			case UnaryOperator.PositiveSign: return "+";
			case UnaryOperator.NegativeSign: return "-";
			default: throw new ArgumentOutOfRangeException(nameof(op), op, null);
		}
	}
}
}
