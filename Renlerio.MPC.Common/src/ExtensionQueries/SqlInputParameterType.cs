using System.Xml.Serialization;

namespace Renlerio.MPC.Common.ExtensionQueries
{
    /// <summary>
    /// Indicates the type of SQL parameter defined for an extension query. 
    /// </summary>
    public enum SqlInputParameterType
    {
        /// <summary>
        /// Indicates that the input parameter is defined as a substituion. 
        /// That is, the values will be placed literally into the query after
        /// sanitizing the query.
        /// </summary>
        Substitution,

        /// <summary>
        /// Indicates that the input parameter is a bound parameter.
        /// </summary>
        SqlParameter
    }
}
