/*
 * Builds an ADO.NET connection string from parts that callers set one by one through plain
 * properties, then read back with GetConnectionString. No value is checked or normalized on set,
 * and the fields start at their type defaults. GetConnectionString always writes Data Source first
 * and then chooses SSPI or User ID and Password by IntegratedSecurity. After that it appends
 * Initial Catalog, Connection Timeout, Pooling and pool sizes only when their values call for
 * them. Server, UserName and Password pass through QuoteValue.
 */
using System.Linq;
using System.Text;

namespace Renlerio.Common.DataAccess
{
    public class ExpConnectionStringBuilder
    {
        private bool _integratedSecurity;
        private string _server;
        private string _database;
        private string _userName;
        private string _password;
        private int _minPoolSize;
        private int _maxPoolSize;
        private int _connectionTimeout;
        private ConnectionPoolOption _connectionPoolOption;

        public bool IntegratedSecurity
        {
            get { return _integratedSecurity; }
            set { _integratedSecurity = value; }
        }
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }
        public string Database
        {
            get { return _database; }
            set { _database = value; }
        }
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }
        public int MinPoolSize
        {
            get { return _minPoolSize; }
            set { _minPoolSize = value; }
        }
        public int MaxPoolSize
        {
            get { return _maxPoolSize; }
            set { _maxPoolSize = value; }
        }
        public int ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set { _connectionTimeout = value; }
        }
        public ConnectionPoolOption ConnectionPoolOption
        {
            get { return _connectionPoolOption; }
            set { _connectionPoolOption = value; }
        }

        public string GetConnectionString()
        {
            StringBuilder sb = new StringBuilder();
            // The password goes in as plain text. A value that contains ";" or a quote is wrapped
            // in double quotes so it stays one value.
            sb = IntegratedSecurity ? sb.Append("Data Source=" + QuoteValue(Server) + "; Integrated Security=SSPI;") :
                sb.Append(string.Format("Data Source={0}; User ID={1}; Password={2};", QuoteValue(Server), QuoteValue(UserName), QuoteValue(Password)));

            // A null or empty database leaves Initial Catalog out, so the string names no
            // database.
            if (!string.IsNullOrEmpty(Database))
            {
                sb.Append(string.Format(" Initial Catalog={0};", Database));
            }

            // 15 seconds is the SqlClient default, so that value and 0 are left out of the string.
            if (15 != ConnectionTimeout && ConnectionTimeout != 0)
            {
                // For example, a timeout of 30 adds " Connection Timeout=30;". A negative value is
                // appended as it stands.
                sb.Append(" Connection Timeout=" + ConnectionTimeout + ";");
            }

            // Any option other than Default turns pooling off and drops the pool sizes.
            var addPoolSize = ConnectionPoolOption == ConnectionPoolOption.Default;
            if (!addPoolSize)
            {
                sb.Append(" Pooling=false;");
            }
            // Sizes of 0 or less are left out, so the provider defaults apply.
            if (addPoolSize && MinPoolSize > 0)
            {
                sb.Append(string.Format(" Min Pool Size={0};", MinPoolSize));
            }
            if (addPoolSize && MaxPoolSize > 0)
            {
                sb.Append(string.Format(" Max Pool Size={0};", MaxPoolSize));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the value unchanged when it is null, empty, or has none of ';', single quote or
        /// double quote. Otherwise it wraps the value in double quotes. For example, ab;c gives
        /// "ab;c", and a"b;c gives "a""b;c".
        /// </summary>
        private static string QuoteValue(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ';', '\'', '"' }) < 0)
            {
                return value;
            }
            // Each inner double quote is doubled, so the quoted value ends only at the closing
            // quote.
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
