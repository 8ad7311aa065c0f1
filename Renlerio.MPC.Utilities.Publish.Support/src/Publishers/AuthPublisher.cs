/*
 * Stages and publishes the three authorization tables named in _authTables, and removes their rows
 * from a target site, either for one publish set or entirely. Staging clears the auth staging
 * folder, passes it to the base class StageTables and returns the filled manifest. Publishing
 * sends the manifest's auth tables to PublishTables over the target site's connection. Each of the
 * four entry points first sets Status to Running, then to Successful, to Cancelled when a Notify
 * call or a helper returns false, or to Failed before rethrowing an exception.
 */
using System;
using System.Collections.Generic;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Utilities.Publish.Support.Configuration;
using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
  /// <summary>
  /// Identifies itself to the base class through FriendlyName, TableGroup "auth" and
  /// TablePublisherType.Auth.
  /// </summary>
  sealed class AuthPublisher : DataPublisherBase
  {
    #region Fields

    #endregion // Fields

    #region Properties

    public override string FriendlyName { get { return "AuthPublisher"; } }
    internal override string TableGroup { get{ return "auth"; } }
    internal override TablePublisherType TablePublisherType
    {
      get
      {
        return TablePublisherType.Auth;
      }
    }

    #endregion // Properties

    #region Constructors

    public AuthPublisher(PublishContextBase context, Verbosity maxEventVerbosity) : 
      base(context, maxEventVerbosity) {}

    #endregion // Constructors

    #region Non-public Members

    /// <summary>
    /// These names keep their schema prefix. Their order is the order in which execForAuthTables
    /// runs its commands and in which GetTableMap adds its keys.
    /// </summary>
    static readonly string[] _authTables = new string[]
    {
      "dbo.CT_AuthSecurableTag",
      "dbo.CT_AuthAccess",
      "dbo.CT_AuthSecurable"
    };

    protected override SimpleLookup GetTableMap()
    {
      SimpleLookup tableMap = new SimpleLookup();

      foreach(string authTable in _authTables)
      {
        // Keeps the text after the first dot, so "dbo.CT_AuthAccess" maps to "CT_AuthAccess" on
        // both sides. A name without a dot gives IndexOf -1, so Substring(0) keeps the whole name.
        string currentTableName = authTable.Substring(authTable.IndexOf('.') + 1);
        tableMap.Add(currentTableName, currentTableName);
      }

      return tableMap;
    }

    /// <summary>
    /// Both sets hold only the bare name CT_AuthAccess, in the same form that GetTableMap produces.
    /// The other two auth tables are in neither set.
    /// </summary>
    protected override HashSet<string> GetSeriesIdAllTables()
    {
      return new HashSet<string>() { "CT_AuthAccess" };
    }
    protected override HashSet<string> GetSeriesIdIndependentTables()
    {
      return new HashSet<string>() { "CT_AuthAccess" };
    }

    protected override PublishManifest OnStageData()
    {
      Status = PublisherStatus.Running;
      
      try
      {
        // Staging needs an MpcContext. Any other context makes this cast throw
        // InvalidCastException, which the catch records as Failed.
        MpcContext pubContext = (MpcContext)Context;

        NotifyTask(PublishTaskEvent.Staging);
        if(!Notify("Auth staging started.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        string destDir = pubContext.GetStagingFolder(NamedStagingFolder.Auth);

        PublishManifest manifest       = pubContext.CreateManifest();

        if(!Notify("Clearing auth staging folder.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        // Runs after the manifest is created and before StageTables receives the folder, so files
        // left from an earlier run are removed first.
        DirectoryExt.Clear(destDir);

        if(!Notify("Database auth folder cleared.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        if(!Notify("Staging auth tables.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        // A false result from StageTables is handled the same way as a refused Notify, as a
        // cancel.
        if(!StageTables(manifest, pubContext, destDir))
        {
          goto UserCancel;
        }
        if(!Notify("Auth tables staged.", PublishEventType.Phase, string.Empty))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        if(!Notify("Auth staging completed.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        NotifyTask(PublishTaskEvent.StagingCompleted);

        Status = PublisherStatus.Successful;
        return manifest;
      }
      catch(Exception)
      {
        Status = PublisherStatus.Failed;
        throw;
      }

    // Reached only by goto from inside the try. A cancel is not an exception, so the caller gets
    // null and Status Cancelled instead of a manifest.
    UserCancel:

      Status = PublisherStatus.Cancelled;
      return null;
    }

    protected override void OnPublish(PublishManifest manifest)
    {
      Status = PublisherStatus.Running;

      try
      {
        // A null manifest throws here inside the try, so Status also ends as Failed.
        if(manifest == null)
        {
          throw new ArgumentNullException("manifest", "You must supply a PublishManifest to publish database tables.");
        }
        // Publishing runs under a StagedContext, while staging casts to MpcContext.
        StagedContext pubContext = (StagedContext)Context;
        
        DataConnectionInfo db = pubContext.TargetSite.GetDataConnectionInfo();

        NotifyTask(PublishTaskEvent.Publishing);
        if(!Notify("Auth publishing started.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        if(!doTablePublishing(manifest, pubContext, db))
        {
          goto UserCancel;
        }

        if(!Notify("Auth publishing completed.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        NotifyTask(PublishTaskEvent.PublishingCompleted);

        Status = PublisherStatus.Successful;
      }
      catch(Exception)
      {
        Status = PublisherStatus.Failed;
        throw;
      }
      return;

    UserCancel:

      Status = PublisherStatus.Cancelled;
    }

    /// <summary>
    /// Passes the manifest's auth tables and their count, the Auth staging folder, the configured
    /// batch size and the connection to PublishTables. A false result means cancelled.
    /// </summary>
    private bool doTablePublishing(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
    {
      if(pubContext.TargetSite == null)
      {
        throw new PublishException("Missing Target Site information.");
      }

      if(!PublishTables(manifest.EnumAuthTables(), 
                                 manifest.AuthTableCount, 
                                 NamedStagingFolder.Auth, 
                                 pubContext,
                                 PublishSupportSettings.BatchSize,
                                 db))
      {
        return false;
      }
      return true;
    }
    
    protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
    {
      Status = PublisherStatus.Running;
      
      try
      {
        NotifyTask(PublishTaskEvent.Unpublishing);
        // The 0 and 1 arguments report the start as step 0 of 1, and the completion notice reports
        // 1 of 1.
        if(!Notify("Auth unpublishing started.", PublishEventType.Phase, 0, 1))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        // Deletes only the rows that belong to the current publish set, identified by the target's
        // PublishSetGuid.
        clearAuthTables(Context.TargetSite.GetDataConnectionInfo(), Context.TargetInfo.Ident.PublishSetGuid);

        if(!Notify("Auth unpublishing completed.", PublishEventType.Phase, 1, 1))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        NotifyTask(PublishTaskEvent.UnpublishingCompleted);

        Status = PublisherStatus.Successful;
      }
      catch(Exception)
      {
        Status = PublisherStatus.Failed;
        throw;
      }
      return;

    UserCancel:

      Status = PublisherStatus.Cancelled;
    }

    protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
    {
      Status = PublisherStatus.Running;
      
      try
      {
        NotifyTask(PublishTaskEvent.Unpublishing);
        if(!Notify("Auth purging started.", PublishEventType.Phase, 0, 1))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        // Unlike OnUnpublish, this truncates every auth table without regard to publish set. It
        // reuses the Unpublishing task events.
        clearAuthTables(Context.TargetSite.GetDataConnectionInfo());

        if(!Notify("Auth purging completed.", PublishEventType.Phase, 1, 1))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        NotifyTask(PublishTaskEvent.UnpublishingCompleted);

        Status = PublisherStatus.Successful;
      }
      catch(Exception)
      {
        Status = PublisherStatus.Failed;
        throw;
      }
      return;

    UserCancel:

      Status = PublisherStatus.Cancelled;
    }

    private static void clearAuthTables(DataConnectionInfo db, Guid pubSetGuid)
    {
      // The GUID is written into the SQL text, and the subquery maps it to a PublishSetID. A GUID
      // with no catalog row makes the comparison NULL, so no rows are deleted.
      execForAuthTables(db, "DELETE {0} WHERE PublishSetID = (SELECT PublishSetID FROM dbo.CT_PublishSetCatalog WHERE PublishSetGUID = '" + pubSetGuid + "')");
    }

    private static void clearAuthTables(DataConnectionInfo db)
    {
      execForAuthTables(db, "TRUNCATE TABLE {0}");
    }

    /// <summary>
    /// Formats cmdFmt with each schema-qualified table name in _authTables order and runs each as
    /// its own command with the site's credentials and timeout. An exception stops the loop and
    /// leaves the remaining tables untouched.
    /// </summary>
    private static void execForAuthTables(DataConnectionInfo db, string cmdFmt)
    {
      foreach(string tableName in _authTables)
      {
        using(DataCommand cmd = new DataCommand(string.Format(cmdFmt, tableName)))
        {
          cmd.Credentials      = db.DatabaseCredentials;
          cmd.CommandTimeout   = db.CommandTimeout;

          Data.Execute(cmd);
        }
      }
    }

    #endregion // Privates
  }
}
