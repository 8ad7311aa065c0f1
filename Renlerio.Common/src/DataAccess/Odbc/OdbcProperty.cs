/*
 * OdbcConnectionString.Parse fills its inherited Attribute and Value for each pair.
 */
using Renlerio.Common.Utility;

namespace Renlerio.Common.DataAccess.Odbc
{
    public class OdbcProperty : BindableNameValuePair
    {
    }
}
