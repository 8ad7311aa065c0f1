namespace Renlerio.TableDesigner.Support.Util
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	using Renlerio.Common.Xml;
	using Renlerio.TableDesigner.Support.Model;
	using Renlerio.TableDesigner.Support.Properties;
	using System.Xml.Linq;
using Renlerio.Core.Utility.Xml;

	/// <summary>
	/// Provides parsing of a Dynamics CRM formula
	/// </summary>
	/// <remarks>This class is NOT thread safe.</remarks>
	public sealed class CrmFormulaParser
	{
		/// <summary>
		/// The value used to represent a missing input parameter
		/// </summary>
		/// <remarks>This is an error value meaning the XML that was passed in to the CrmFormulaParser.Build method didn't include a value for one of the parameter indexes</remarks>
		public const string MissingParameterValue = "\"\"";

		#region Regexes

		/// <summary>
		/// Compiled expression that parses `crmXQuery' formulas
		/// </summary>
		private readonly Regex _regexFormula =
			new Regex(Resources.DynamicQuery_Crm_Formula_Regex, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

		#endregion

		#region Properties

		/// <summary>
		/// The optional condition, which if false means QueryText should not be executed
		/// </summary>
		public string Condition { get; private set; }
		/// <summary>
		/// The GUID for the connection
		/// </summary>
		public Guid ConnectionId { get; private set; }
		/// <summary>
		/// The inline query text
		/// </summary>
		/// <remarks>If the query was not specified inline, this property's value is an empty string</remarks>
		public string QueryText { get; private set; }
		/// <summary>
		/// What CRM flavor query it is: Fetch, nQuery, Tsql or Psql
		/// </summary>
		public string QueryType { get; private set; }
		/// <summary>
		/// Indicates whether the query is volatile, which means it should not be cached
		/// </summary>
		public bool IsVolatile { get; private set; }
		/// <summary>
		/// The XML describing the query attributes
		/// </summary>
		public XElement AttributeXml { get; private set; }
		/// <summary>
		/// The default value to return of no value could be returned
		/// </summary>
		public string DefaultValue { get; private set; }
		/// <summary>
		/// The default value to return if an error occurred while assembling the return value
		/// </summary>
		public string ErrorValue { get; private set; }
		/// <summary>
		/// The source values (formula params) that are used to fill in the substitutions in the query text
		/// </summary>
		public IEnumerable<String> SubstParameterSourceValues { get { return _substParams; } }

		#endregion

		#region Fields

		/// <summary>
		/// Parse clears this list on each match, so it holds only the last parsed formula's
		/// parameters.
		/// </summary>
		private readonly List<String> _substParams = new List<String>();

		#endregion

		#region Members

		/// <summary>
		/// Parses a Crm formula as string into component parts: text/XML (quoted or not), NQuery flag, GUID, attribute names and aliases, and parameters
		/// </summary>
		/// <param name="formulaText">The formula string to be parsed. It has to start with `crmQuery(' for this parser.</param>
		/// <param name="queryText">When query is stored as artifact FormulaText, it will be missing in the formula, so the actual value needs to be passed in this param.</param>
		/// <remarks>If there's a problem with the formula, all public properties will be their default value</remarks>
		/// <returns>True if the formula was parsed successfully, False if `formulaText' could not be parsed</returns>
		public bool Parse(string formulaText, string queryText)
		{
			// A null, empty or non-matching formula leaves all properties unchanged and returns
			// false.
			var retVal = false;
			if (!String.IsNullOrEmpty(formulaText))
			{
				var match = _regexFormula.Match(formulaText);
				if (match.Success)
				{
					IsVolatile = match.Groups["VOLATILE"].Success;
					Condition = match.Groups["CONDITION"].Success ? match.Groups["CONDITION"].Value : String.Empty;
					// GUID is assumed present and well formed whenever the pattern matches; a
					// malformed value throws FormatException instead of returning false.
					ConnectionId = new Guid(match.Groups["GUID"].Value);
					QueryType = match.Groups["TYPE"].Value;
					// If the query is referenced or passed in, ignore any parsed QueryText.
					QueryText = (match.Groups["FORMULAREF"].Success || !String.IsNullOrEmpty(queryText)) ? queryText : XmlCommon.XmlDecode(match.Groups["QUERY"].Value.Replace("\\\"", "\""));

					var attribs = (match.Groups["ATTRIBS"].Success ? XmlCommon.XmlDecode(match.Groups["ATTRIBS"].Value) : String.Empty);
					// An absent or empty attribute block leaves AttributeXml null rather than an
					// empty element; callers must check for null.
					AttributeXml = (attribs.Length > 0 ? XElement.Parse(attribs) : null);
					DefaultValue = match.Groups["DEFAULTVAL"].Value;
					ErrorValue = match.Groups["ERRORVAL"].Value;
					_substParams.Clear();
					// A PARAM group can capture many times, once per parameter in the formula, and
					// the captures come back in formula order, so list position matches the
					// parameter index.
					foreach (Capture paramCapture in match.Groups["PARAM"].Captures)
					{
						var sourceValue = paramCapture.Value;
						// An empty capture becomes the missing-parameter marker, so the list keeps
						// one entry per slot and indexes do not shift.
						if (sourceValue.Length == 0)
							sourceValue = MissingParameterValue;
						_substParams.Add(sourceValue);
					}
					retVal = true;
				}
			}
			return retVal;
		}
		#endregion

		/// <summary>
		/// Replaces the connection
		/// </summary>
		/// <param name="connectionId">The new conection</param>
		/// <returns>True if the connection was set successfully, false if not</returns>
		public bool SetConnection(string connectionId)
		{
			ConnectionId = new Guid(connectionId);
			QueryText = QueryText;
			return true;
		}

		#region EnumInputParameters

		/// <summary>
		/// Parses an XQuery or query statement, enumerating any input parameters found
		/// </summary>
		/// <param name="formulaText">The formula text</param>
		/// <returns>An IEnumerable of FormulaInputParamInfo items, one for each `{#}' substitution parameter found in the formula</returns>
		public static IEnumerable<FormulaInputParamInfo> EnumInputParameters(string formulaText)
		{
			var matches = _regexInputParams.Matches(formulaText);

			// ExplicitCapture leaves only the named group besides group 0, so this loop yields at
			// most one index per match; repeated placeholders such as {1} and {1} each yield an
			// entry.
			foreach (Match inputMatch in matches)
				for (int ixGroup = 1; ixGroup < inputMatch.Groups.Count; ixGroup++)
				{
					var group = inputMatch.Groups[ixGroup];
					if (group.Success)
						yield return new FormulaInputParamInfo(InputParameterType.Substitution, Int32.Parse(group.Value));
				}
		}

		/// <summary>
		/// Matches a single digit 0-9, or 1 or 2 followed by an optional digit, so indexes run
		/// 0-29; an optional ":format" suffix is allowed before the closing brace.
		/// </summary>
		private static readonly Regex _regexInputParams = new Regex(@"\{(?'SUBSTVALUE'\d|[1-2]\d?)(:[^\}]+)?\}", RegexOptions.ExplicitCapture);

		#endregion

		#region Build

		/// <summary>
		/// Constructs a crmXQuery formula text based on inputs
		/// </summary>
		/// <param name="formulaName">The optional symbol name if this is a constant</param>
		/// <param name="tableType">The table type</param>
		/// <param name="queryXml">XML of the query</param>
		/// <param name="attribs">The attribute collection</param>
		/// <param name="inputParameters">The input parameters</param>
		/// <param name="props">The formula properties</param>
		/// <returns>A string containing the final, well-formed `crmQuery' formula</returns>
		public static string Build(string formulaName, ConfigTableType tableType, string queryXml, DynamicQueryAttributeCollection attribs, DynamicQueryInputParameterCollection inputParameters, DynamicQueryProperties props)
		{
			var sb = new StringBuilder();
			sb.Append(props.BuildFunctionName()); sb.Append('(');
			if (props.IsConditional)
			{
				sb.Append(props.Condition); sb.Append(", ");
			}
			// Argument order must match what the formula pattern expects: optional condition,
			// connection, type, name, optional attribute block, parameter count, parameters, then
			// defaults.
			sb.Append('"'); sb.Append(props.Connection.ConnectionId); sb.Append("\", "); // connectionID
			sb.Append("\"FetchXml\", "); // query type (FetchXml, NQuery, Psql, Tsql)
			sb.Append('"'); sb.Append(formulaName); sb.Append("\", "); // formula name
			// Only attributes carrying an alias, a target or a source attribute are written; if
			// none qualify the whole quoted block is left out instead of being emitted empty.
			var showAttrBlock = attribs.EnumAttribs(false).Where(a => !String.IsNullOrEmpty(a.Alias) || null != a.Target || a.SourceAttribute != 0);
			var attribsXml = new XElement("attribs");
			foreach (var attrib in showAttrBlock)
			{
				var attrXml = new XElement("attrib", new XAttribute("id", attrib.Id), new XAttribute("name", attrib.Name), new XAttribute("displayName", attrib.Alias ?? attrib.Name));
				if (attrib.SourceAttribute != 0)
					attrXml.Add(new XAttribute("sourceAttribute", (int)attrib.SourceAttribute));
				if (attrib.Target == null)
					attrXml.Add(new XAttribute("invalidTarget", "1"));
				attribsXml.Add(attrXml);
			}
			if (attribsXml.Elements().Any())
			{
				sb.Append('"');
				// The attribute XML is written unindented and XML-encoded so it fits inside a
				// single quoted formula argument.
				sb.Append(XmlCommon.XmlEncode(attribsXml.ToString(SaveOptions.DisableFormatting)));
				sb.Append("\", ");
			}

			// The count is the highest unflagged index plus one, so gaps are counted too: indexes
			// 0 and 3 give 4. An empty collection gives 0.
			sb.Append(Math.Max(0, inputParameters.GetMaxValue() + 1)); //numDistinctInputs
			// Gaps are included so each slot 0..max has a value in position; unfilled slots get
			// the missing-parameter marker.
			foreach (var param in inputParameters.EnumParams(true))
			{
				sb.Append(", ");
				sb.Append(param.Source == null ? MissingParameterValue : param.Source.GetFormulaText());
			}

			// Default and error values are only written for Query tables; Boolean and Number
			// values go in bare, while everything else is quoted.
			if (ConfigTableType.Query == props.TableType)
			{
				switch (props.DataType)
				{
					case FormulaType.Boolean:
					case FormulaType.Number:
						sb.Append(", "); sb.Append(props.DefaultValue); sb.Append(", "); sb.Append(props.ErrorValue);
						break;
					case FormulaType.Text:
					default:
						sb.Append(", \""); sb.Append(props.DefaultValue); sb.Append("\", \""); sb.Append(props.ErrorValue); sb.Append('"');
						break;
				}
			}

			sb.Append(')');
			return sb.ToString();
		}
		#endregion
	}
}
