using Renlerio.MPC.Common.BoolExprParser;

namespace Renlerio.MPC.Common.Rules
{
	/// <summary>
	/// A token of a rule premise handed to the boolean expression parser: operators and
	/// parentheses are told apart by their text, "true"/"false" are literals and every other
	/// token is an identifier (an option, category, formula or definition reference) whose value
	/// is its state in the configuration, null when it is not in it.
	/// </summary>
	public sealed class RulePremiseParseToken : IParseToken
	{
		public RulePremiseParseToken(string text, bool? value)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; }

		public bool? Value { get; }

		public bool IsInvalid { get; set; }

		public bool IsOperator => RuleTokenCheck.IsOperator(Text);

		public bool IsOperatorAnd => IsOperator && RuleTokenCheck.IsAnd(Text);

		public bool IsOperatorOr => IsOperator && RuleTokenCheck.IsOr(Text);

		public bool IsOperatorNot => IsOperator && RuleTokenCheck.IsNot(Text);

		public bool IsParenthesisOpen => RuleTokenCheck.IsOpenParen(Text);

		public bool IsParenthesisClose => RuleTokenCheck.IsCloseParen(Text);

		public bool IsParenthesis => RuleTokenCheck.IsParen(Text);

		public bool IsLiteral => RuleTokenCheck.IsLiteralBoolean(Text);

		public bool IsIdentifier => !string.IsNullOrWhiteSpace(Text) && !IsOperator && !RuleTokenCheck.IsParen(Text) && !IsLiteral;

		public override string ToString() => Text;
	}
}
