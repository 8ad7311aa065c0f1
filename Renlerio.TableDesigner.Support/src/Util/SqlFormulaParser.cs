/*
 * Converts between a dynamic-query formula string and its parts. Parse runs a regex taken from the
 * resources over the formula and fills the properties and the two parameter lists, which then hold
 * until the next successful Parse, SetConnection or SetRawSqlQuery call. The static Build goes the
 * other way, writing a call whose substitution count and argument order match how Parse splits its
 * captures. The static Enum methods scan text for positional @N and {N} references and for
 * bracketed cpq, list and lookup tokens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Properties;

namespace Renlerio.TableDesigner.Support.Util
{
    /// <summary>
    ///     Parses SQL formula text into its constituent values
    /// </summary>
    public sealed class SqlFormulaParser
    {
        /// <summary>
        /// The pattern text lives in the resources; Parse relies on it defining the named groups
        /// VOLATILE, CONDITION, GUID, FORMULAREF, SQL, DEFAULTVAL, ERRORVAL, SUBSTPARAMS and PARAM,
        /// and ExplicitCapture stops unnamed groups from capturing.
        /// </summary>
        private readonly Regex _regexFormula =
            new Regex(Resources.DynamicQuery_Sql_Formula_Regex, RegexOptions.IgnoreCase | RegexOptions.Multiline |
                                                                RegexOptions.ExplicitCapture | RegexOptions.Singleline |
                                                                RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Cleared by Parse on each match, so they hold only the last parsed formula's parameters.
        /// </summary>
        private readonly List<string> _sqlParams = new List<string>();
        private readonly List<string> _substParams = new List<string>();

        /// <summary>
        /// Stands in for any empty PARAM capture in Parse and for any gap or unsourced parameter in
        /// Build, so argument positions never shift.
        /// </summary>
        public const string MissingParameterValue = "\"\"";

        public string Condition { get; private set; }
        public Guid ConnectionId { get; private set; }
        public string QueryText { get; private set; }
        public bool IsVolatile { get; private set; }
        public string DefaultValue { get; private set; }
        public string ErrorValue { get; private set; }

        public IEnumerable<string> SubstParameterSourceValues
        {
            get { return _substParams; }
        }

        public IEnumerable<string> SqlParameterSourceValues
        {
            get { return _sqlParams; }
        }

        /// <summary>
        /// Returns false when formulaText is null, empty or does not match; in that case every
        /// property and both lists keep their previous values.
        /// </summary>
        public bool Parse(string formulaText, string queryText)
        {
            var success = false;

            if (!string.IsNullOrEmpty(formulaText))
            {
                var match = _regexFormula.Match(formulaText);
                if (match.Success)
                {
                    IsVolatile = match.Groups["VOLATILE"].Success;
                    Condition = match.Groups["CONDITION"].Success ? match.Groups["CONDITION"].Value : string.Empty;
                    // new Guid throws FormatException if the GUID group is not a valid GUID, and
                    // int.Parse below throws if SUBSTPARAMS holds no digits.
                    ConnectionId = new Guid(match.Groups["GUID"].Value);
                    // The queryText argument wins when FORMULAREF matched or when it is non-empty;
                    // otherwise the inline SQL is used, with each backslash-escaped quote turned
                    // back into a plain quote.
                    QueryText = match.Groups["FORMULAREF"].Success || !string.IsNullOrEmpty(queryText)
                        ? queryText
                        : match.Groups["SQL"].Value.Replace("\\\"", "\"");
                    DefaultValue = match.Groups["DEFAULTVAL"].Value;
                    ErrorValue = match.Groups["ERRORVAL"].Value;
                    var substParamCount = int.Parse(match.Groups["SUBSTPARAMS"].Value);
                    var paramCollection = match.Groups["PARAM"].Captures;
                    _substParams.Clear();
                    _sqlParams.Clear();

                    var index = 0;
                    foreach (Capture param in paramCollection)
                    {
                        var paramValue = param.Value;
                        if (paramValue.Length == 0)
                            paramValue = MissingParameterValue;

                        // The first substParamCount captures are substitution values and the rest
                        // are SQL values; for example, a count of 2 with captures A, B, C gives
                        // [A, B] and [C].
                        if (index < substParamCount)
                            _substParams.Add(paramValue);
                        else
                            _sqlParams.Add(paramValue);

                        ++index;
                    }

                    success = true;
                }
            }

            return success;
        }

        public bool SetConnection(string connectionId)
        {
            // Throws FormatException for text that is not a GUID; otherwise the method always
            // returns true.
            ConnectionId = new Guid(connectionId);
            QueryText = QueryText;
            return true;
        }

        public void SetRawSqlQuery(string sqlQueryText)
        {
            QueryText = sqlQueryText;
        }

        #region Input Param Parsing

        private static readonly Regex _regexInputParams =
            new Regex(@"(?<!\w)@(?'SQLVALUE'\d|[1-2]\d?)(?!\w)|\{(?'SUBSTVALUE'\d|[1-2]\d?)(:[^\}]+)?\}",
                RegexOptions.ExplicitCapture);

        public static IEnumerable<FormulaInputParamInfo> EnumInputParameters(string formulaText)
        {
            var matches = _regexInputParams.Matches(formulaText);
            foreach (Match inputMatch in matches)
                for (var group = 1; group < inputMatch.Groups.Count; group++)
                {
                    // Under ExplicitCapture only the named groups are numbered, SQLVALUE as 1 and
                    // SUBSTVALUE as 2; so the text @3 {0:x} yields SqlParameter 3 followed by
                    // SubstitutedValue 0.
                    var substGroup = inputMatch.Groups[group];
                    if (substGroup.Success)
                        yield return
                            new FormulaInputParamInfo(
                                2 == group
                                    ? InputParameterType.SubstitutedValue
                                    : InputParameterType.SqlParameter, int.Parse(substGroup.Value));
                }
        }

        /// <summary>
        /// The cpq: prefix is optional, so a bare {[Name]} counts as CPQ, while list: and lookup:
        /// are required; the lazy .*? ends each name at the first closing bracket.
        /// </summary>
        private static readonly Regex _regexTokenInputParams =
            new Regex(@"(?'CPQ'\{\s*((cpq):)?\[(.*?)\]\s*})|(?'LIST'\{\s*((list):)\[(.*?)\]\s*})|(?'LOOKUP'\{\s*((lookup):)\[(.*?)\]\s*})",
                RegexOptions.ExplicitCapture);

        public static IEnumerable<FormulaInputParamInfo_Token> EnumInputTokenParameters(string queryText)
        {
            var inputMatches = _regexTokenInputParams.Matches(queryText);
            // Ordinal is the match's position in the text, not a number read from it; only one
            // alternative can succeed per match, so each match yields exactly one token.
            for (var index = 0; index < inputMatches.Count; index++)
            {
                var match = inputMatches[index];
                for (var group = 1; group < match.Groups.Count; group++)
                {
                    var tokenGroup = match.Groups[group];
                    if (tokenGroup.Success)
                    {
                        // For {list:[Colour]} the display name is LIST: [Colour], because the
                        // brackets are kept.
                        var trimmedName = getTrimmedName(tokenGroup.Value);
                        yield return
                            new FormulaInputParamInfo_Token(index, tokenGroup.Value,
                                tokenGroup.Name + ": " + trimmedName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first bracketed run with its brackets, or an empty string when there is
        /// none.
        /// </summary>
        public static string getTrimmedName(string val)
        {
            string ret_val = string.Empty;
            Regex r = new Regex(@"\[(.*?)\]");
            Match m = r.Match(val);
            if (m.Success)
            {
                ret_val = m.Value;
            }
            return ret_val;
        }

        #endregion

        #region Query === Text

        /// <summary>
        ///  Builds the Cell function for the Params passed in, then returns the result.
        /// </summary>
        /// <param name="formulaName"></param>
        /// <param name="tableType"></param>
        /// <param name="querySql"></param>
        /// <param name="inputSubstParameters"></param>
        /// <param name="inputSqlParameters"></param>
        /// <param name="props"></param>
        /// <returns></returns>
        public static string Build(string formulaName, ConfigTableType tableType, string querySql, 
            DynamicQueryInputParameterCollection inputSubstParameters,
            DynamicQueryInputParameterCollection inputSqlParameters, DynamicQueryProperties props)
        {
            // For these table types querySql is returned unchanged and no other argument is read.
            switch (tableType)
            {
                case ConfigTableType.ExtensionQuery:
                case ConfigTableType.OptionQuery:
                case ConfigTableType.InboundPropQuery:
                    return querySql;
            }


            // Produces Function(condition, "connection", "name", count, substitution values, SQL
            // values, default, error); the condition appears only when props.IsConditional is set,
            // and the default and error values only for Query tables.
            var sb = new StringBuilder();

            // function and input param keywords
            sb.Append(props.BuildFunctionName());
            sb.Append("(");
            if (props.IsConditional)
            {
                sb.Append(props.Condition);
                sb.Append(", ");
            }

            sb.Append("\"");
            sb.Append(props.Connection.ConnectionId.ToString());
            sb.Append("\", ");
            sb.Append("\"");
            sb.Append(formulaName);
            sb.Append("\", ");

            // append the num of substituted values (assumes sequential entry i.e. 0,1,2)
            sb.Append(Math.Max(0, inputSubstParameters.GetMaxValue() + 1));

            // substituted values
            foreach (var p in inputSubstParameters.EnumParams(includeGaps: true))
            {
                sb.Append(", ");
                // includeGaps keeps missing ordinals in sequence, and each unsourced entry becomes
                // MissingParameterValue, so every position equals its ordinal and Parse can split
                // the arguments by the count.
                sb.Append(p.Source == null ? MissingParameterValue : p.Source.GetFormulaText());
            }

            // sql parameter values
            foreach (var p in inputSqlParameters.EnumParams(includeGaps: true))
            {
                sb.Append(", ");
                sb.Append(p.Source == null ? MissingParameterValue : p.Source.GetFormulaText());
            }

            // This tests props.TableType, not the tableType argument.
            if (ConfigTableType.Query == props.TableType) //append the defaults return type for all queries
            {
                switch (props.DataType)
                {
                    // Boolean and Number values are written bare, so default 0 and error -1 give ,
                    // 0, -1; Text and every other type are quoted instead, giving , "0", "-1".
                    case FormulaType.Boolean:
                    case FormulaType.Number:
                        sb.Append(", ");
                        sb.Append(props.DefaultValue);
                        sb.Append(", ");
                        sb.Append(props.ErrorValue);
                        break;
                    case FormulaType.Text:
                    default:
                        sb.Append(", \"");
                        sb.Append(props.DefaultValue);
                        sb.Append("\", \"");
                        sb.Append(props.ErrorValue);
                        sb.Append("\"");
                        break;
                }
            }

            // and close 
            sb.Append(")");

            return sb.ToString();
        }

        #endregion
    }

    #region Input Param Helpers

    /// <summary>
    /// Describes one input parameter by its kind and ordinal, both fixed at construction.
    /// </summary>
    public class FormulaInputParamInfo
    {
        public FormulaInputParamInfo(InputParameterType type, int ordinal)
        {
            this.Type = type;
            this.Ordinal = ordinal;
        }

        public InputParameterType Type { get; }
        public int Ordinal { get; }
    }

    [DebuggerDisplay("{Ordinal}: {Name} ({TypeName})")]
    public class FormulaInputParamInfo_Method : FormulaInputParamInfo
    {
        public string Name { get; }
        public string TypeName { get; }
        public string FullTypeName { get; }

        public FormulaInputParamInfo_Method(int ordinal, string name, string typeName, string fullTypeName) : base(
            InputParameterType.MethodParam, ordinal)
        {
            this.Name = name;
            this.TypeName = typeName;
            this.FullTypeName = fullTypeName;
        }
    }

    /// <summary>
    /// Token holds the full matched text; in EnumInputTokenParameters, Ordinal is the match index.
    /// </summary>
    [DebuggerDisplay("{Ordinal}: {Token}")]
    public class FormulaInputParamInfo_Token : FormulaInputParamInfo
    {
        public FormulaInputParamInfo_Token(int ordinal, string token, string displayName) : base(
            InputParameterType.Token, ordinal)
        {
            this.Token = token;
            this.DisplayName = displayName;
        }

        public string Token { get; }
        public string DisplayName { get; }
    }

    #endregion
}
