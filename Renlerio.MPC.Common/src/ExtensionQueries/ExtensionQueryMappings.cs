/*
 * Groups an extension query's column mappings and input mappings and converts them to and from a
 * compact XML string. Create turns null lists into empty ones and returns the shared Empty
 * instance when both are empty. The XML reader passes its results through Create and returns Empty
 * for blank or unparsable text. ToString writes a columnInfo root with colMaps and inputs children
 * and leaves out blank attributes. FromString reads the same layout back, and FromStringForRuntime
 * also trims each defaultFor value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.ExtensionQueries {
	public class ExtensionQueryMappings {
		/// <summary>
		/// One shared instance stands for having no mappings; Create and the XML reader return it
		/// instead of allocating a new empty object.
		/// </summary>
		private static readonly ExtensionQueryMappings _emptyInstance = new ExtensionQueryMappings(new List<ExtensionQueryColumnMapping>(0), new List<ExtensionQueryInputMapping>(0));

		private readonly List<ExtensionQueryColumnMapping> _columnMappings;
		private readonly List<ExtensionQueryInputMapping> _inputMappings;

		/// <summary>
		/// Private, so instances come from Create, which replaces null lists before they reach
		/// these null checks.
		/// </summary>
		private ExtensionQueryMappings(List<ExtensionQueryColumnMapping> columnMappings, List<ExtensionQueryInputMapping> inputMappings) {
			_columnMappings = columnMappings ?? throw new System.ArgumentNullException("columnMappings");
			_inputMappings = inputMappings ?? throw new System.ArgumentNullException("inputMappings");
		}

		public bool HasColumnMappings {
			get { return _columnMappings != null && _columnMappings.Any(); }
		}

		public bool HasMappedOutput {
			// True when at least one column is auto-mapped or carries a default formula whose text
			// is not blank.
			get { return HasColumnMappings && _columnMappings.Any(x => x.IsAutoMap || !string.IsNullOrWhiteSpace(x.DefaultFor?.GetFormulaText())); }
		}

		public bool HasInputs {
			get { return _inputMappings != null && _inputMappings.Any(); }
		}

		public bool HasSubstitutionInputs {
			get { return HasInputs && _inputMappings.Any(input => input.ParameterType == SqlInputParameterType.Substitution); }
		}

		public bool HasSqlParamInputs {
			get { return HasInputs && _inputMappings.Any(input => input.ParameterType == SqlInputParameterType.SqlParameter); }
		}

		public ExtensionQueryColumnMapping[] ColumnMappings {
			// Builds a new array on each read, so changes to the returned array do not touch the
			// stored list.
			get { return _columnMappings.ToArray(); }
		}

		public ExtensionQueryInputMapping[] SubstitutionInputs {
			get { return _inputMappings.Where(input => input.ParameterType == SqlInputParameterType.Substitution).ToArray(); }
		}

		public ExtensionQueryInputMapping[] SqlParamInputs {
			get { return _inputMappings.Where(input => input.ParameterType == SqlInputParameterType.SqlParameter).ToArray(); }
		}

		public static ExtensionQueryMappings Empty {
			get { return _emptyInstance; }
		}

		public static ExtensionQueryMappings Create(List<ExtensionQueryColumnMapping> columnMappings, List<ExtensionQueryInputMapping> inputMappings) {
			if (columnMappings == null) {
				columnMappings = new List<ExtensionQueryColumnMapping>(0);
			}
			if (inputMappings == null) {
				inputMappings = new List<ExtensionQueryInputMapping>(0);
			}

			if (!columnMappings.Any() && !inputMappings.Any()) {
				return Empty;
			}

			return new ExtensionQueryMappings(columnMappings, inputMappings);
		}

		/// <summary>
		/// Blank values add no attribute. This is how false flags, missing text and a None data
		/// type are left out of the XML.
		/// </summary>
		internal static void AddAttributeIfNotEmpty(XElement elem, XName name, string value) { if (string.IsNullOrWhiteSpace(value)) return; elem.Add(new XAttribute(name, value)); }

		public static string ToString(ExtensionQueryMappings extQueryMappings) {
			if (extQueryMappings == null) return null;

			XElement extQueryXml = new XElement("columnInfo");

			// Null entries are skipped; if every entry is null, colMaps stays empty and is not
			// added.
			if (extQueryMappings.HasColumnMappings) {
				XElement colMapXml = new XElement("colMaps");
				foreach (ExtensionQueryColumnMapping columnMapping in extQueryMappings.ColumnMappings) {
					if (columnMapping == null) {
						continue;
					}

					XElement columnMappingXml = new XElement("colMap", new XAttribute("id", columnMapping.Id));
					AddAttributeIfNotEmpty(columnMappingXml, "name", columnMapping.Name);
					// Flags are written as "1" when set and omitted otherwise; boolFormat in
					// fromStringImpl reads them back.
					AddAttributeIfNotEmpty(columnMappingXml, "autoMap", (columnMapping.IsAutoMap ? "1" : null));
					AddAttributeIfNotEmpty(columnMappingXml, "defaultFor", columnMapping.DefaultFor?.GetFormulaText());
					AddAttributeIfNotEmpty(columnMappingXml, "picker", (columnMapping.IsPicker ? "1" : null));
					AddAttributeIfNotEmpty(columnMappingXml, "dataType", (columnMapping.PickerDataType != PropertyDataType.None ? columnMapping.PickerDataType.ToString() : null));
					colMapXml.Add(columnMappingXml);
				}

				if (colMapXml.HasElements)
					extQueryXml.Add(colMapXml);
			}

			if (extQueryMappings.HasInputs) {
				XElement inputXml = new XElement("inputs");

				// Each input becomes an input element holding its id, its parameter type as an
				// integer and an optional source formula.
				System.Action<XElement, ExtensionQueryInputMapping> addInputXml = (xml, inputMapping) => {
					XElement inputElem = new XElement("input", new XAttribute("id", inputMapping.Id), new XAttribute("type", (int)inputMapping.ParameterType));

					AddAttributeIfNotEmpty(inputElem, "source", inputMapping.Source?.GetFormulaText());

					inputXml.Add(inputElem);
				};

				// Substitution inputs are written before SQL-parameter inputs; inputs of any other
				// parameter type are not written.
				if (extQueryMappings.HasSubstitutionInputs) {
					foreach (ExtensionQueryInputMapping inputMapping in extQueryMappings.SubstitutionInputs) {
						if (inputMapping == null) {
							continue;
						}
						addInputXml(inputXml, inputMapping);
					}
				}

				if (extQueryMappings.HasSqlParamInputs) {
					foreach (ExtensionQueryInputMapping inputMapping in extQueryMappings.SqlParamInputs) {
						if (inputMapping == null) {
							continue;
						}
						addInputXml(inputXml, inputMapping);
					}
				}

				if (inputXml.HasElements)
					extQueryXml.Add(inputXml);
			}

			// Returns null rather than an empty root element when no section had content, for
			// example when every mapping was null.
			return extQueryXml.Elements().Any() ? extQueryXml.ToString(SaveOptions.DisableFormatting) : null;
		}

		// parse back value from to string
		public static ExtensionQueryMappings FromString(string mappings) {
			return fromStringImpl(mappings, false);
		}

		// parse back value from to string with format for run time
		public static ExtensionQueryMappings FromStringForRuntime(string mappings) {
			return fromStringImpl(mappings, true);
		}

		private static ExtensionQueryMappings fromStringImpl(string mappings, bool forRuntime) {
			if (string.IsNullOrEmpty(mappings))
				return Empty;

			XElement extQueryXml;
			// Any parse error yields Empty instead of an exception.
			try {
				extQueryXml = XElement.Parse(mappings);
			} catch {
				return Empty;
			}

			// In runtime mode, a non-blank defaultFor loses its first two characters and its last
			// one, so a 7-character value keeps the 4 characters at indices 2 to 5. Such values
			// need at least three characters, or Substring throws. Blank values pass through
			// unchanged.
			System.Func<string, string> defFormat = forRuntime ? (x => string.IsNullOrWhiteSpace(x) ? x : x.Substring(2, x.Length - 3)) : (System.Func<string, string>)(x => x);
			// Missing, blank or "0" reads as false and any other value as true, matching the "1"
			// that ToString writes.
			System.Func<string, bool> boolFormat = x => { if (string.IsNullOrWhiteSpace(x) || x == "0") return false; return true; };

			List<ExtensionQueryColumnMapping> columnMappings = new List<ExtensionQueryColumnMapping>();
			List<ExtensionQueryInputMapping> inputMappings = new List<ExtensionQueryInputMapping>();
			// Child elements other than colMaps and inputs are ignored.
			foreach (XElement xml in extQueryXml.Elements()) {
				if (xml.Name == "colMaps") {
					foreach (XElement colMap in xml.Elements()) {
						string id = colMap.Attribute("id")?.Value;
						string name = colMap.Attribute("name")?.Value;
						string autoMap = colMap.Attribute("autoMap")?.Value;
						string defaultFor = colMap.Attribute("defaultFor")?.Value;
						string picker = colMap.Attribute("picker")?.Value;
						string dataType = colMap.Attribute("dataType")?.Value;
						// A colMap without an id attribute makes the column mapping constructor
						// throw, and that exception is not caught here. dataType is converted with
						// Text passed as the fallback value.
						columnMappings.Add(new ExtensionQueryColumnMapping(id, name, boolFormat(autoMap), defFormat(defaultFor), boolFormat(picker), dataType.ToEnumValue(PropertyDataType.Text)));
					}
				} else if (xml.Name == "inputs") {
					foreach (XElement input in xml.Elements()) {
						string id = input.Attribute("id")?.Value;
						string parameterType = input.Attribute("type")?.Value;
						string source = input.Attribute("source")?.Value;
						// The type attribute holds the enum's integer value; int.Parse throws when
						// it is missing or not a number.
						inputMappings.Add(new ExtensionQueryInputMapping((SqlInputParameterType)int.Parse(parameterType), id, source));
					}
				}
			}

			// Going through Create turns a document with no mappings into Empty.
			return Create(columnMappings, inputMappings);
		}
	}
}
