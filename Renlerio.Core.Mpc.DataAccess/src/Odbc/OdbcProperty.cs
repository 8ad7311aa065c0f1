using Renlerio.Core.Utility;

namespace Renlerio.Core.Mpc.DataAccess.Odbc
{
    /// <summary>
    /// Represents a name-value pair for a DSN.
    /// </summary>
    public class OdbcProperty : BindableNameValuePair
    {
        /// <summary>
        /// Instantiates a new instance.
        /// </summary>
        public OdbcProperty()
        {
        }
    }
}
