/*
 * Checks how data-access code builds, parses and classifies connection strings. Credentials render
 * in a fixed key order and parse back to an equal object, the server-only form leaves out the
 * catalog, and a connection's type is resolved from its keywords. Saved connections and the ODBC
 * parser expose the individual values read from a string.
 */
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Odbc;
using Renlerio.Core.Mpc.DataAccess.OleDb;
using Renlerio.Core.Mpc.DataAccess.Utility;
using System.Linq;
using Xunit;

namespace Renlerio.Core.Mpc.DataAccess.Tests
{
    public class ConnectionStringTests
    {
        [Fact]
        public void CredentialsRoundTripThroughTheirConnectionString()
        {
            var creds = new DatabaseCredentials("db1", "Products", "sa", "secret", maxPoolSize: 20);
            var cs = creds.GetConnectionString();
            // The keys come out in a fixed order, and Max Pool Size appears because maxPoolSize
            // was given.
            Assert.Equal("Data Source=db1; User ID=sa; Password=secret; Initial Catalog=Products; Max Pool Size=20;", cs);
            var back = DatabaseCredentials.FromConnectionString(cs);
            // CompareTo returning 0 means the parsed credentials match the originals. The password
            // survives parsing, but GetLogText leaves it out.
            Assert.Equal(0, creds.CompareTo(back));
            Assert.Equal("secret", back.Password);
            Assert.DoesNotContain("secret", back.GetLogText());

            // "SSPI" in the user slot switches to integrated security, so no user or password is
            // written, and NotPooled appends Pooling=false.
            var sspi = new ServerCredentials("db1", "SSPI", null);
            Assert.True(sspi.IntegratedSecurity);
            Assert.Equal("Data Source=db1; Integrated Security=SSPI; Pooling=false;", sspi.GetConnectionString(ConnectionPoolOption.NotPooled));
        }

        [Fact]
        public void APasswordWithASemicolonStaysOneValue()
        {
            var cs = new DatabaseCredentials("db1", "Products", "sa", "se;cret").GetConnectionString();
            // DbConnectionStringBuilder parses the string by the standard ADO.NET rules. The
            // semicolon in the password must therefore be quoted in the generated string for it to
            // read back as one value.
            Assert.Equal("se;cret", new System.Data.Common.DbConnectionStringBuilder { ConnectionString = cs }["Password"]);
            Assert.Equal("se;cret", DatabaseCredentials.FromConnectionString(cs).Password);
        }

        [Fact] // the server is tested without the database, so a missing database is not reported as an unreachable server
        public void ServerCredentialsLeaveTheDatabaseOut()
        {
            var creds = new DatabaseCredentials("db1", "MissingDb", "sa", "secret");
            // Without Initial Catalog, a connection can reach the server even when the catalog
            // does not exist, while the full string still names the catalog.
            Assert.Equal("Data Source=db1; User ID=sa; Password=secret;", creds.GetServerConnectionString());
            Assert.Null(creds.GetServerCredentials().Database);
            Assert.Contains("Initial Catalog=MissingDb;", creds.GetConnectionString());
        }

        [Theory]
        [InlineData("Driver={SQL Server};Server=x", SavedConnectionType.Odbc)]
        [InlineData("Provider=SQLOLEDB;Data Source=x", SavedConnectionType.SqlServer_OleDb)]
        [InlineData(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=c:\a\b.mdb", SavedConnectionType.Access)]
        [InlineData("Data Source=x;Initial Catalog=y", SavedConnectionType.SqlServer_Native)]
        [InlineData("", SavedConnectionType.Unknown)]
        public void ResolvesTheConnectionType(string connectionString, SavedConnectionType expected)
        {
            // A Driver key resolves to Odbc, and a Provider's value decides between the OLE DB and
            // Access types. A string with neither is native, and an empty string is Unknown.
            Assert.Equal(expected, SavedConnection.ResolveDbConnectionType(connectionString));
        }

        [Fact]
        public void SavedConnectionExtractsValuesAndProviderIsFixed()
        {
            var saved = new SavedConnection(System.Guid.NewGuid(), "prod", "Data Source=srv; Initial Catalog=Cat1", SavedConnectionType.SqlServer_Native);
            Assert.Equal("srv", saved.DataSource);
            Assert.Equal("Cat1", saved.Catalog);
            // The key is matched with case ignored. A key that is absent, such as Password here,
            // returns false.
            Assert.True(ConnectionUtil.TryExtractFromConnectionString(saved.ConnectionString, "initial catalog", out var cat));
            Assert.Equal("Cat1", cat);
            Assert.False(ConnectionUtil.TryExtractFromConnectionString(saved.ConnectionString, "Password", out _));

            // Only the provider value is replaced and the rest is kept. The Replace evens out the
            // keyword's case, because the test checks only the value.
            Assert.Equal("provider=MSOLEDBSQL;Data Source=x", OleDbUtil.FixConnectionString("provider=SQLOLEDB;Data Source=x").Replace("Provider=", "provider="));
            Assert.True(ConnectionUtil.IsAccessDbConnectionString(ConnectionUtil.GetAccessDbConnectionString(@"C:\data\p.mdb")));
        }

        [Fact]
        public void OdbcConnectionStringIsSplitIntoProperties()
        {
            // The attributes come back in their original order, and the braces are stripped from
            // the Driver value.
            var props = OdbcConnectionString.Parse("Driver={SQL Server};Server=srv;Trusted_Connection=yes").ToList();
            Assert.Equal(new[] { "Driver", "Server", "Trusted_Connection" }, props.Select(p => p.Attribute));
            Assert.Equal("SQL Server", props[0].Value);
        }
    }
}
