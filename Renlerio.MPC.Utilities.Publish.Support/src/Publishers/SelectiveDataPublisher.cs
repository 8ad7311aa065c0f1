/*
 * Stages and publishes a chosen subset of configuration data, driven by the context's
 * SelectivePublishOptions, which hold the publish types and the IDs to include. Staging first
 * widens the selection in addDependencies by adding list IDs tied to selected lookup tables. It
 * then stages each type through one SelectiveTableStager into the table staging folder. Publishing
 * prepares the publish set, runs the before-publish scripts, publishes the tables and runs the
 * after-publish scripts, then compiles when the options require it and DoPreCompile is off.
 * Unpublishing deletes the selected rows for the target publish set and drops matching child list
 * or lookup views and tables. Purge and data maintenance always throw.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renlerio.Common.DataAccess;
using Renlerio.Common.IO;
using Renlerio.Common.Utility;
using Renlerio.MPC.Utilities.Publish.Support.Configuration;
using Renlerio.MPC.Utilities.Publish.Support.Publishers.StagingHelpers;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Providers;
using Renlerio.Core.Utility;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
  sealed class SelectiveDataPublisher : DataPublisherBase
  {
    #region Fields

    #endregion // Fields

    #region Properties

    public override string FriendlyName { get { return "SelectiveDataPublisher"; } }
    /// <summary>
    /// Both flags are copied onto the CompilerPublisher built in compile. When DoPreCompile is
    /// true, OnPublish also skips its compile step.
    /// </summary>
    public bool DoCompile     { get; set; }
    public bool DoPreCompile  { get; set; }
    internal override string TableGroup { get{ return "main"; } }

    #endregion // Properties

    #region Constructors

    internal SelectiveDataPublisher(PublishContextBase context, Verbosity maxEventVerbosity) :
      base(context, maxEventVerbosity) {}

    #endregion // Constructors

    #region Non-public Members

    protected override SimpleLookup GetTableMap()
    {
      // No table map is supplied. Staging in this class picks its tables through
      // SelectiveTableStager.
      return null;
    }

    protected override PublishManifest OnStageData()
    {
      Status = PublisherStatus.Running;

      try
      {
        MpcContext     pubContext  = (MpcContext)Context;

        NotifyTask(PublishTaskEvent.Staging);
        if(!Notify("Selective staging started.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
		{
        string destDir      = pubContext.GetStagingFolder(NamedStagingFolder.Tables);
        PublishManifest manifest = pubContext.CreateManifest();

        if(!Notify("Clearing table staging folder.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        DirectoryExt.Clear(destDir);

        if(!Notify("Table staging folder cleared.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        
        #region new staging code

        // Returns false on a cancel and also on a staging exception that has already been reported
        // through Notify. Both cases end here as Cancelled, not Failed.
        if(!stageSelectiveTypes(manifest, pubContext, destDir))
        {
          goto UserCancel;
        }

        #endregion new staging code

        if(!Notify("Selective staging completed.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        NotifyTask(PublishTaskEvent.StagingCompleted);

        Status = PublisherStatus.Successful;
        return manifest;
		}
      }
      catch(Exception)
      {
        Status = PublisherStatus.Failed;
        throw;
      }

    // Reached by goto from within the try, including from inside the inner block. The caller gets
    // null in place of a manifest.
    UserCancel:

      Status = PublisherStatus.Cancelled;

	  return null;
    }

    /// <summary>
    /// Adds to the Lists selection the ListID of every CT_ListMaster row whose Source names a
    /// selected lookup table. This runs before stageSelectiveTypes reads the publish types.
    /// </summary>
    private void addDependencies(MpcContext pubContext)
    {
      // we need to get the ListIDs for the lookups

      foreach(PublishSelectiveType selectiveType in pubContext.SelectivePublishOptions.GetPublishTypes().ToList())
      {
        // ToList above takes a snapshot of the types, because AddPublishIds changes the options
        // inside this loop. Only LookupTables is examined.
        if(selectiveType != PublishSelectiveType.LookupTables)
        {
          continue;
        }

        List<string> listIdsToAdd = new List<string>();
        foreach(string lookupName in pubContext.SelectivePublishOptions.GetPublishIds(selectiveType))
        {
          // The query does not depend on lookupName: it returns every lookup-sourced list, runs
          // once for each selected lookup name, and the name is compared in code below.
          using(OleDbCommand command = new OleDbCommand(string.Format("SELECT ListID, Source FROM CT_ListMaster WHERE SourceType = {0}", (int)ConfigTableSourceType.LookupTable)))
          {
            // 3600 seconds, which is one hour.
            command.CommandTimeout = 3600;

            DataSet dataSet = pubContext.QueryEngine.GetDataSet(command);

            foreach(DataRow row in dataSet.Tables[0].Rows)
            {
              string source = row["Source"].ToString();
              if(string.IsNullOrEmpty(source))
              {
                continue;
              }

              // The name sits between <LookupName> and </LookupName>, and the tags are matched
              // ignoring case. For "<LookupName>Regions</LookupName>", the start is 0 and the
              // closing tag is at 19, so the length is 19 - 0 - 12 = 7, which gives "Regions".
              int keyStartIndex = source.IndexOf("<LookupName>", StringComparison.OrdinalIgnoreCase);
              string extractedLookupName = source.Substring(keyStartIndex + "<LookupName>".Length,
                                                                              source.IndexOf("</LookupName>", StringComparison.OrdinalIgnoreCase) - keyStartIndex - "<LookupName>".Length);

              if(lookupName.AreEqual(extractedLookupName))
              {
                listIdsToAdd.Add(row["ListID"].ToString());
              }
            }
          }
        }

        // The Lists type is changed only when at least one ListID matched.
        if(listIdsToAdd.Count > 0)
        {
          pubContext.SelectivePublishOptions.AddPublishIds(PublishSelectiveType.Lists, listIdsToAdd);
        }
      }
    }

    private bool stageSelectiveTypes(PublishManifest manifest, MpcContext pubContext, string destDir)
    {
      // One stager serves the whole run. It uses US English culture, the dbo schema and this
      // publisher's Notify and NotifyOfItemProgress as callbacks.
      SelectiveTableStager stager = new SelectiveTableStager(new SelectiveTableStageParams(pubContext, 
                                                                                                                                                     manifest, 
                                                                                                                                                     destDir, 
                                                                                                                                                     TargetFilePrefix, 
                                                                                                                                                     GetAllTargetFields(TableGroup),
                                                                                                                                                     new CultureInfo("en-US"), 
                                                                                                                                                     "dbo",
                                                                                                                                                     Notify, 
                                                                                                                                                     NotifyOfItemProgress));

      // Must run before publishTypes and publishTypesCount are read, so that any Lists IDs it adds
      // are included.
      addDependencies(pubContext);

      IEnumerable<PublishSelectiveType> publishTypes = pubContext.SelectivePublishOptions.GetPublishTypes();
      int publishTypesCount = pubContext.SelectivePublishOptions.GetPublishTypesCount();

      int stageIndex = 0;
      foreach(PublishSelectiveType selectiveType in publishTypes)
      {
        // stageIndex is 1-based: with three types, the progress goes 1 of 3, 2 of 3, then 3 of 3.
        stageIndex++;

        if(!NotifyStaging(selectiveType.ToString(), stageIndex, publishTypesCount))
        {
          return false;
        }
        try
        {
          if(!stager.StageSelectiveType(selectiveType, pubContext.SelectivePublishOptions))
          {
            return false;
          }
        }
        catch(Exception ex)
        {
          // An exception from one type is reported, not rethrown. Staging stops at that type, and
          // the caller treats the result like a cancel.
          Notify(ex.Message, ex, false);
          return false;
        }
        if(!NotifyStaged(selectiveType.ToString()))
        {
          return false;
        }
      }
      return true;
    }

    protected override void OnPublish(PublishManifest manifest)
    {
      Status = PublisherStatus.Running;

      try
      {
        if(manifest == null)
        {
          throw new ArgumentNullException("manifest", "You must supply a PublishManifest to publish database tables.");
        }
        StagedContext             pubContext  = (StagedContext)Context;

        DataConnectionInfo db         = pubContext.TargetSite.GetDataConnectionInfo();

        NotifyTask(PublishTaskEvent.Publishing);
        if(!Notify("Selective publishing started.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        
        // Runs after the start notice and before any manifest script or table is published.
        PrepPublishSet(db, pubContext.TargetInfo.Ident, manifest.SourceIdentifier);

        if(!Notify("Publishing selective tables.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        if(!doTablePublishing(manifest, pubContext, db))
        {
          goto UserCancel;
        }
				
        if(!Notify("Published selective tables.", PublishEventType.Phase, string.Empty))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        // Compiles at publish time only when pre-compiling is off and the selected types need
        // compiling. An exception from the compiler reaches the catch below and ends as Failed.
        if((DoPreCompile == false) && (manifest.SelectivePublishOptions.IsCompileRequired))
        {
          compilePublish(manifest);
        }

        if(!Notify("Selective publishing completed.", PublishEventType.Phase))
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
    /// The order is fixed: BeforePublish scripts, then the manifest's tables from the Tables
    /// staging folder with the configured batch size, then AfterPublish scripts. The first false
    /// result skips the remaining steps.
    /// </summary>
    private bool doTablePublishing(PublishManifest manifest, StagedContext pubContext, DataConnectionInfo db)
    {
      if(pubContext.TargetSite == null)
      {
        throw new PublishException("Missing Target Site information.");
      }

      if(!RunManifestScripts(manifest.EnumTableScripts(TableScriptExecutionSuccession.BeforePublish), pubContext, db))
      {
        return false;
      }
      if(!PublishTables(manifest.EnumTables(), 
                                 manifest.TableCount, 
                                 NamedStagingFolder.Tables, 
                                 pubContext, 
                                 PublishSupportSettings.BatchSize, 
                                 db))
      {
        return false;
      }
      if(!RunManifestScripts(manifest.EnumTableScripts(TableScriptExecutionSuccession.AfterPublish), pubContext, db))
      {
        return false;
      }
      return true;
    }

    protected override void OnUnpublish(IsAlsoPublishing isAlsoPublishing)
    {
      Status = PublisherStatus.Running;
      // Progress is counted out of 2. The start notice reports 0 of 2 and the delete notice
      // reports 1 of 2.
      int steps = 0;

      try
      {
        NotifyTask(PublishTaskEvent.Unpublishing);
        if(!Notify("Selective unpublishing started.", PublishEventType.Phase, steps++, 2))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }

        // Checked after the start notice, so a Table request still reports "started" before the
        // PublishException.
        if(isAlsoPublishing == IsAlsoPublishing.Table)
        {
          throw new PublishException("Explicit Table unpublishing is not allowed. Unpublish with Data option instead.");
        }

        if(!Notify("Deleting data from tables.", PublishEventType.Phase))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        // Turns PublishSetGuid into the target site's numeric PublishSetID, which the delete
        // commands bind as @publishSetId.
        int  targetPubSetId = ReadExistingTargetSitePubSetId(Context.TargetSite.GetDataConnectionInfo(), PublishSetGuid);
        
        deleteSelectiveTableEntries(Context.TargetSite.GetDataConnectionInfo(), targetPubSetId, Context);

        if(!Notify("Deleted data from tables.", PublishEventType.Phase, steps++, 2))
        {
          // If not successful, the user cancelled.
          goto UserCancel;
        }
        if(!Notify("Selective unpublishing completed.", PublishEventType.Phase))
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

    /// <summary>
    /// Accepts an MpcContext or a StagedContext; any other context type makes the cast throw. For
    /// each selected type, it deletes rows from that type's tables, then drops the type's child
    /// objects.
    /// </summary>
    private static void deleteSelectiveTableEntries(DataConnectionInfo db, int publishSetId, PublishContextBase pubContext)
    {
      SelectivePublishOptions selectivePublishOptions;

      MpcContext mpcContext = pubContext as MpcContext;
      if(mpcContext != null)
      {
        selectivePublishOptions = mpcContext.SelectivePublishOptions;
      }
      else
      {
        selectivePublishOptions = ((StagedContext)pubContext).SelectivePublishOptions;
      }

      foreach(PublishSelectiveType selectiveType in selectivePublishOptions.GetPublishTypes())
      {
        IList<string> tables = SelectiveTableStager.GetTables(selectiveType);
        foreach(string tableName in tables)
        {
          string whereClause = SelectiveTableStager.GetWhereClause(tableName, selectiveType, selectivePublishOptions, true);

          // The WHERE clause comes from SelectiveTableStager and may use @publishSetId, which is
          // added to every command. An empty clause would delete every row in the table.
          using(DataCommand cmd = new DataCommand("DELETE dbo.[" + tableName + "] " + whereClause))
          {
            cmd.Credentials = db.DatabaseCredentials;
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@publishSetId", publishSetId);
            Data.Execute(cmd);
          }
        }

        // Runs only after all of this type's table rows have been deleted.
        deleteChildTables(db, publishSetId, selectivePublishOptions, selectiveType);
      }
    }

    private static void deleteChildTables(DataConnectionInfo db, int publishSetId, SelectivePublishOptions selectivePublishOptions, PublishSelectiveType selectiveType)
    {
      // A null result, given for types other than Lists and LookupTables, means nothing is
      // dropped. Each pair holds the object kind ("VIEW" or "TABLE") and the object name.
      IEnumerable<Pair<string>> childViewTableNames = getChildViewTableDatabaseObjects(db, publishSetId, selectivePublishOptions, selectiveType);
      
      if(childViewTableNames != null)
      {
        foreach(Pair<string> tableName in childViewTableNames)
        {
          DropObject(db, tableName.First, tableName.Second);
        }
      }
    }

    private static IEnumerable<Pair<string>> getChildViewTableDatabaseObjects(DataConnectionInfo db, 
                                                                                                                   int publishSetId,
                                                                                                                   SelectivePublishOptions selectivePublishOptions,
                                                                                                                   PublishSelectiveType selectiveType)
    {
      string viewNameQuery = null, tableNameQuery = null;
      // Child objects are found by name. The pattern is the prefix followed by the publish set ID
      // padded to four digits, so ID 42 gives 'listv0042%' and 'listt0042%', and ID 12345 gives
      // '...12345%'.
      switch(selectiveType)
      {
        case PublishSelectiveType.Lists:
        {
          viewNameQuery  = "SELECT [name] FROM sys.views WHERE [type] = 'V' AND [name] LIKE 'listv{0:0000}%'";
          tableNameQuery = "SELECT [name] FROM sys.tables WHERE [type] = 'U' AND [name] LIKE 'listt{0:0000}%'";
          break;
        }

        case PublishSelectiveType.LookupTables:
        {
          viewNameQuery  = "SELECT [name] FROM sys.views WHERE [type] = 'V' AND [name] LIKE 'lookv{0:0000}%'";
          tableNameQuery = "SELECT [name] FROM sys.tables WHERE [type] = 'U' AND [name] LIKE 'lookt{0:0000}%'";
          break;
        }

        default:
        {
          return null;
        }
      }

      // childTableViewNames collects every object found, and dbObjectNames keeps only those that
      // match the selected IDs.
      IList<Pair<string>> dbObjectNames = new List<Pair<string>>();

      List<Pair<string>> childTableViewNames = new List<Pair<string>>();
      IEnumerable<string> viewNames = ReadStrings(db, string.Format(viewNameQuery, publishSetId));
      foreach(string viewName in viewNames)
      {
        childTableViewNames.Add(new Pair<string>("VIEW", viewName));
      }

      IEnumerable<string> tableNames = ReadStrings(db, string.Format(tableNameQuery, publishSetId));
      foreach(string tableName in tableNames)
      {
        childTableViewNames.Add(new Pair<string>("TABLE", tableName));
      }

      IList<string> publishIds = selectivePublishOptions.GetPublishIds(selectiveType);
      foreach(Pair<string> dbObjectName in childTableViewNames)
      {
        // The ID to match is the name after StripInternalNamePrefix with any trailing "_Lang"
        // removed, so "X_Lang" and "X" both match publish ID "X".
        string tableViewPrefix = ConfigTableProviderBase.StripInternalNamePrefix(dbObjectName.Second);
        string tableViewPrefixWithoutLang = tableViewPrefix.EndsWith("_Lang", StringComparison.OrdinalIgnoreCase) ? 
                                            tableViewPrefix.Substring(0, tableViewPrefix.Length - "_Lang".Length) : 
                                            tableViewPrefix;

        // If GetPublishIds returns null, nothing is kept, even when IsAllPublishIds is true.
        // Otherwise, all-IDs keeps every object found.
        if(publishIds != null)
        {
          if(selectivePublishOptions.IsAllPublishIds(selectiveType) || publishIds.Contains(tableViewPrefixWithoutLang))
          {
            dbObjectNames.Add(dbObjectName);
          }
        }
      }

      return dbObjectNames;
    }

    /// <summary>
    /// Stage-only compile: returns the given manifest merged with the compiler's staged manifest.
    /// </summary>
    private PublishManifest compileStage(PublishManifest manifest)
    {
      return compile(manifest, true);
    }
    private void compilePublish(PublishManifest manifest)
    {
      compile(manifest, false);
    }
    private PublishManifest compile(PublishManifest manifest, bool isStageOnly)
    {
      // The compiler shares this context and verbosity. Options start at None, and each selected
      // type adds one flag, so selecting Lists and Rules gives CompileLists | CompileRules.
      CompilerPublisher compiler = new CompilerPublisher(Context, MaxEventVerbosity)
      {
        CompileOptions = CompilerPublisher.CompileOption.None,
        DoCompile = DoCompile,
        DoPreCompile = DoPreCompile,
        SuppressCircularRefDetection = SuppressCircularRefDetection
      };

      if(manifest.SelectivePublishOptions.ContainsType(PublishSelectiveType.Mappings))
      {
        compiler.CompileOptions |= CompilerPublisher.CompileOption.CompileSeries;
      }
      if(manifest.SelectivePublishOptions.ContainsType(PublishSelectiveType.Lists))
      {
        compiler.CompileOptions |= CompilerPublisher.CompileOption.CompileLists;
      }
      if(manifest.SelectivePublishOptions.ContainsType(PublishSelectiveType.Rules))
      {
        compiler.CompileOptions |= CompilerPublisher.CompileOption.CompileRules;
      }
      if(manifest.SelectivePublishOptions.ContainsType(PublishSelectiveType.Formulas))
      {
        compiler.CompileOptions |= CompilerPublisher.CompileOption.CompileFormulas;
      }

      // Compiler events are passed to this publisher's Notify. Removing the handler later with a
      // new delegate works because delegates for the same method and target compare equal.
      compiler.PublishFeedback += new EventHandler<PublishEventArgs>(Compiler_PublishFeedback);
      if(isStageOnly)
      {
        PublishManifest compileManifest = compiler.StageData();
        // Returns right after staging, with the compiler's manifest merged under the current
        // target and include options.
        return PublishManifest.Merge(Context.TargetInfo, manifest.IncludeOptions, manifest, compileManifest);
      }

      // In publish mode, the input manifest is returned unchanged after the compiler publishes it.
      compiler.Publish(manifest);
      compiler.PublishFeedback -= new EventHandler<PublishEventArgs>(Compiler_PublishFeedback);

      return manifest;
    }
    void Compiler_PublishFeedback(object sender, PublishEventArgs e)
    {
      Notify(e);
    }

    protected override void OnPurge(IsAlsoPublishing isAlsoPublishing)
    {
      // Always fails. Status is set to Failed before the throw, so callers that read Status see
      // the failure.
      Status = PublisherStatus.Failed;
      throw new PublishException("Purge not allowed for SelectiveData.");
    }

    public void DataMaint()
    {
      // A public method, not an override. Like OnPurge, it sets Failed and throws every time.
      Status = PublisherStatus.Failed;
      throw new PublishException("Data Maintenance not allowed for SelectiveData.");
    }

    #endregion // Privates
  }
}
