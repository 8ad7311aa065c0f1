using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.QueryMappingInfo
{
    /// <summary>
    /// Describes the association between a native database column and an
    /// application attribute, field, or model property.
    /// </summary>
    public class QueryColumnMapping
    {
        /// <summary>
        /// Creates a new query column mapping. 
        /// </summary>
        /// <param name="id">Specifies an id of the instance.</param> 
        /// <param name="name">Specifies the name of the column used to select</param> 
        /// <param name="alias">Specifies an alias that overrides the name of the column when returned in the query results.</param> 
        /// <param name="targetTokenString">Specifies a source for the data in the format :&lt;source type tag&gt;(source dataRef)/field/property/column[[indexSeq]]. The source defines where
        /// the query results data should come from and/or where the data is intended to be set. As a generalization, the column maps to a drn, queryDrn, or instance attribute name.</param>
        public QueryColumnMapping(string id, string name, string alias, string targetTokenString)
        {
            Id = id;
            Name = name;
            Alias = alias;
            // The target text is parsed right away, so a badly formed string fails here, when the
            // mapping is created.
            Target = PropertyFormulaToken.Parse(targetTokenString);
        }


        /// <summary>
        /// Creates a new query column mapping. 
        /// </summary>
        /// <param name="id">Specifies an id of the instance.</param> 
        /// <param name="name">Specifies the name of the column used to select</param> 
        /// <param name="alias">Specifies an alias that overrides the name of the column when returned in the query results.</param> 
        /// <param name="target">Specifies a source for the data in the format :&lt;source type tag&gt;(source dataRef)/field/property/column[[indexSeq]]. The source defines where
        /// the query results data should come from and/or where the data is intended to be set. As a generalization, the column maps to a drn, queryDrn, or instance attribute name.</param>
        public QueryColumnMapping(string id, string name, string alias, PropertyFormulaToken target)
        {
            Id = id;
            Name = name;
            Alias = alias;
            // The token is stored as passed and may be null; serialization writes an empty target
            // for null.
            Target = target;
        }


        /// <summary>
        /// Gets the id of the column mapping.
        /// </summary>
        public string Id
        {
            // Properties are read-only, so a mapping cannot change after it is created.
            get;
        }

        /// <summary>
        /// Gets the name of the database column.
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// Gets an optional alias used to override the name of the database column, if the column appears in the results.
        /// </summary>
        public string Alias
        {
            get;
        }

        /// <summary>
        /// Gets the source of the data mapping,
        /// </summary>
        public PropertyFormulaToken Target
        {
            get;
        }
    }
}
