/*
 * Writes a SQL Server connection string piece by piece in a fixed order: Data Source, then either
 * integrated security or user and password, then the database, timeout and pooling options. Only
 * the server, user and password values pass through QuoteValue; the database text is appended as
 * given.
 */
using System.Text;
using System.IO;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// Builds a SQL Server connection string by concatenation; a server, user or password value
    /// that would otherwise end early or lose characters is quoted.
    /// </summary>
    public class ExpConnectionStringBuilder
    {
        public bool IntegratedSecurity { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int MinPoolSize { get; set; }
        public int MaxPoolSize { get; set; }
        public int ConnectionTimeout { get; set; }
        public ConnectionPoolOption ConnectionPoolOption { get; set; }

        public string GetConnectionString()
        {
            StringBuilder connectionString = new StringBuilder();
            if (IntegratedSecurity)
                connectionString = connectionString.Append("Data Source=" + QuoteValue(Server) + "; Integrated Security=SSPI;");
            else
                connectionString = connectionString.Append("Data Source=" + QuoteValue(Server) + "; User ID=" + QuoteValue(UserName) + "; Password=" + QuoteValue(Password) + ";");
            if (!string.IsNullOrEmpty(Database))
            {
                // When the database value names an existing file on the local disk, it is written
                // as an attach path made absolute by GetFullPath. Otherwise it is treated as a
                // catalog name.
                if (File.Exists(Database))
                {
                    connectionString.Append(" AttachDbFilename=" + Path.GetFullPath(Database) + ";");
                }
                else
                {
                    connectionString.Append(" Initial Catalog=" + Database + ";");
                }
            }
            // Zero and the default timeout are both left out, so only a non-default, non-zero
            // value adds the key.
            if (DataConstants.DefaultConnectionTimeout != ConnectionTimeout && ConnectionTimeout != 0)
                connectionString.Append(" Connection Timeout=" + ConnectionTimeout.ToString() + ";");
            // Any option other than Default turns pooling off and also suppresses both pool sizes.
            // Sizes of zero or less, such as -1, are never written.
            bool pooling = ConnectionPoolOption == ConnectionPoolOption.Default;
            if (!pooling)
                connectionString.Append(" Pooling=false;");
            if (pooling && MinPoolSize > 0)
                connectionString.Append(string.Format(" Min Pool Size={0};", MinPoolSize));
            if (pooling && MaxPoolSize > 0)
                connectionString.Append(string.Format(" Max Pool Size={0};", MaxPoolSize));
            return connectionString.ToString();
        }

        private static string QuoteValue(string value)
        {
            // A value is left bare when it is null, empty, or has no semicolon, no leading quote
            // and no surrounding whitespace. For example, "sa" stays "sa", while "my;pw" goes on
            // to be quoted.
            if (string.IsNullOrEmpty(value) || (value.IndexOf(';') < 0 && value[0] != '\'' && value[0] != '"' && value.Trim() == value))
                return value;
            // A value with double quotes but no single quotes is wrapped in single quotes, so say
            // "hi" becomes 'say "hi"'.
            if (value.IndexOf('"') >= 0 && value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // Every other case is wrapped in double quotes with inner double quotes doubled, so
            // a"b'c becomes "a""b'c".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
