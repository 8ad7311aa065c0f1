using System;

namespace Renlerio.MPC.Utilities.Publish.Support.Publishers
{
	/// <summary>
	/// Runs the steps of one publisher for the Orchestrator. A step that throws is reported
	/// through the cancel callback, which stops the other publishers too, and leaves the step
	/// Failed.
	/// </summary>
	internal sealed class PublishStepManager
	{
		readonly CancelCallbackMethod _cancelCallback;
		PublisherStatus _status = PublisherStatus.Initialized;

		internal PublishStepManager(CancelCallbackMethod cancelCallback, PublisherBase publisher)
		{
			if (publisher == null)
				throw new ArgumentNullException("publisher");

			_cancelCallback = cancelCallback;
			this.Publisher = publisher;
		}

		internal PublisherBase Publisher { get; }

		/// <summary>
		/// The outcome of the last step run.
		/// </summary>
		internal PublisherStatus Status => _status;

		/// <summary>
		/// What the last StageData staged; null when staging was cancelled or failed.
		/// </summary>
		internal PublishManifest StagedManifest { get; private set; }

		internal void CheckSanity() => run(Publisher.CheckSanity, "sanity check");
		internal void CheckPrepublishability() => run(Publisher.CheckPrepublishability, "pre-publish check");
		internal void CheckPublishability() => run(Publisher.CheckPublishability, "publish check");
		internal void CheckStageability() => run(Publisher.CheckStageability, "staging check");

		internal void StageData()
		{
			StagedManifest = null;
			run(() => StagedManifest = Publisher.StageData(), "staging");
		}

		internal void Publish(PublishManifest manifest) => run(() => Publisher.Publish(manifest), "publish");
		internal void Unpublish(IsAlsoPublishing isAlsoPublishing) => run(() => Publisher.Unpublish(isAlsoPublishing), "unpublish");
		internal void Purge(IsAlsoPublishing isAlsoPublishing) => run(() => Publisher.Purge(isAlsoPublishing), "purge");

		/// <summary>
		/// Only the data publishers maintain the target database; the file publishers have nothing
		/// to maintain, which counts as done.
		/// </summary>
		internal void DataMaint()
		{
			if (Publisher is DatabasePublisher databasePublisher)
				run(databasePublisher.DataMaint, "data maintenance");
			else if (Publisher is SelectiveDataPublisher selectivePublisher)
				run(selectivePublisher.DataMaint, "data maintenance");
			else
				_status = PublisherStatus.Successful;
		}

		void run(Action step, string stepName)
		{
			try
			{
				step();
				_status = Publisher.Status;
			}
			catch (Exception ex)
			{
				_status = PublisherStatus.Failed;
				_cancelCallback?.Invoke(Publisher.FriendlyName + " " + stepName + " failed.", ex);
			}
		}
	}
}
