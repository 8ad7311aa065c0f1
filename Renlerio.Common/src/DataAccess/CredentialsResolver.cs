using System;
using System.Text;
using System.Data;

using static Renlerio.Common.Configuration.DataConfigSettings;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Common.DataAccess
{
   /// <summary>
   /// Provides services for retrieving connection information used for querying the XMLDb.
   /// </summary>
   public static class CredentialsResolver
   {
      /// <summary>
      /// Name of the role that web sites, at runtime, are assigned to when connecting to the 
      /// xml database.
      /// </summary>
      public const string WebSiteDatabaseRole = "WebConfigUser";

      /// <summary>
      /// Name of the role that applications which need to connection to the xml database
      /// with maximum security access in order to create databases and assign different 
      /// roles to those databases.
      /// </summary>
      public const string DbAdminDatabaseRole = "DbAdminUser";

      /// <summary>
      /// Performs a database query using the DbConfigDbCreds to connect to the XmlDb and to retrieve
      /// the connection information for the specified "databaseId" and to retrieve
      /// information for connecting with role privileges associated with that databaseId.
      /// of the role requested. The values in the databaseId parameter is combined with the role parameter
      /// to look up connection settings for connecting to the XmlDb.
      /// </summary>
      /// <param name="configDbCreds">This DatabaseCredentials object is used for looking up
      /// the connection information in the 'DbConfig' database.</param>
      /// <param name="databaseId">Generally a string formatted GUID corresponding
      /// with a key value in the tblDatabases table.</param>
      /// <param name="databaseRole">Role name used to allow sharing databases with different
      /// connection permissions.</param>
      /// <returns>Provides and instance of a DataConfigSettingsImpl object,
      /// which exposes an accessor for retrieving the appropriate DatabaseCredentials
      /// based on the combination of DatabaseId and Role.</returns>
      public static DataConfigSettingsImpl GetSettingsFromDatabaseId(
         DatabaseCredentials configDbCreds,
         string databaseId,
         string databaseRole)
      {
         DataConfigSettingsImpl settings;
         // The lookup runs through the stored procedure using the config-database credentials. The
         // target database's credentials are never used here.
         var dataCmd = new DataCommand("GetConnectionInfo", CommandType.StoredProcedure)
         {
            Credentials = configDbCreds
         };
         dataCmd.AddParameter("@AssociationID", DataType.NVarChar, 32).Value = databaseId;
         dataCmd.AddParameter("@Role", DataType.SysName).Value = databaseRole;
         // The reader is disposed when the block exits, including when the not-found exception is
         // thrown.
         using (var reader = Data.GetDataReader(dataCmd))
         {
            // Only the first row is used; any further rows are ignored.
            if (reader.Read())
            {
               // Columns are read by position 0 to 5: server, database, user, password, timeout,
               // pooling. The stored procedure's column order must stay in step with these
               // indexes. The server name is passed through SubstituteLocalDbServer together with
               // the machine name taken from the config credentials' server.
               settings = new DataConfigSettingsImpl()
               {
                  Server = DataUtil.SubstituteLocalDbServer(reader.GetString(0), DataUtil.ExtractServerMachineName(configDbCreds.Server)),
                  DatabaseName = reader.GetString(1),
                  UserName = reader.GetString(2),
                  Password = reader.IsDBNull(3) ? null : reader.GetString(3),
                  ConnectionTimeout = reader.GetInt32(4),
                  UsePooling = reader.GetBoolean(5),
               };
            }
            else
            {
               // No row means the id or role has no entry. This is reported as an
               // ArgumentException that names both values.
               throw new ArgumentException(string.Format(
                  "Unable to retrieve connection info.  Role permissions for DatabaseID \"{0}\" " +
                  "may not be established for the \"{1}\" role.",
                  databaseId, databaseRole));
            }
         }
         return settings;
      }

      /// <summary>
      /// Retrieves a DatabaseCredentials object corresponding to the specified databaseId and role.
      /// This method performs a database query using the DbConfigDbCreds to connect to the XmlDb 
      /// and to retrieve the connection information for the specified "databaseId" and to retrieve
      /// information for connecting with role privileges associated with that databaseId.
      /// of the role requested. The values in the databaseId parameter is combined with the role parameter
      /// to look up connection settings for connecting to the XmlDb.
      /// </summary>
      /// <param name="configDbCreds">This DatabaseCredentials object is used for looking up
      /// the connection information in the 'DbConfig' database.</param>
      /// <param name="databaseId">Generally a string formatted GUID corresponding
      /// with a key value in the tblDatabases table.</param>
      /// <param name="databaseRole">Role name used to allow sharing databases with different
      /// connection permissions.</param>
      /// <returns>Provides a new DatabaseCredentails instance corresponding to the database id and role</returns>
      public static DatabaseCredentials GetCredentialsFromDatabaseId(
         DatabaseCredentials configDbCreds,
         string databaseId,
         string databaseRole)
      {
         // The same lookup as above, converted to credentials.
         var x = GetSettingsFromDatabaseId(configDbCreds, databaseId, databaseRole);
         return x.GetCredentials();
      }

      /// <summary>
      /// Retrieves the credentials of contextMap, given the MapID, for communicating with the XmlDb.
      /// This method performs a database query using the DbConfigDbCreds to connect to the XmlDb and to retrieve
      /// the connection information for the specified database map, with the privileges of the
      /// DbAdmin role.
      /// This method is a little different.  It looks up the connection information using the
      /// facilities provided by the DbConfig database.  As long as contextMaps can be deleted
      /// independent of databases, this is the preferred way to look up the connection settings
      /// given the MapID for an Auxiliary XConText contextMap. 
      /// </summary>
      /// <param name="configDbCreds">This DatabaseCredentials object is used for looking up
      /// the connection information in the 'DbConfig' database.</param>
      /// <param name="databaseMapId">Integer ID of the database map.</param>
      /// <returns>DatabaseCredentials for the specified database map and the DbAdmin role.
      /// An ArgumentException is thrown if the combination is not found.</returns>
      public static DatabaseCredentials GetCredentialsFromDatabaseMapId(
         DatabaseCredentials configDbCreds,
         int databaseMapId)
      {            
         DatabaseCredentials result = null;
         var dataCmd = new DataCommand("GetConnectionInfoByMapID", CommandType.StoredProcedure)
         {
            Credentials = configDbCreds
         };
         dataCmd.AddParameter("@DatabaseMapID", DataType.Int).Value = databaseMapId;
         // The role is always DbAdminUser. Callers cannot choose a different role for lookups by
         // map id.
         dataCmd.AddParameter("@Role", DataType.NVarChar, 128).Value = DbAdminDatabaseRole;
         using (var reader = Data.GetDataReader(dataCmd))
         {
            if (reader.Read())
            {
               // The same server substitution as in the lookup by database id, based on the config
               // credentials' server.
               string server = DataUtil.SubstituteLocalDbServer(reader.GetString(0), DataUtil.ExtractServerMachineName(configDbCreds.Server));
               // Only columns 0 to 3 are read. The last two constructor arguments are always -1,
               // and no timeout or pooling column is read.
               result = new DatabaseCredentials(
                  server,
                  reader.GetString(1),
                  reader.GetString(2),
                  reader.IsDBNull(3) ? null : reader.GetString(3),
                  -1, -1);
            }
            else
            {
               // No row means the map id has no entry for the DbAdmin role, reported as an
               // ArgumentException.
               throw new ArgumentException(string.Format(
                  "Unable to retrieve connection info.  Role permissions for DatabaseMapID \"{0}\" " +
                  "may not be established for the \"{1}\" role.",
                  databaseMapId, DbAdminDatabaseRole));
            }
         }
         return result;

      }
   }
}
