/*
 * Splits a library-method call formula into its parts and builds such a formula back from designer
 * state. Parse matches the text against a regex held in resources, fills the read-only properties
 * and rebuilds the parameter list as SavedMethodParamInfo records. Build writes, in order, the
 * function name, the optional condition, the connection id, the type, the method, the input count
 * with name:type and source pairs, the encoded output-parameter XML and, for query tables, the
 * default and error values. Input parameters come from DynamicQueryNamedInputParameterCollection,
 * which keeps items unique by name. Its Flagged mark lets a caller flag every item, re-add the
 * ones still present, then remove the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.Common.Xml;
using Renlerio.Core.Utility.Xml;
using Renlerio.TableDesigner.Support.Model;

namespace Renlerio.TableDesigner.Support.Util
{
    public sealed class LibFormulaParser
    {
        /// <summary>
        /// The pattern comes from a resource. ExplicitCapture makes only named groups capture,
        /// IgnorePatternWhitespace lets the pattern carry layout whitespace, and Singleline lets
        /// '.' match across newlines in multi-line formulas.
        /// </summary>
        private readonly Regex _regexFormula = new Regex(Renlerio.TableDesigner.Support.Properties.Resources.DynamicQuery_Lib_Formula_Regex
                                                         , RegexOptions.IgnoreCase
                                                           | RegexOptions.Multiline
                                                           | RegexOptions.ExplicitCapture
                                                           | RegexOptions.Singleline
                                                           | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Two double-quote characters, an empty string literal in formula text; it fills a missing
        /// parameter source or value so the argument slot is still written.
        /// </summary>
        public const string MissingParameterValue = "\"\"";
        
        /// <summary>
        /// Filled only by Parse and exposed through ParameterSourceValues and ParameterTypes.
        /// </summary>
        private readonly List<SavedMethodParamInfo> _params = new List<SavedMethodParamInfo>();

        public string Condition
        {
            get;
            private set;
        }

        public Guid ConnectionId
        {
            get;
            private set;
        }

        public string FullTypeName
        {
            get;
            private set;            
        }

        public string MethodName
        {
            get;
            private set;
        }

        public bool IsVolatile
        {
            get;
            private set;
        }

        public string DefaultValue
        {
            get;
            private set;
        }

        public string ErrorValue
        {
            get;
            private set;
        }

        public int MaxResults
        {
            get;
            private set;
        }

        /// <summary>
        /// Taken from the PARAMCOUNT group, the count written in the formula, not from the number
        /// of captures.
        /// </summary>
        public int ParamCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Held decoded; Build writes it XML-encoded inside a quoted argument.
        /// </summary>
        public string OutputParamXml
        {
            get;
            private set;
        }

        public IEnumerable<SavedMethodParamInfo> ParameterSourceValues
        {
            get { return _params; }
        }

        /// <summary>
        /// A lazy projection over the live list, so enumerating it after a later Parse yields the
        /// new types.
        /// </summary>
        public IEnumerable<string> ParameterTypes
        {
            get { return _params.Select(p => p.TypeName); }
        }

        /// <summary>
        /// Returns false for null or empty text or when the regex does not match, and in those
        /// cases no property changes, so values from an earlier parse remain. The Guid constructor
        /// and int.Parse throw if their groups do not hold valid text.
        /// </summary>
        public bool Parse(string formulaText)
        {
            bool found = false;

            if (!string.IsNullOrEmpty(formulaText))
            {
                Match m = _regexFormula.Match(formulaText);
                if(m.Success)
                {
                    // VOLATILE and CONDITION are optional groups; a missing condition becomes an
                    // empty string rather than null.
                    IsVolatile = m.Groups["VOLATILE"].Success;
                    Condition = m.Groups["CONDITION"].Success ? m.Groups["CONDITION"].Value : string.Empty;
                    ConnectionId = new Guid(m.Groups["GUID"].Value);
                    FullTypeName = m.Groups["TYPE"].Value;
                    MethodName = m.Groups["METHOD"].Value;
                    DefaultValue = m.Groups["DEFAULTVAL"].Value;
                    ErrorValue = m.Groups["ERRORVAL"].Value;
                    ParamCount = int.Parse(m.Groups["PARAMCOUNT"].Value);
                    OutputParamXml = XmlCommon.XmlDecode(m.Groups["OUTPARAMXML"].Value);

                    // Each group repeats once per parameter, so capture i of all three belongs to
                    // parameter i. Example: a formula with count 2 gives captures 0 and 1 in each
                    // group, combined into two records.
                    CaptureCollection nameOfs = m.Groups["PARAMNAME"].Captures;
                    CaptureCollection typeOfs = m.Groups["PARAMTYPE"].Captures;
                    CaptureCollection valOfs = m.Groups["PARAMVALUE"].Captures;
                    _params.Clear();
                    for(int i = 0;i< ParamCount;i++)
                    {
                        string name = nameOfs[i].Value;
                        string type = typeOfs[i].Value;
                        string val = valOfs[i].Value;

                        //default to empty
                        if(val.Length == 0)
                        {
                            // This matches what Build writes for an input that has no source.
                            val = MissingParameterValue;                            
                        }
                        // The list is cleared on each successful match, so it holds only the
                        // parameters of the most recently parsed formula.
                        _params.Add(new SavedMethodParamInfo(name, type, val));
                    }

                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        /// The argument order must match what the regex in Parse expects: the condition (only when
        /// conditional), connection, type, method and input count, then a quoted "name:type" and a
        /// source formula for each input, then the quoted encoded output XML, and for queries the
        /// default and error values.
        /// </summary>
        public static string Build(ConfigTableType tableType
            , RemoteMethodInfo method
            , DynamicQueryNamedInputParameterCollection inputParameters
            , DynamicQueryNestedOutputParameterCollection outputParameters
            , DynamicQueryProperties props)
        {
            var formula = new StringBuilder();
            formula.Append(props.BuildFunctionName());
            formula.Append("(");
            if(props.IsConditional)
            {
                formula.Append(props.Condition);
                formula.Append(", ");
            }

            formula.Append("\"");            
            formula.Append(props.Connection.ConnectionId.ToString());
            formula.Append("\", ");

            formula.Append("\"");
            // A null method gives empty quoted strings, so the later arguments keep their
            // positions.
            formula.Append(method != null ? method.FullTypeName : "");
            formula.Append("\", ");

            formula.Append("\"");
            formula.Append(method != null ? method.Name : "");
            formula.Append("\", ");

            //inputs
            formula.Append(Math.Max(0, inputParameters.Count));
            foreach(var p in inputParameters.EnumParams())
            {
                formula.Append(", \"");
                formula.Append(p.Name);
                formula.Append(":");
                formula.Append(p.FullTypeName);
                formula.Append("\", ");
                //source is not required, but the function itself must entirely stay together 
                //so use param value template (as opposed to Param#)
                formula.Append(p.Source != null ? p.Source.GetFormulaText() : MissingParameterValue);
            }


            //outputs
            formula.Append(", \"");

            //Lists keep all output parameters; other tables keep (result) and mapped parameters only
            string outXml = outputParameters.BuildParamXml(p => tableType == ConfigTableType.List || p.ExternalName == "(result)" || p.Target != null);
            
            // Encoding keeps quotes and angle brackets in the XML from breaking the quoted
            // argument; Parse decodes it back.
            formula.Append(XmlCommon.XmlEncode(outXml)); //output params gathered from helper class            
            formula.Append("\"");

            //add default and error for scalar and get
            if (ConfigTableType.Query == props.TableType)
            {
                //add default and error values if specified -- numbers and bools are not quoted
                switch (props.DataType)
                {
                    // Example: a Number type with default 0 and error -1 appends , 0, -1, while a
                    // text type with default abc and error err appends , "abc", "err". In both
                    // cases the values are written as they are, with no escaping.
                    case FormulaType.Number:
                    case FormulaType.Boolean:
                        formula.Append(", ");
                        formula.Append(props.DefaultValue);
                        formula.Append(", ");
                        formula.Append(props.ErrorValue);                        
                        break;
                    default:
                        formula.Append(", \"");
                        formula.Append(props.DefaultValue);
                        formula.Append("\", \"");
                        formula.Append(props.ErrorValue);
                        formula.Append("\"");
                        break;

                }
            }

            formula.Append(")");
            return formula.ToString();
        }

    }

    /// <summary>
    /// An immutable record of one parsed parameter, holding the name, the type text and the source
    /// formula text as they appeared in the formula.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name} ({TypeName}): {Value}")]    
    public sealed class SavedMethodParamInfo
    {
        public string Name
        {
            get;
            private set;
        }
        public string TypeName
        {
            get;
            private set;
        }
        public string Value
        {
            get;
            private set;
        }
        public SavedMethodParamInfo(string name, string typeName, string value)
        {
            Name = name;
            TypeName = typeName;
            Value = value;
        }
    }

    /// <summary>
    /// Items are keyed by name. Flagged items stay in the list but are hidden from Count and
    /// EnumParams, while TotalCount includes them.
    /// </summary>
    public class DynamicQueryNamedInputParameterCollection
    {
        private readonly Func<int, string> _fnParamFormatter;
        private readonly List<FormalInputParam> _items = new List<FormalInputParam>();

        #region Inner Classes
        [System.Diagnostics.DebuggerDisplay("{Value}: {Name} (flagged:{Flagged})")]
        public class FormalInputParam : ParamBase<int>
        {
            private Renlerio.MPC.Common.Utility.FormulaTokenBase _source;
            private string _testValue;

            /// <summary>
            /// value is the ordinal that EnumParams sorts by, and it is handed with the formatter
            /// to the base class.
            /// </summary>
            internal FormalInputParam(int value, string paramName, string typeName, string fullTypeName, Func<int, string> fnParamFormatter)
                : base(value, fnParamFormatter)
            {
                ParamName = paramName;
                TypeName = typeName;
                FullTypeName = fullTypeName;
            }
            internal FormalInputParam(int value, Func<int, string> fnParamFormatter)
                :this(value, null, null, null, fnParamFormatter)
            {
            }
            

            /// <summary>
            /// legacy accessor (method#Name)
            /// </summary>
            public String Name
            {
                get
                {
                    return ParamName;
                }
            }

            public String ParamName
            {
                get;
                private set;
            }

            public String TypeName
            {
                get;
                private set;
            }
            
            public String FullTypeName
            {
                get;
                private set;
            }

            public Renlerio.MPC.Common.Utility.FormulaTokenBase Source
            {
                get { return _source; }
                set
                {
                    _source = value;
                    // The property name "Source" is what param_PropertyChanged checks before
                    // raising PropertySourceChanged.
                    PropChanged("Source");
                }
            }

            public string TestValue
            {
                get { return _testValue; }
                set
                {
                    _testValue = value;
                    PropChanged("TestValue");
                }
            }
        }
        #endregion Inner Classes






        #region CONSTRUCTORS
        public DynamicQueryNamedInputParameterCollection(Func<int, string> fnParamFormatter)
        {
            _fnParamFormatter = fnParamFormatter;
        }
        #endregion CONSTRUCTORS

        #region Implementation
        /// <summary>
        /// The first step of a resync: flag everything, re-Add the parameters still present (which
        /// unflags them), then call RemoveFlagged.
        /// </summary>
        public void FlagAll()
        {
            foreach(var param in _items)
            {
                param.Flagged = true;
            }
        }

        /// <summary>
        /// Only flagged items with no Source are dropped. A flagged item that has a source stays,
        /// hidden, so its binding survives. Handlers are detached first so removed items stop
        /// raising events into this collection.
        /// </summary>
        public void RemoveFlagged()
        {
            var unbindParam = _items.Where(p => p.Flagged && p.Source == null);
            foreach(var item in unbindParam)
            {
                item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(param_PropertyChanged);
            }

            Func<FormalInputParam, bool> flagged = p => 
            {
                return p.Flagged && p.Source == null;
            };

            // Walks backwards so RemoveAt does not shift the indexes of items still to be checked.
            for(int i = _items.Count - 1; i >= 0; i--)
            {
                if(flagged(_items[i]))
                {
                    _items.RemoveAt(i);
                }
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public int TotalCount
        {
            get
            {
                return _items.Count;
            }
        }

        public int Count
        {
            get
            {
                // Example: three items with one flagged give Count 2 and TotalCount 3.
                return _items.Where(p => !p.Flagged).Count();
            }
        }

        // NOTE: A parameter is unique by NAME, not VALUE!!!
        public void Add(int value, string name, String typeName, String fullTypeName)
        {
            // Example: adding "x" when a flagged "x" already exists only unflags it. Its value,
            // types and source stay unchanged even if the new arguments differ.
            var existing = _items.
                           FirstOrDefault(p => p.Name == name);

            if(existing != null)
            {
                existing.Flagged = false;
                return;
            }

            //couldn't find existing match -- add new parameter
            var newp = new FormalInputParam(value, name, typeName, fullTypeName, _fnParamFormatter);
            // Subscribed so that changes to Source bubble up as PropertySourceChanged.
            newp.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(param_PropertyChanged);
            _items.Add(newp);            
        }

        private void param_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ("Source" == e.PropertyName)
            {
                var handler = PropertySourceChanged;
                if (handler != null)
                {
                    // The cast holds because this handler is attached only to FormalInputParam
                    // items in Add.
                    handler(this, new ParamEventArgs<int>((FormalInputParam)sender));
                }
            }
        }

        /// <summary>
        /// A name with no matching item is ignored without error.
        /// </summary>
        public void SetSource(string name, Renlerio.MPC.Common.Utility.FormulaTokenBase source)
        {
            var existing = _items.
                           FirstOrDefault(p => p.Name == name);
            if (existing != null)
            {
                existing.Source = source;
            }
        }

        /// <summary>
        /// Returns a snapshot array sorted by Value, so Build writes inputs in ordinal order
        /// whatever the insertion order. An empty collection yields an empty list.
        /// </summary>
        public IEnumerable<FormalInputParam> EnumParams()
        {
            if(!_items.Any())
            {
                return new List<FormalInputParam>(0);
            }
            return _items
                .Where(item => !item.Flagged)
                .OrderBy(item => item.Value)
                .ToArray();
        }

        #endregion Implementation

        /// <summary>
        /// Raised with the changed parameter whenever a subscribed item's Source is set, including
        /// through SetSource.
        /// </summary>
        public event EventHandler<ParamEventArgs<int>> PropertySourceChanged;
    }
}
