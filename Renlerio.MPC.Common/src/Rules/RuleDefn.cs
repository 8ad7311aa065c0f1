/*
 * Maps the three-letter rule type codes to RuleType values and to short prompt texts. Both methods
 * switch on the same twelve constants, so a new code has to be added to both switches and to the
 * constant list. Matching is exact and case-sensitive: "alw" or " ALW" falls through to the
 * default case, and so does null.
 */
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Rules
{
    public static class RuleDefn
    {
        public const string ALW = "ALW";
        public const string DEF = "DEF";
        public const string ERR = "ERR";
        public const string EXC = "EXC";
        public const string LNK = "LNK";
        public const string MSG = "MSG";
        public const string REM = "REM";
        public const string REQ = "REQ";
        public const string SLK = "SLK";
        public const string SUG = "SUG";
        public const string AMO = "AMO";
        public const string SET = "SET";
        
        /// <summary>
        /// Translates a stored type code into the RuleType enum. Any unknown code, or null, gives
        /// RuleType.Invalid rather than throwing, so callers must check for Invalid.
        /// </summary>
        public static RuleType ConvToRuleType(string type)
        {
            switch (type)
            {
                case ALW:
                    return RuleType.Allow;
                case AMO:
                    return RuleType.AtMostOne;
                case DEF:
                    return RuleType.Definition;
                case ERR:
                    return RuleType.Error;
                case EXC:
                    return RuleType.Exclude;
                case LNK:
                    return RuleType.Link;
                case MSG:
                    return RuleType.Message;
                // REM and SUG are related codes: REM gives SuggestRemove, while SUG gives
                // SuggestAdd.
                case REM:
                    return RuleType.SuggestRemove;
                case REQ:
                    return RuleType.Require;
                // SLK is the link-based form of a suggestion, and it maps to SuggestLink rather
                // than SuggestAdd.
                case SLK:
                    return RuleType.SuggestLink;
                case SUG:
                    return RuleType.SuggestAdd;
                case SET:
                    return RuleType.Set;
                default:
                    return RuleType.Invalid;
            }
        }

        /// <summary>
        /// Returns the text that describes a rule type code. It covers the same cases as
        /// ConvToRuleType.
        /// </summary>
        public static string GetRulePrompt(string type)
        {
            switch (type)
            {
                case ALW:
                    return "Allows the following";
                case AMO:
                    return "Only one of the following";
                case DEF:
                    return "Is a (Definition)";
                case ERR:
                    return "Sets the following in error";
                case EXC:
                    return "Excludes the following";
                case LNK:
                    return "Links to the following";
                case MSG:
                    return "Displays a message";
                case REM:
                    return "Suggests removing the following";
                case REQ:
                    return "Requires the following";
                case SLK:
                    return "Suggests the following (via link)";
                case SUG:
                    return "Suggests the following";
                case SET:
                    return "Sets the value of the following";
                // An unknown code gets a placeholder prompt instead of an empty string or an
                // exception.
                default:
                    return "...";
            }
        }
    }
}
