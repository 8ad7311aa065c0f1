/*
 * Keeps an in-memory set of saved connections keyed by GUID and loads or saves it from an XML file
 * or from the CT_SavedConnection table over Access, OleDb or native SQL Server. The private
 * constructor records a source type, a source and a publish set id, and Save later uses them to
 * choose a target. The file and database loaders both turn the stored "data" value into
 * environment and connection-string pairs with parseConnectionStrings. serializeConnectionStrings
 * builds the reverse form when saving. Set and Remove change the dictionary and mark the set
 * dirty. Removals are kept in a pending list so a database save can delete those rows inside the
 * same transaction that upserts the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Utility;

namespace Renlerio.Common.DataAccess
{
  public sealed class SavedConnectionSet
  {
    /// <summary>
    /// Both default paths are computed once, when the type is first used, and have environment
    /// variables expanded.
    /// </summary>
    public static readonly string DefaultSavedConnectionLocation =
      Environment.ExpandEnvironmentVariables(Path.Combine(NamedPath.RenlerioAppDataPath, "GlobalConnections.xml"));

    public static readonly string DefaultDCSavedConnectionLocation =
      Environment.ExpandEnvironmentVariables(Path.Combine(NamedPath.RenlerioAppDataPath, "DesignCenterConnections.xml"));

    /// <summary>
    /// Matches one serialized entry. ENV is word characters or empty, and CXN is the rest of the
    /// string, newlines included because of Singleline. For example, "ENV:Prod,CXN:Server=x" gives
    /// ("Prod", "Server=x") and "ENV:,CXN:abc" gives ("", "abc").
    /// </summary>
    private static readonly Regex RegexConnectionEntry = new Regex(
      @"^ENV:(?'ENV'\w+|.{0}),CXN:(?'CXN'.*)$", RegexOptions.Singleline);

    /// <summary>
    /// Keyed by SavedConnection.ConnectionId, so setting a connection with an existing id replaces
    /// the old entry.
    /// </summary>
    private readonly Dictionary<Guid, SavedConnection> _items = new Dictionary<Guid, SavedConnection>();
    /// <summary>
    /// Ids removed since the last successful database save; saveToDatabase deletes their rows and
    /// clears this list only after commit.
    /// </summary>
    private readonly List<Guid> _deletedItems = new List<Guid>();

    /// <summary>
    /// These three fields decide where Save writes. File and empty sets use publish set id -1, and
    /// family sets use 0.
    /// </summary>
    private readonly SavedConnectionsSourceType _sourceType;
    private readonly string _source;
    private readonly int _publishSetId;

    private SavedConnectionSet(SavedConnectionsSourceType sourceType, string source, int publishSetId, SavedConnectionFilter filter)
    {
      _sourceType = sourceType;
      _source = source;
      _publishSetId = publishSetId;
      Filter = filter;
    }

    /// <summary>
    /// A set with source type None cannot be saved: Save throws InvalidOperationException.
    /// </summary>
    public static SavedConnectionSet CreateEmpty(SavedConnectionFilter filter = SavedConnectionFilter.Standard)
    {
      return new SavedConnectionSet(SavedConnectionsSourceType.None, null, -1, filter);
    }


    /// <summary>
    /// Nothing is read here; the set starts empty and Save writes to fileName.
    /// </summary>
    public static SavedConnectionSet CreateNew(string fileName)
    {
      return new SavedConnectionSet(SavedConnectionsSourceType.FilePath, fileName, -1, SavedConnectionFilter.Standard);
    }

    public static SavedConnectionSet LoadFromFile()
    {
      return LoadFromFile(DefaultSavedConnectionLocation);
    }

    /// <summary>
    /// Returns null when no connection has that name, including when the file is missing or cannot
    /// be read, because LoadFromFile then returns an empty set.
    /// </summary>
    public static string GetConnectionStringFromFile(string connectionName, string xmlFilePath)
    {
      var savedConnections = LoadFromFile(xmlFilePath);
      var savedConnection = savedConnections.Connections.FirstOrDefault(x => x.ConnectionName.AreEqual(connectionName));
      return savedConnection?.ConnectionString;
    }
    /// <summary>
    /// The returned set always carries fileName as its source, even when the file is missing, so a
    /// later Save creates that file.
    /// </summary>
    public static SavedConnectionSet LoadFromFile(string fileName)
    {
      var cxnSet = new SavedConnectionSet(SavedConnectionsSourceType.FilePath, fileName, -1, SavedConnectionFilter.Standard);

      var expandedFileName = Environment.ExpandEnvironmentVariables(fileName);

      try
      {
        // A missing file throws FileNotFoundException and yields an empty set silently. Other
        // failures, such as a missing "connections" root element, are logged, and the set keeps
        // whatever was added before the failure.
        var document = XDocument.Load(expandedFileName);

        var savedCxnElements =
          from cn in document.Element("connections").Elements("connection")
          select new
          {
            Id = cn.Attribute("id")?.Value,

            Name = cn.Attribute("name")?.Value,
            Type = cn.Attribute("type")?.Value,
            IsDisabled = cn.Attribute("isDisabled")?.Value,
            IsFamily = cn.Attribute("isFamily")?.Value,

            Data = cn.Attribute("data")?.Value,
            DateLastAccessed = cn.Attribute("lastAccessed")?.Value
          };

        foreach (var cn in savedCxnElements)
        {
          try
          {
            // Without an id attribute a fresh GUID is made, so the id changes on every load until
            // the set is saved. A malformed id throws and only this element is skipped.
            var id = string.IsNullOrEmpty(cn.Id) ? Guid.NewGuid() : new Guid(cn.Id);

            var name = cn.Name;
            var type = cn.Type.ToEnumValue(SavedConnectionType.Unknown);
            var isDisabled = !string.IsNullOrEmpty(cn.IsDisabled) && bool.Parse(cn.IsDisabled);
            var isFamily = !string.IsNullOrEmpty(cn.IsFamily) && bool.Parse(cn.IsFamily);

            // Decryption or parse failures here throw into the per-element catch, and the element
            // is dropped.
            var data = parseConnectionStrings(cn.Data).ToArray();
            DateTime? lastAccessed = cn.DateLastAccessed != null ? DateTime.Parse(cn.DateLastAccessed) : default(DateTime?);

            // An element with no data gives an empty array, and All over an empty array is true.
            // Such an element is therefore skipped unless CalcIsRuntimeConnectionString accepts
            // its type. A nameless element is always skipped.
            if (string.IsNullOrEmpty(name) || (data.All(x => string.IsNullOrEmpty(x.connectionString)) && !SavedConnection.CalcIsRuntimeConnectionString(type)))
              continue;

            var item = new SavedConnection(id, name, data, type) { IsDisabled = isDisabled, IsFamily = isFamily, DateLastAccessed = lastAccessed };
            // If two elements share an id, the later one replaces the earlier.
            cxnSet.Set(item);
          }
          catch (Exception)
          {
            // Ignore errors; if an individual element is corrupt then it won't get in the set
          }
        }

        // Set marked the set dirty for each loaded element; loading alone should not count as a
        // change.
        cxnSet.IsDirty = false;
      }
      catch (FileNotFoundException)
      {
        // Ignore the exception; we return an empty set as a placeholder
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to retrieve saved connections");
      }

      return cxnSet;
    }

    /// <summary>
    /// Reads with the native SQL Server command through the data context's credentials. The set has
    /// no connection string as its source.
    /// </summary>
    public static SavedConnectionSet LoadFromDatabase(DataContext dataContext, int publishSetId)
    {
      try
      {
        var cxnSet = loadFromDatabaseImpl(
          () => new SavedConnectionSet(SavedConnectionsSourceType.DatabaseConnectionString, null, publishSetId, SavedConnectionFilter.Standard),
          () => DataConnection.Acquire(dataContext.GetCredentials()),
          cn => getCommand_RetrieveConnections(SavedConnectionType.SqlServer_Native, cn, publishSetId, SavedConnectionFilter.Standard)
          );

        // ReadOnly is set only after loading, because Set calls checkReadOnly while items are
        // added. From here on, Set and Save throw.
        cxnSet.ReadOnly = true;
        return cxnSet;
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to retrieve saved connections from Web Configurator database.");
      }

      // Any failure is logged and an empty, unsaveable set is returned instead of an exception.
      return CreateEmpty(SavedConnectionFilter.Standard);
    }

    /// <summary>
    /// The provider type is resolved from the connection string, and the same type picks the
    /// connection class and the SQL dialect.
    /// </summary>
    public static SavedConnectionSet LoadFromDatabase(string connectionString, int publishSetId)
    {
      try
      {
        var cxnType = SavedConnection.ResolveDbConnectionType(connectionString);
        var cxnSet = loadFromDatabaseImpl(
          () => new SavedConnectionSet(SavedConnectionsSourceType.DatabaseConnectionString, connectionString, publishSetId, SavedConnectionFilter.Standard),
          () => getConnection(cxnType, connectionString),
          cn => getCommand_RetrieveConnections(cxnType, cn, publishSetId, SavedConnectionFilter.Standard)
          );

        cxnSet.IsDirty = false;
        return cxnSet;
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to retrieve saved connections.");
      }

      return CreateEmpty(SavedConnectionFilter.Standard);
    }

    public static SavedConnectionSet LoadFamily(string connectionString)
    {
      try
      {
        // This exception is caught below, so the caller gets an empty Family set and a logged
        // message.
        if (!DataUtil.IsDesignCenterDatabase(connectionString))
          throw new Exception("The specified database is not a Design Center database; unable to retrieve family connections.");

        var cxnType = SavedConnection.ResolveDbConnectionType(connectionString);
        var cxnSet = loadFromDatabaseImpl(
          () => new SavedConnectionSet(SavedConnectionsSourceType.DatabaseFamily, connectionString, 0, SavedConnectionFilter.Family),
          () => getConnection(cxnType, connectionString),
          cn => getCommand_RetrieveConnections(cxnType, cn, 0, SavedConnectionFilter.Family)
          );

        cxnSet.IsDirty = false;
        return cxnSet;
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to retrieve family connections.");
      }

      return CreateEmpty(SavedConnectionFilter.Family);
    }

    /// <summary>
    /// Returns SavedConnection.Empty when the lookup fails or no row matches; it never throws.
    /// </summary>
    public static SavedConnection ResolveConnection(DataContext dataContext, int publishSetId, Guid connectionId)
    {
      var cxn = SavedConnection.Empty;

      try
      {
        // The acquired connection is disposed by retrieveSingleFromDatabase.
        var cn = DataConnection.Acquire(dataContext.GetCredentials());
        cxn = retrieveSingleFromDatabase(cn, SavedConnectionType.SqlServer_Native, publishSetId, connectionId);
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to resolve saved connection in Web Configurator database.");
      }

      return cxn;
    }

    public static SavedConnection ResolveConnection(string connectionString, int publishSetId, Guid connectionId)
    {
      var cxn = SavedConnection.Empty;

      try
      {
        var cxnType = SavedConnection.ResolveDbConnectionType(connectionString);
        var cn = getConnection(cxnType, connectionString);
        cxn = retrieveSingleFromDatabase(cn, cxnType, publishSetId, connectionId);
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to resolve saved connection.");
      }

      return cxn;
    }

    /// <summary>
    /// The connection is opened before the set is created, so a connection failure throws before
    /// any set exists. Exceptions propagate to the public loaders, which log them.
    /// </summary>
    private static SavedConnectionSet loadFromDatabaseImpl(
      Func<SavedConnectionSet> fnCreateConnectionSet, Func<IDbConnection> fnGetConnection, Func<IDbConnection, IDbCommand> fnGetCommand)
    {
      using (IDbConnection cn = fnGetConnection())
      {
        var cxnSet = fnCreateConnectionSet();

        using (var command = fnGetCommand(cn))
        using (var dr = command.ExecuteReader(CommandBehavior.CloseConnection))
        {
          while (dr.Read())
          {
            // Unlike the file loader, one bad row throws here and aborts the whole load.
            var item = createFromReader(dr);
            cxnSet.Set(item);
          }
        }

        // Set marked each loaded row dirty, so the flag is reset after reading.
        cxnSet.IsDirty = false;
        return cxnSet;
      }
    }

    /// <summary>
    /// Takes ownership of cn and disposes it. Only the first row read is used.
    /// </summary>
    private static SavedConnection retrieveSingleFromDatabase(IDbConnection cn, SavedConnectionType connectionType, int publishSetId, Guid connectionId)
    {
      SavedConnection cxn = SavedConnection.Empty;

      try
      {
        using (cn)
        using (var command = getCommand_RetrieveSingleConnection(connectionType, cn, publishSetId, connectionId))
        using (var dr = command.ExecuteReader(CommandBehavior.CloseConnection))
        {
          if (dr.Read())
          {
            cxn = createFromReader(dr);
          }
        }
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Unable to resolve saved connection.");
      }

      return cxn;
    }

    /// <summary>
    /// The ordinals follow the column order of the SELECT statements in getCommandSql_*; changing
    /// either one means changing the other. ConnectionID is read as a string and must be a valid
    /// GUID text.
    /// </summary>
    private static SavedConnection createFromReader(IDataReader dr)
    {
      var connectionId = dr.GetString(COL_CXN_ID);
      var connectionName = dr.GetString(COL_CXN_NAME);
      var connectionType = dr.GetString(COL_CXN_TYPE);
      var isDisabled = dr.GetBoolean(COL_IS_DISABLED);
      var isFamily = dr.GetBoolean(COL_IS_FAMILY);
      var data = dr.GetString(COL_DATA);
      DateTime? lastAccessed = dr.IsDBNull(COL_LAST_ACCESSED) ? default(DateTime?) : dr.GetDateTime(COL_LAST_ACCESSED);

      var cxnStrings = parseConnectionStrings(data);

      var item = new SavedConnection(
          new Guid(connectionId),
          connectionName,
          cxnStrings.ToArray(),
          connectionType.ToEnumValue(SavedConnectionType.Unknown)
          ) {
        IsDisabled = isDisabled,
        IsFamily = isFamily,
        DateLastAccessed = lastAccessed
      };

      return item;
    }

    /// <summary>
    /// Read-only sets throw before any write. Both database source types save through the stored
    /// connection string.
    /// </summary>
    public void Save()
    {
      checkReadOnly();

      switch (_sourceType)
      {
        case SavedConnectionsSourceType.FilePath:
          saveToFile(_source);
          break;

        case SavedConnectionsSourceType.DatabaseConnectionString:
        case SavedConnectionsSourceType.DatabaseFamily:
          saveToDatabase(_source, _publishSetId, Filter);
          break;

        default:
          throw new InvalidOperationException("Unable to save a SavedConnectionSet that has no source type specified.");
      }
    }

    /// <summary>
    /// A connection with no strings is stored as an empty string. parseConnectionStrings turns that
    /// back into no entries.
    /// </summary>
    private string serializeConnectionStrings(SavedConnection cxn)
    {
      if (cxn.Count == 0)
        return string.Empty;

      // A single default-environment string is stored encrypted as-is, with no ENV prefix. The
      // parser's single-entry branch reads it back as ("", string).
      if ((1 == cxn.Count) && cxn.HasEnvironment(""))
      {
        return StringEncryptor.Encrypt(cxn.ConnectionString);
      }
      else
      {
        // Otherwise each pair becomes a line like "ENV:Prod,CXN:..." joined by CRLF and then
        // encrypted as a whole. A single pair with environment "Prod" therefore also takes this
        // form.
        var cxnStringBuilder = new DelimitedString("\r\n");

        foreach (var item in cxn.EnumConnectionStrings())
        {
          cxnStringBuilder.Append("ENV:" + item.Item1 + ",CXN:" + item.Item2);
        }

        return StringEncryptor.Encrypt(cxnStringBuilder.ToString());
      }
    }

    /// <summary>
    /// Yields pairs lazily, so decryption runs only when the result is enumerated. The callers
    /// materialize it at once with ToArray.
    /// </summary>
    private static IEnumerable<(string environment, string connectionString)> parseConnectionStrings(string serializedData)
    {
      if (string.IsNullOrWhiteSpace(serializedData))
        yield break;

      var decryptedData = StringEncryptor.Decrypt(serializedData);
      var entries = decryptedData.Split(new[] { "\r\n" }, StringSplitOptions.None);
      if (entries.Length == 0)
        yield break;

      // With one line, text that does not match the ENV/CXN pattern is taken as a bare connection
      // string for the empty environment.
      if (1 == entries.Length)
      {
        var match = RegexConnectionEntry.Match(entries[0]);
        yield return match.Success ? (match.Groups["ENV"].Value, match.Groups["CXN"].Value) : ("", entries[0]);
      }
      else
      {
        // With several lines, any line that does not match is dropped.
        foreach (var entry in entries)
        {
          var match = RegexConnectionEntry.Match(entry);
          if (match.Success)
            yield return (match.Groups["ENV"].Value, match.Groups["CXN"].Value);
        }
      }
    }

    /// <summary>
    /// Rewrites the whole file from the current items, so removed connections disappear without
    /// using _deletedItems.
    /// </summary>
    private void saveToFile(string fileName)
    {
      var expandedFileName = Environment.ExpandEnvironmentVariables(fileName);

      var document = new XDocument(
        new XElement("connections",
          from cxn in Connections
          select new XElement("connection",
            new XAttribute("id", cxn.ConnectionId),
            new XAttribute("name", cxn.ConnectionName),
            new XAttribute("type", cxn.ConnectionType),
            cxn.DateLastAccessed.HasValue ? new XAttribute("lastAccessed", cxn.DateLastAccessed) : null,
            cxn.IsDisabled ? new XAttribute("isDisabled", cxn.IsDisabled) : null,
            cxn.IsFamily ? new XAttribute("isFamily", cxn.IsFamily) : null,
            !cxn.IsDatabaseConnection ? new XAttribute("isDatabaseConnection", cxn.IsDatabaseConnection) : null,
            new XAttribute("data", serializeConnectionStrings(cxn))
          )
        )
      );

      document.Save(expandedFileName, SaveOptions.None);
    }

    /// <summary>
    /// Loads the stored rows for this publish set and filter into a DataTable, applies deletions
    /// and upserts in memory, and pushes the differences inside one transaction.
    /// </summary>
    private void saveToDatabase(string connectionString, int publishSetId, SavedConnectionFilter filter)
    {
      var cxnType = SavedConnection.ResolveDbConnectionType(connectionString);

      using (IDbConnection cn = getConnection(cxnType, connectionString))
      {
        var trans = cn.BeginTransaction();

        try
        {
          using (var command = getCommand_RetrieveConnections(cxnType, cn, publishSetId, filter))
          {
            command.Transaction = trans;

            var dtConnections = getConnections(cxnType, command);
            // Rows are found by the "D" text form of the id, the same form written into
            // ConnectionID.
            Func<Guid, DataRow[]> fpRows = id => dtConnections.Select("ConnectionID = '" + id.ToString("D") + "'");

            foreach (var id in _deletedItems)
            {
              var rows = fpRows(id);
              foreach (var dr in rows)
              {
                dr.Delete();
              }
            }

            foreach (var item in this.Connections)
            {
              var rows = fpRows(item.ConnectionId);
              // Existing rows are updated in place. Ids without a row get a new row, which is
              // added to the table after editing so the adapter inserts it.
              var dr = rows.Length == 0 ? dtConnections.NewRow() : rows[0];

              Action<DataRow, string, object> fpExchange = (r, fldName, value) => { if (r[fldName] != value) r[fldName] = value; };

              dr.BeginEdit();
              // PublishSetID is always assigned so that new rows carry it.
              dr["PublishSetID"] = publishSetId;
              fpExchange(dr, "ConnectionID", item.ConnectionId.ToString("D"));
              fpExchange(dr, "ConnectionName", item.ConnectionName);
              fpExchange(dr, "ConnectionType", item.ConnectionType.ToString());
              fpExchange(dr, "IsDatabaseConnection", item.IsDatabaseConnection);
              fpExchange(dr, "IsDisabled", item.IsDisabled);
              fpExchange(dr, "IsFamily", item.IsFamily);
              fpExchange(dr, "Data", serializeConnectionStrings(item));
              dr.EndEdit();

              if (rows.Length == 0)
                dtConnections.Rows.Add(dr);
            }

            pushChanges(dtConnections, cxnType, cn, trans, publishSetId, filter);
          }

          // Pending deletions are cleared only after commit, so after a rollback they remain for
          // the next Save.
          trans.Commit();

          _deletedItems.Clear();
        }
        catch (Exception ex)
        {
          Log.WriteException(ex, "Error saving connections to database");

          // The error is logged, the transaction is rolled back, and the exception is rethrown to
          // the caller of Save.
          trans.Rollback();
          throw;
        }
      }
    }

    /// <summary>
    /// Enumerates the live dictionary values, so changing the set during enumeration throws.
    /// </summary>
    public IEnumerable<SavedConnection> Connections { get { return _items.Select(item => item.Value); } }
    public SavedConnection this[Guid connectionId] { get { return Get(connectionId); } }
    public SavedConnection this[string connectionName] { get { return Get(connectionName); } }

    public int Count { get { return _items.Count; } }

    public bool Contains(Guid connectionId)
    {
      return _items.ContainsKey(connectionId);
    }

    /// <summary>
    /// Set true by Set and Remove and reset to false by the loaders. Clear and Save leave it as it
    /// is.
    /// </summary>
    public bool IsDirty { get; set; }
    public bool ReadOnly { get; private set; }
    public SavedConnectionFilter Filter { get; }

    public bool TryGet(Guid connectionId, out SavedConnection result)
    {
      return _items.TryGetValue(connectionId, out result);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id; TryGet avoids that.
    /// </summary>
    public SavedConnection Get(Guid connectionId)
    {
      return _items[connectionId];
    }

    /// <summary>
    /// Returns the first connection whose name AreEqual matches, or null if none does.
    /// </summary>
    public SavedConnection Get(string connectionName)
    {
      SavedConnection result = null;
      foreach (var item in Connections)
      {
        if (item.ConnectionName.AreEqual(connectionName))
        {
          result = item;
          break;
        }
      }

      return result;
    }

    public void Set(Guid connectionId, string connectionName, string connectionString, SavedConnectionType connectionType)
    {
      Set(new SavedConnection(connectionId, connectionName, connectionString, connectionType));
    }

    /// <summary>
    /// Adds the connection or replaces the one with the same id, and marks the set dirty; read-only
    /// sets throw.
    /// </summary>
    public void Set(SavedConnection connection)
    {
      checkReadOnly();

      _items[connection.ConnectionId] = connection;

      IsDirty = true;
    }

    /// <summary>
    /// The id is recorded even if it was not present, so a database save issues a delete for any
    /// matching row.
    /// </summary>
    public void Remove(Guid connectionId)
    {
      _items.Remove(connectionId);
      _deletedItems.Add(connectionId);

      IsDirty = true;
    }

    /// <summary>
    /// Only the dictionary is emptied; no ids are recorded for deletion and IsDirty is left as it
    /// is.
    /// </summary>
    public void Clear()
    {
      _items.Clear();
    }

    private void checkReadOnly()
    {
      if (ReadOnly)
        throw new InvalidOperationException("Unable to update or save a readonly saved connection set.");
    }

    /// <summary>
    /// Returns an opened connection that the caller must dispose. Access and SqlServer_OleDb both
    /// use OleDb, and any other type throws ArgumentOutOfRangeException.
    /// </summary>
    private static IDbConnection getConnection(SavedConnectionType connectionType, string connectionString)
    {
      IDbConnection cn;

      switch (connectionType)
      {
        case SavedConnectionType.Access:
          cn = new OleDbConnection(connectionString);
          break;

        case SavedConnectionType.SqlServer_OleDb:
          cn = new OleDbConnection(connectionString);
          break;

        case SavedConnectionType.SqlServer_Native:
          cn = new SqlConnection(connectionString);
          break;

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }

      cn.Open();

      return cn;
    }

    /// <summary>
    /// The casts hold because the command was created on a connection from getConnection with the
    /// same type.
    /// </summary>
    private static DataTable getConnections(SavedConnectionType connectionType, IDbCommand command)
    {
      DataTable dtCxn = new DataTable();
      IDbDataAdapter adapter = getAdapter(connectionType);

      switch (connectionType)
      {
        case SavedConnectionType.Access:
        case SavedConnectionType.SqlServer_OleDb:
          var oledbAdapter = (OleDbDataAdapter)adapter;
          oledbAdapter.SelectCommand = (OleDbCommand)command;
          oledbAdapter.Fill(dtCxn);
          break;

        case SavedConnectionType.SqlServer_Native:
          var sqlAdapter = (SqlDataAdapter)adapter;
          sqlAdapter.SelectCommand = (SqlCommand)command;
          sqlAdapter.Fill(dtCxn);
          break;

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }

      return dtCxn;
    }

    private static IDbDataAdapter getAdapter(SavedConnectionType connectionType)
    {
      switch (connectionType)
      {
        case SavedConnectionType.Access:
        case SavedConnectionType.SqlServer_OleDb:
          return new OleDbDataAdapter();

        case SavedConnectionType.SqlServer_Native:
          return new SqlDataAdapter();

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }
    }

    /// <summary>
    /// A fresh adapter gets the same SELECT as the fill, so its command builder can derive INSERT,
    /// UPDATE and DELETE statements for the table. The select must join the open transaction on the
    /// same connection.
    /// </summary>
    private static void pushChanges(DataTable data, SavedConnectionType connectionType, IDbConnection cn, IDbTransaction trans, int publishSetId, SavedConnectionFilter filter)
    {
      var adapter = getAdapter(connectionType);

      switch (connectionType)
      {
        case SavedConnectionType.Access:
        case SavedConnectionType.SqlServer_OleDb:
          var oledbAdapter = (OleDbDataAdapter)adapter;
          oledbAdapter.SelectCommand = (OleDbCommand)getCommand_RetrieveConnections(connectionType, cn, publishSetId, filter);
          oledbAdapter.SelectCommand.Transaction = (OleDbTransaction)trans;

          // The builder is kept alive around Update because it supplies the generated commands.
          // The bracket quotes wrap column names in OleDb SQL.
          using (var builder = new OleDbCommandBuilder(oledbAdapter))
          {
            builder.QuotePrefix = "[";
            builder.QuoteSuffix = "]";
            oledbAdapter.Update(data);
          }
          break;

        case SavedConnectionType.SqlServer_Native:
          var sqlAdapter = (SqlDataAdapter)adapter;
          sqlAdapter.SelectCommand = (SqlCommand)getCommand_RetrieveConnections(connectionType, cn, publishSetId, filter);
          sqlAdapter.SelectCommand.Transaction = (SqlTransaction)trans;
          using (var builder = new SqlCommandBuilder(sqlAdapter))
          {
            sqlAdapter.Update(data);
          }
          break;

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }
    }

    /// <summary>
    /// Parameters are added in the same order as the placeholders. OleDb binds the positional "?"
    /// markers by order, not by name, so the order must not change.
    /// </summary>
    private static IDbCommand getCommand_RetrieveConnections(SavedConnectionType connectionType, IDbConnection cn, int publishSetId, SavedConnectionFilter filter)
    {
      var command = cn.CreateCommand();
      command.CommandText = getCommandSql_RetrieveConnections(connectionType);

      var parPubId = command.CreateParameter();
      parPubId.ParameterName = "@publishSetId";
      parPubId.DbType = DbType.Int32;
      parPubId.Value = publishSetId;
      parPubId.Direction = ParameterDirection.Input;
      command.Parameters.Add(parPubId);

      var parIsFamily = command.CreateParameter();
      parIsFamily.ParameterName = "@isFamily";
      parIsFamily.DbType = DbType.Boolean;
      // The Standard filter passes false and Family passes true, so the two kinds never mix in one
      // set.
      parIsFamily.Value = filter == SavedConnectionFilter.Family;
      parIsFamily.Direction = ParameterDirection.Input;
      command.Parameters.Add(parIsFamily);

      return command;
    }

    private static IDbCommand getCommand_RetrieveSingleConnection(SavedConnectionType connectionType, IDbConnection cn, int publishSetId, Guid connectionId)
    {
      var command = cn.CreateCommand();
      command.CommandText = getCommandSql_RetrieveSingleConnection(connectionType);

      var parPubId = command.CreateParameter();
      parPubId.ParameterName = "@publishSetId";
      parPubId.DbType = DbType.Int32;
      parPubId.Value = publishSetId;
      parPubId.Direction = ParameterDirection.Input;
      command.Parameters.Add(parPubId);

      var parCxnId = command.CreateParameter();
      parCxnId.ParameterName = "@connectionId";
      parCxnId.DbType = DbType.String;
      // The id is passed as "D"-format text to match how ConnectionID is stored and read.
      parCxnId.Value = connectionId.ToString("D");
      parCxnId.Direction = ParameterDirection.Input;
      command.Parameters.Add(parCxnId);

      return command;
    }

    /// <summary>
    /// Both dialects select the same nine columns in the same order that the COL_ constants index.
    /// </summary>
    private static string getCommandSql_RetrieveConnections(SavedConnectionType connectionType)
    {
      switch (connectionType)
      {
        case SavedConnectionType.Access:
        case SavedConnectionType.SqlServer_OleDb:
          return "SELECT PublishSetID, ConnectionID, ConnectionName, ConnectionType, IsDatabaseConnection, IsDisabled, IsFamily, Data, LastAccessed FROM CT_SavedConnection WHERE PublishSetID = ? AND IsFamily = ? ORDER BY LastAccessed DESC, ConnectionName ASC";

        case SavedConnectionType.SqlServer_Native:
          return "SELECT PublishSetID, ConnectionID, ConnectionName, ConnectionType, IsDatabaseConnection, IsDisabled, IsFamily, Data, LastAccessed FROM CT_SavedConnection WHERE PublishSetID = @publishSetId AND IsFamily = @isFamily ORDER BY LastAccessed DESC, ConnectionName ASC";

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }
    }

    private static string getCommandSql_RetrieveSingleConnection(SavedConnectionType connectionType)
    {
      switch (connectionType)
      {
        case SavedConnectionType.Access:
        case SavedConnectionType.SqlServer_OleDb:
          return "SELECT PublishSetID, ConnectionID, ConnectionName, ConnectionType, IsDatabaseConnection, IsDisabled, IsFamily, Data, LastAccessed FROM CT_SavedConnection WHERE PublishSetID = ? AND ConnectionID = ?";

        case SavedConnectionType.SqlServer_Native:
          return "SELECT PublishSetID, ConnectionID, ConnectionName, ConnectionType, IsDatabaseConnection, IsDisabled, IsFamily, Data, LastAccessed FROM CT_SavedConnection WHERE PublishSetID = @publishSetId AND ConnectionID = @connectionId";

        default:
          throw new ArgumentOutOfRangeException("connectionType");
      }
    }

    /// <summary>
    /// Ordinal positions in the SELECT column list; createFromReader reads by these indexes.
    /// </summary>
    private const int COL_PUBSETID = 0;
    private const int COL_CXN_ID = 1;
    private const int COL_CXN_NAME = 2;
    private const int COL_CXN_TYPE = 3;
    private const int COL_IS_DB_CXN = 4;
    private const int COL_IS_DISABLED = 5;
    private const int COL_IS_FAMILY = 6;
    private const int COL_DATA = 7;
    private const int COL_LAST_ACCESSED = 8;

    /// <summary>
    /// Lists the same columns in the same order as the queries above.
    /// </summary>
    private const string BaseConnectionQuery = "SELECT PublishSetID, ConnectionID, ConnectionName, ConnectionType, IsDatabaseConnection, IsDisabled, IsFamily, Data, LastAccessed FROM CT_SavedConnection";
  }
}
