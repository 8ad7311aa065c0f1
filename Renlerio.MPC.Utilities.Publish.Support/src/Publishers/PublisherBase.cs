/*
 * Stages data into a manifest, then publishes, unpublishes or purges it against the target site
 * reached through a swappable publish context. The public Publish, Unpublish, Purge and StageData
 * methods forward straight to abstract hooks that subclasses implement, and the default Check
 * methods just mark Status as Successful. Progress, messages and task events reach listeners
 * through the PublishFeedback event. Most Notify overloads pass through one private builder that
 * fills a PublishEventArgs and returns false when a listener sets Cancel, so callers can use the
 * result to stop work.
 */
using Renlerio.MPC.Common.Compiler;
using System;
using System.Collections.Generic;
using System.IO;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
	internal abstract class PublisherBase
	{
        // Private Members

			PublishContextBase _context;
			/// <summary>
			/// Changed only through the Status setter; nothing in this class resets it between
			/// operations, so it holds whatever the last check or subclass assigned.
			/// </summary>
			PublisherStatus _status;

        // Protected Constants

			protected const string CurActionInProgress_Staging = "Staging";
			/// <summary>
			/// The staging and publishing constant pairs below give in-progress and done wording
			/// for subclasses to place in the two fields that follow.
			/// </summary>
			protected const string CurActionDone_Staging = "Staged";

			protected const string CurActionInProgress_Publishing = "Publishing";
			protected const string CurActionDone_Publishing = "Published";

        // Protected Members

			protected string CurActionInProgress;
			/// <summary>
			/// Nothing in this class reads CurActionInProgress or CurActionDone; they exist for
			/// subclasses to set and use.
			/// </summary>
			protected string CurActionDone;

        // Protected Abstract Functions

			protected abstract void OnPublish( PublishManifest manifest );
			protected abstract void OnUnpublish( IsAlsoPublishing isAlsoPublishing );
			protected abstract void OnPurge( IsAlsoPublishing isAlsoPublishing );

			protected abstract PublishManifest OnStageData();

		// Abstract Properties: Public

			public abstract string FriendlyName { get; }

        // Constructor/Finalizer

            protected PublisherBase( PublishContextBase context, Verbosity maxEventVerbosity )
            {
                // The context is stored without a null check, and Target, PublishSetGuid and
                // PublishSetId dereference it on every access, so a null context fails at first
                // use rather than here.
                _context = context;

                MaxEventVerbosity = maxEventVerbosity;
            }
			/// <summary>
			/// Fixed at construction; CanShowEvent hands each event's verbosity and this cap to
			/// PublishUtil to decide visibility.
			/// </summary>
			protected Verbosity MaxEventVerbosity { get; }
		    protected bool CanShowEvent( Verbosity eventVerbosity ) => PublishUtil.CanShowEvent( eventVerbosity, MaxEventVerbosity );

        // Events

            public event EventHandler<PublishEventArgs> PublishFeedback;

        // Context

            public PublishContextBase Context => _context;

		// Internal

			internal void AssignContext( PublishContextBase context ) => _context = context;

		// Target

			public Renlerio.MPC.Common.Integration.TargetSite Target => _context.TargetSite;

		// Status

			public PublisherStatus Status
			{
				get { return _status; }
				protected set { _status = value; }
			}

        // Publish/Unpublish/Purge

			public void Publish( PublishManifest manifest ) => OnPublish( manifest );
			public void Unpublish( IsAlsoPublishing isAlsoPublishing ) => OnUnpublish( isAlsoPublishing );
			public void Purge( IsAlsoPublishing isAlsoPublishing ) => OnPurge( isAlsoPublishing );

		// Ident: PublishSetGuid

			public Guid PublishSetGuid => _context.TargetInfo.Ident.PublishSetGuid;

		// Ident: PublishSetId

			public int PublishSetId => _context.TargetInfo.Ident.PublishSetId;

		// Helpers

			protected string TargetFilePrefix => PublishSetGuid.ToString();
			/// <summary>
			/// Joins the publish set GUID in its default hyphenated form with an underscore, so
			/// "data.xml" becomes "&lt;guid&gt;_data.xml".
			/// </summary>
			protected string GetTargetFileName( string fileName ) => GetTargetFileName( TargetFilePrefix, fileName );
			protected static string GetTargetFileName( string fileNamePrefix, string fileName ) => $"{fileNamePrefix}_{fileName}";

			/// <summary>
			/// These four checks always succeed by default; an override must set Status itself to
			/// report anything else.
			/// </summary>
			public virtual void CheckSanity() => Status = PublisherStatus.Successful;
			public virtual void CheckPrepublishability() => Status = PublisherStatus.Successful;
			public virtual void CheckPublishability() => Status = PublisherStatus.Successful;
			public virtual void CheckStageability() => Status = PublisherStatus.Successful;

		// StageData

			public PublishManifest StageData() => OnStageData();

		// Notify

			protected bool Notify( string message )
			{
				// The plain overloads pass -1 for every progress counter and a null exception, and
				// differ only in event type, short message and detail flag.
				return notify( message, PublishEventType.Detail, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: null, detailOnly: false );
			}
			protected bool Notify( string message, string filename )
			{
				return notify( message, PublishEventType.Detail, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: filename, detailOnly: false );
			}
			protected bool Notify( string message, PublishEventType eventType )
			{
				return notify( message, eventType, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: null, detailOnly: false );
			}
			protected bool Notify( string message, PublishEventType eventType, bool detailOnly )
			{
				return notify( message, eventType, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: null, detailOnly: detailOnly );
			}
			protected bool Notify( string message, PublishEventType eventType, string shortMessage )
			{
				return notify( message, eventType, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: shortMessage, detailOnly: false );
			}
			protected bool Notify( string message, int progressCounter, int progressMax, string filename )
			{
				return notify( message, PublishEventType.Detail, exception: null, progressCounter: progressCounter, progressMax: progressMax, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: filename, detailOnly: false );
			}
			protected bool Notify( string message, PublishEventType eventType, int progressCounter, int progressMax )
			{
				return notify( message, eventType, exception: null, progressCounter: progressCounter, progressMax: progressMax, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: null, detailOnly: false );
			}

			/// <summary>
			/// The exception overload reports Error unless treatAsWarning is true, in which case it
			/// reports Warning.
			/// </summary>
			protected bool Notify( string message, Exception er, bool treatAsWarning = false )
			{
				return notify( message, treatAsWarning ? PublishEventType.Warning : PublishEventType.Error, exception: er, progressCounter: -1, progressMax: -1, itemProgressCounter: -1, itemProgressMax: -1, shortMessage: null, detailOnly: false );
			}
			protected bool NotifyOfItemProgress( string message, string itemName, int itemProgressCounter, int itemProgressMax )
			{
				return notify( message, PublishEventType.ItemProgress, exception: null, progressCounter: -1, progressMax: -1, itemProgressCounter: itemProgressCounter, itemProgressMax: itemProgressMax, shortMessage: itemName, detailOnly: false );
			}

			/// <summary>
			/// Raises the caller's args exactly as given, so SourcePublisher and every other field
			/// are left as the caller filled them.
			/// </summary>
			protected bool Notify( PublishEventArgs args )
			{
				PublishFeedback?.Invoke( this, args );
				return !args.Cancel;
			}

			private bool notify( string message, PublishEventType eventType, Exception exception, int progressCounter, int progressMax, int itemProgressCounter, int itemProgressMax, string shortMessage, bool detailOnly )
			{
				// The args object is created even with no listener, so the return value then comes
				// from its unset Cancel.
				var args = new PublishEventArgs();

				// Copying the delegate to a local means an unsubscribe between the null check and
				// the call cannot make the call fail.
				var handler = PublishFeedback;

				if( handler != null )
				{
					args.SourcePublisher = FriendlyName;
					args.Message = message;
					args.EventType = eventType;
					args.Exception = exception;
					args.ProgressCounter = progressCounter;
					args.ProgressMax = progressMax;
					args.ItemProgressCounter = itemProgressCounter;
					args.ItemProgressMax = itemProgressMax;
					args.ShortMessage = shortMessage;
					args.DetailOnly = detailOnly;

					handler( this, args );
				}

				return !args.Cancel;
			}

			protected virtual PublishEventType GetPublishEventType( CompilerMessageType compilerMessageType )
			{
				PublishEventType returnValue = PublishEventType.Detail;

				// Info and Verbose are sent as Detail, whatever PublishEventType members they
				// might otherwise match by name.
				if( compilerMessageType == CompilerMessageType.Info || compilerMessageType == CompilerMessageType.Verbose )
					return returnValue;

				// Maps by enum member name, so a compiler message type whose name also exists in
				// PublishEventType keeps that name, and an unmatched name falls back to Detail.
				if( !Enum.TryParse( compilerMessageType.ToString(), out returnValue ) )
					return PublishEventType.Detail;

				return returnValue;
			}

		// NotifyTask

			protected void NotifyTask( PublishTaskEvent taskEvent )
			{
				// Unlike notify, this ignores Cancel, so a listener cannot stop a task event.
				var args = new PublishEventArgs();

				var handler = PublishFeedback;

				if( handler != null )
				{
					args.SourcePublisher = FriendlyName;
					args.EventType = PublishEventType.TaskRelated;
					args.TaskEvent = taskEvent;

					handler( this, args );
				}
			}

		// Target Publish Folders

			protected virtual IEnumerable<string> GetTargetPublishFolders( string subDir )
			{
				// This is an iterator, so Target and its configurator paths are read only when the
				// caller enumerates the result, not when the method is called.
				var paths = Target.GetRenlerioWebConfiguratorPaths();
				foreach( var path in paths )
				{
					// Each path gets "site\" plus subDir appended, and then %NAME% environment
					// variables are expanded. For example, a path of "%ProgramData%\Root" with
					// subDir "data" gives the expanded form of "%ProgramData%\Root\site\data".
					yield return Environment.ExpandEnvironmentVariables( Path.Combine( path, @"site\" + subDir ) );
				}
			}

		// Notify: Staging, Staged, Missing, Publishing, Published

			protected bool NotifyStaging( string destTableName, int cnt, int max ) => Notify( "Staging: " + destTableName, cnt, max, destTableName );
			/// <summary>
			/// The extra space after "Staged:" lines it up with "Staging: ", and "Published:  "
			/// likewise lines up with "Publishing: ".
			/// </summary>
			protected bool NotifyStaged( string destTableName ) => Notify( "Staged:  " + destTableName );
			/// <summary>
			/// With warn true this raises a Warning event; with warn false it raises a Detail
			/// message that says the table is skipped.
			/// </summary>
			protected bool NotifyMissing( string destTableName, bool warn ) => warn ? Notify( "Missing table: " + destTableName, PublishEventType.Warning ) : Notify( "Missing table (skipping): " + destTableName );
			protected bool NotifyPublishing( PublishManifestFileInfo file, int progressCounter, int progressMax )
			{
				var friendlyFileName = file.FriendlyName;
				return Notify( "Publishing: " + friendlyFileName, progressCounter, progressMax, friendlyFileName );
			}
			protected bool NotifyPublished( PublishManifestFileInfo file ) => Notify( "Published:  " + file.FriendlyName );
		}
	}
