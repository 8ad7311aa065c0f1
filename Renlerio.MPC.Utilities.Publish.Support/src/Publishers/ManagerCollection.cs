using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Xml;
using Renlerio.Common.Archive;
using Renlerio.MPC.Utilities.Publish.Support.Archive;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
	/// <summary>
	/// The step managers of one Orchestrator run. Each Simul_ step runs on every manager at once
	/// and waits for all of them; the result is Failed if any failed, else Cancelled if any was
	/// cancelled, else Successful. The staged manifest lives here between staging, archiving and
	/// publishing.
	/// </summary>
	internal sealed class ManagerCollection
	{
		PublishContextBase _context;
		readonly PublishInclude _include;
		readonly List<PublishStepManager> _managers;
		PublishManifest _manifest;

		/// <summary>
		/// Null managers (content kinds not included) are left out.
		/// </summary>
		internal ManagerCollection(PublishContextBase context, PublishInclude include, params PublishStepManager[] managers)
		{
			_context = context;
			_include = include;
			_managers = managers.Where(m => m != null).ToList();
		}

		internal PublisherStatus Simul_CheckSanity() => simul(m => m.CheckSanity());
		internal PublisherStatus Simul_CheckPrepublishability() => simul(m => m.CheckPrepublishability());
		internal PublisherStatus Simul_CheckPublishability() => simul(m => m.CheckPublishability());
		internal PublisherStatus Simul_CheckStageability() => simul(m => m.CheckStageability());
		internal PublisherStatus Simul_Publish() => simul(m => m.Publish(_manifest));
		internal PublisherStatus Simul_Unpublish(IsAlsoPublishing isAlsoPublishing) => simul(m => m.Unpublish(isAlsoPublishing));
		internal PublisherStatus Simul_Purge(IsAlsoPublishing isAlsoPublishing) => simul(m => m.Purge(isAlsoPublishing));
		internal PublisherStatus Simul_DataMaint() => simul(m => m.DataMaint());

		/// <summary>
		/// When every publisher staged, their manifests are merged under the run's include options
		/// and written as PublishManifest.xml into the staging root, where CreateArchive and a
		/// later staged publish read it.
		/// </summary>
		internal PublisherStatus Simul_StageData()
		{
			var status = simul(m => m.StageData());
			if (status != PublisherStatus.Successful)
				return status;

			_manifest = PublishManifest.Merge(_context.TargetInfo, _include, _managers.Select(m => m.StagedManifest).Where(m => m != null).ToArray());
			if (_manifest == null)
				throw new PublishException("Nothing was staged.");

			var settings = new XmlWriterSettings { Encoding = _manifest.PublishManifestXmlFileEncoding, Indent = true };
			using (var writer = XmlWriter.Create(manifestPath(), settings))
				_manifest.CreateManifestDocument().Save(writer);

			return status;
		}

		/// <summary>
		/// Packs the staging root into "&lt;set name&gt;_&lt;time&gt;.publish" beside the manifest
		/// and returns the archive's path.
		/// </summary>
		internal string CreateArchive()
		{
			var stagingPath = _context.GetStagingFolder(NamedStagingFolder.Root);
			var archivePath = Path.Combine(stagingPath, PublishSetArchiveFile.GenerateFileName(_context.TargetInfo.Ident.PublishSetName));
			PublishSetArchiveFile.CreateFromManifest(archivePath, stagingPath, ArchiveCompression.GZip);
			return archivePath;
		}

		/// <summary>
		/// Loads the staged manifest to publish from. The file keeps only the set's GUID and name,
		/// so the manifest is put under the context's target info, which holds the set id reserved
		/// on the target.
		/// </summary>
		internal void ReadManifest()
		{
			var staged = PublishManifest.LoadFromFile(manifestPath());
			_manifest = PublishManifest.Merge(_context.TargetInfo, staged.IncludeOptions, staged);
		}

		/// <summary>
		/// Moves every publisher from the design database context to a staged context over the
		/// same staging root, so the publish reads the staged files. Other contexts have no staged
		/// output and stay as they are.
		/// </summary>
		internal void ConvertToStagedContexts(PublishOptions options)
		{
			var stagedContext = PublishContextBase.ConvertToStagedContext(_context, options);
			if (stagedContext == null)
				return;

			_context = stagedContext;
			foreach (var manager in _managers)
				manager.Publisher.AssignContext(stagedContext);

			ReadManifest();
		}

		string manifestPath() => Path.Combine(_context.GetStagingFolder(NamedStagingFolder.Root), PublishManifest.FileName);

		PublisherStatus simul(Action<PublishStepManager> step)
		{
			try
			{
				Task.WaitAll(_managers.Select(m => Task.Run(() => step(m))).ToArray());
			}
			catch (AggregateException ae)
			{
				// A feedback handler that throws inside the cancel callback: rethrow its own
				// exception, not the wrapper.
				ExceptionDispatchInfo.Capture(ae.Flatten().InnerExceptions[0]).Throw();
			}

			var statuses = _managers.Select(m => m.Status).ToList();
			if (statuses.Contains(PublisherStatus.Failed))
				return PublisherStatus.Failed;
			if (statuses.Contains(PublisherStatus.Cancelled))
				return PublisherStatus.Cancelled;

			return statuses.Where(s => s != PublisherStatus.Successful).DefaultIfEmpty(PublisherStatus.Successful).First();
		}
	}
}
