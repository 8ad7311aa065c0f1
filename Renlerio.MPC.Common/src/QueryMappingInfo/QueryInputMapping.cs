using Renlerio.MPC.Common.Utility;

namespace Renlerio.MPC.Common.QueryMappingInfo
{
    /// <summary>
    /// Describes the association between an input of a query and a source of data.
    /// </summary>
    public class QueryInputMapping
    {
        /// <summary>
        /// Initializes a new instance of column mapping.
        /// </summary>
        /// <param name="id">The mapping id.</param>
        /// <param name="sourceTokenString">A standard token identifying the source as a data ref or literal.</param>
        public QueryInputMapping(string id, string sourceTokenString)
        {
            Id = id;
            // The source text is parsed right away by the base token type, which allows either a
            // data ref or a literal.
            Source = FormulaTokenBase.Parse(sourceTokenString);
        }


        /// <summary>
        /// Initializes a new instance of column mapping.
        /// </summary>
        /// <param name="id">The mapping id.</param>
        /// <param name="source">A standard token identifying the source as a data ref or literal.</param>
        public QueryInputMapping(string id, FormulaTokenBase source)
        {
            Id = id;
            // Source may be null; serialization writes an empty source in that case.
            Source = source;
        }


        /// <summary>
        /// Gets the id of the column mapping.
        /// </summary>
        public string Id
        {
            get;
        }


        /// <summary>
        /// The source of the mapping.
        /// </summary>
        public FormulaTokenBase Source
        {
            get;
        }

    }
}
