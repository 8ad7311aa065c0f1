using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.QueryMappingInfo
{
    /// <summary>
    /// Describe a collection of column mappings.
    /// </summary>
    public class QueryMappings
    {
        private readonly List<QueryColumnMapping> _columnMappings;
        private readonly List<QueryInputMapping> _inputMappings;

        /// <summary>
        /// Constructs an instance of the column source adapter.
        /// </summary>
        /// <param name="columnMappings">Column mapping instances.</param>
        /// <param name="inputMappings">The input mappings.</param>
        public QueryMappings(List<QueryColumnMapping> columnMappings, List<QueryInputMapping> inputMappings)
        {
            // The lists are kept by reference, not copied, so changes the caller makes later show
            // through this instance.
            _columnMappings = columnMappings ?? throw new ArgumentNullException(nameof(columnMappings));
            _inputMappings = inputMappings ?? throw new ArgumentNullException(nameof(inputMappings));
        }


        /// <summary>
        /// Gets a value indicating whether there are column mappings contained.
        /// </summary>
        public bool HasColumnMappings
        {
            // The null checks can never be true after construction; an empty list gives false.
            get => (_columnMappings != null && _columnMappings.Any());
        }


        /// <summary>
        /// Gets a value indicating whether there are input mappings contained.
        /// </summary>
        public bool HasInputs
        {
            get => (_inputMappings != null && _inputMappings.Any());
        }


        /// <summary>
        /// Gets the column mappings managed by this instance. A copy is created and returned.
        /// </summary>
        public QueryColumnMapping[] ColumnMappings
        {
            // Returns a new array each time, but the mapping objects in it are shared.
            get => _columnMappings.ToArray();
        }


        /// <summary>
        /// Gets the input mappings managed by this instance. A copy is created and returned.
        /// </summary>
        public QueryInputMapping[] SqlParamInputs
        {
            get => _inputMappings.ToArray();
        }


        /// <summary>
        /// Returns an empty instance.
        /// </summary>
        public static QueryMappings Empty
        {
            // Each read builds a new instance, so two Empty values are never the same reference.
            get => new QueryMappings(new List<QueryColumnMapping>(0), new List<QueryInputMapping>(0));
        }


        /// <summary>
        /// Factory method for creating a new instance of seq column map.
        /// </summary>
        /// <param name="columnMappings">Column mapping instances.</param>
        /// <param name="inputMappings">Input mapping instances.</param>
        /// <returns>An instance of the column source data.</returns>
        public static QueryMappings Create(List<QueryColumnMapping> columnMappings, List<QueryInputMapping> inputMappings)
        {
            // Null lists are treated as empty, unlike the constructor, which throws on null.
            if (columnMappings == null)
                columnMappings = new List<QueryColumnMapping>(0);
            if (inputMappings == null)
                inputMappings = new List<QueryInputMapping>(0);

            // When there is nothing in either list, Empty is returned and the caller's lists are
            // not kept.
            if (!columnMappings.Any() &&
                !inputMappings.Any())
                return Empty;

            return new QueryMappings(columnMappings, inputMappings);
            
        }


        /// <summary>
        /// Serializes column mappings into a string.
        /// </summary>
        /// <param name="optQueryMappings">The column mappings to serialize.</param>
        /// <returns>The mappings serialized into a string.</returns>
        public static string ToString(QueryMappings optQueryMappings)
        {
            if (optQueryMappings == null)
                return null;


            // Shape of the output: <columnInfo><colMaps><colMap id name alias
            // target/></colMaps><inputs><input id source/></inputs></columnInfo>.
            XElement rootKeysStorage = new XElement("columnInfo");

            if (optQueryMappings.HasColumnMappings)
            {
                // Column mappings storeage.
                XElement rootKeyStorage = new XElement("colMaps");
                foreach (var nextCMapping in optQueryMappings.ColumnMappings)
                {
                    // Null entries are skipped, so a list holding only nulls leaves no colMaps
                    // element.
                    if (nextCMapping == null)
                        continue;

                    // XAttribute throws on a null value, so Id and Name must be non-null; alias
                    // and target fall back to empty strings.
                    rootKeyStorage.Add(
                        new XElement("colMap",
                            new XAttribute("id", nextCMapping.Id),
                            new XAttribute("name", nextCMapping.Name),
                            new XAttribute("alias", nextCMapping.Alias ?? string.Empty),
                            new XAttribute("target", nextCMapping.Target?.GetFormulaText() ?? string.Empty)));
                }

                if (rootKeyStorage.HasElements)
                    rootKeysStorage.Add(rootKeyStorage);
            }
            
            if (optQueryMappings.HasInputs)
            {
                // Inputs mappings storeage.
                XElement inputsKeyStorage = new XElement("inputs");
                foreach (var nextCMapping in optQueryMappings.SqlParamInputs)
                {
                    if (nextCMapping == null)
                        continue;

                    // The input id must be non-null for the same reason; a null source is written
                    // as an empty string.
                    inputsKeyStorage.Add(
                        new XElement("input",
                            new XAttribute("id", nextCMapping.Id),
                            new XAttribute("source", nextCMapping.Source?.GetFormulaText() ?? string.Empty)));
                }

                if (inputsKeyStorage.HasElements)
                    rootKeysStorage.Add(inputsKeyStorage);
            }

            // With no column mappings or inputs written, the result is null rather than an empty
            // element, and FromString reads that back as Empty.
            return rootKeysStorage.Elements().Any() ? rootKeysStorage.ToString(SaveOptions.DisableFormatting) : null;
        }


        /// <summary>
        /// Deserializes column mappings from a string.
        /// </summary>
        /// <param name="mappings">The column mappings to create an instance of.</param>
        /// <returns>An in instance of column mappings.</returns>
        public static QueryMappings FromString(string mappings)
        {
            // Null and empty text both give Empty.
            if (string.IsNullOrEmpty(mappings))
                return Empty;

            XElement mInfo;
            try
            {
                mInfo = XElement.Parse(mappings);
            }
            catch
            {
                // Text that is not valid XML gives Empty instead of an exception.
                return Empty;
            }

            var colMaps = new List<QueryColumnMapping>();
            var inputs = new List<QueryInputMapping>();
            // Only the colMaps and inputs sections are read; the root's name is not checked and
            // other elements are ignored.
            foreach (var nextElement in mInfo.Elements())
            {
                if (nextElement.Name == "colMaps")
                {
                    // Read the mappings.
                    foreach (XElement nextKeyStorage in nextElement.Elements())
                    {
                        // Every child is read whatever its element name; a missing attribute comes
                        // through as null.
                        string idValue = nextKeyStorage.Attribute("id")?.Value;
                        string nameValue = nextKeyStorage.Attribute("name")?.Value;
                        // An alias saved as null comes back as an empty string, because ToString
                        // writes null as "".
                        string aliasValue = nextKeyStorage.Attribute("alias")?.Value;
                        string targetValue = nextKeyStorage.Attribute("target")?.Value;

                        // Parse gets the stored text even when it is empty or missing, so what an
                        // empty target turns into depends on PropertyFormulaToken.Parse.
                        var target = PropertyFormulaToken.Parse(targetValue);
                        colMaps.Add(new QueryColumnMapping(idValue, nameValue, aliasValue, target));
                    }
                }
                else if (nextElement.Name == "inputs")
                {
                    // Read the mappings.
                    foreach (XElement nextKeyStorage in nextElement.Elements())
                    {
                        string idValue = nextKeyStorage.Attribute("id")?.Value;
                        string sourceValue = nextKeyStorage.Attribute("source")?.Value;

                        inputs.Add(new QueryInputMapping(idValue, sourceValue));
                    }
                }
            }

            // Create turns a result with no mappings back into Empty.
            return Create(colMaps, inputs);
        }
    }
}
