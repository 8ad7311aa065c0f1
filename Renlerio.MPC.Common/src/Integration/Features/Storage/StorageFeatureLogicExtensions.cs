/*
 * Loads configuration by running each storage feature registered under ConfigStorage in turn and
 * taking the first successful result, and saves a single configuration entry through one storage
 * writer. Each feature works through a disposable operation: context values are imported before
 * Execute and context or metadata is exported after it. A load failure is stored with its result
 * instead of being thrown, so the selection can move on to the next feature. Only when no feature
 * succeeds are the collected exceptions logged and rethrown, as a single exception or as one
 * combined exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;
using Renlerio.Common.Configurator;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.Features.Storage
{
    public static class StorageFeatureLogicExtensions
    {
        public static LoadResult LoadConfiguration(this WebIntegratorBase integrator, PlatformKey headerKey, IWebIntegratorConnect hostConnectParameters, DiagLog diagLog)
        {
            // The per-feature call takes the metadata state given to it, which starts as null, and
            // returns its own metadata beside the result.
            var loadDelegate = integrator.FeatureManager.GetFeatureImplementers<IConfigurationStorageReader<string>>(CoreIntegratorFeatures.ConfigStorage).DelegateWithCascadingState(
                (feature, metadata) => feature.LoadConfigurationWithCurrentContexts(headerKey, hostConnectParameters, diagLog, metadata),
                (IConfigurationSetMetadata)null);
            // LoadResultSelector accepts an execution only if it has a result and that result
            // IsSuccessful.
            return loadDelegate.SelectLoadResult(LoadResultSelector, diagLog);
        }

        public static ((LoadResult result, Exception processException) result, IConfigurationSetMetadata metaData) LoadConfigurationWithCurrentContexts(this IConfigurationStorageReader<string> storageImplementation, PlatformKey headerKey, IWebIntegratorConnect connectProperties, DiagLog logger, IConfigurationSetMetadata setMetadata)
        {
            // A missing header key throws at once, before any operation is opened, and is not
            // caught in this method.
            if (headerKey == null) throw new InvalidOperationException("Header Key is not available from PlatformOfRecord provider.");
            using (var operation = storageImplementation.LoadConfiguration(headerKey))
            {
                // Both imports must happen before Execute so the implementation can read them from
                // the operation context.
                operation.Import(OperationFlow.Context, () => setMetadata);
                operation.Import(OperationFlow.Context, () => connectProperties);

                string config = default;
                Exception ex = default;
                var success = default(bool);
                try
                {
                    // Failures are caught below and kept in ex, leaving success false, so the
                    // caller gets a failure result instead of an exception.
                    config = operation.Execute();
                    logger?.WriteIf(DiagLog.VERBOSE, () => storageImplementation.GetType().FullName + " produced the following result: " + config);
                    success = true;
                }
                catch (UnauthorizedAccessException uae)
                {
                    logger?.WriteIf(DiagLog.VERBOSE, () => storageImplementation.GetType().FullName + " produced the following result: " + uae.Message);
                    ex = uae;
                }
                catch (Exception iEx)
                {
                    logger?.WriteIf(DiagLog.VERBOSE, () => storageImplementation.GetType().FullName + " produced the following result: " + iEx.Message);
                    ex = iEx;
                }
                // Metadata is read after Execute whether or not it succeeded; TryExport and
                // TrySelect make its absence a non-event rather than an error.
                var metaData = operation.TryExport(OperationFlow.Context).TrySelect<IConfigurationSetMetadata>();
                if (metaData.success)
                    if (logger != null) logger.WriteIf(DiagLog.VERBOSE, () => storageImplementation.GetType().FullName + " discovered and lifted the following metadata: " + metaData.content.ToJson());

                LoadResult result;
                if (success)
                {
                    // This branch uses Export and Select, not the Try forms used by the failure
                    // branch below.
                    var eContext = operation.Export(OperationFlow.Context).Select<WebIntegratorContext>();
                    result = FullXmlLoadResult.Success(eContext, config, metaData.content);
                }
                else
                {
                    // The failure result carries whatever WebIntegratorContext could be exported,
                    // which may be the default value.
                    result = LoadResult.Failure(operation.TryExport(OperationFlow.Context).TrySelect<WebIntegratorContext>().content);
                }

                // When the feature exported no metadata, the incoming setMetadata is returned, so
                // the state given to this feature is kept.
                return (result: (result, ex), metaData: metaData.success ? metaData.content : setMetadata);
            }
        }

        public static LoadResult SelectLoadResult(this IEnumerable<IterableDelegateResult<(LoadResult result, Exception processException)>> delegateResultSource, Func<IterableDelegateResult<(LoadResult result, Exception processException)>, bool> loadResultSelector, DiagLog logger)
        {
            var executionList = new List<IterableDelegateResult<(LoadResult result, Exception processException)>>();
            // Every result is recorded before it is tested, so the catch block can gather the
            // exceptions of all the features that were tried.
            bool selectResult(IterableDelegateResult<(LoadResult result, Exception processException)> delegateResult)
            {
                executionList.Add(delegateResult);
                return loadResultSelector(delegateResult);
            }
            try
            {
                foreach (var delegateResult in delegateResultSource)
                {
                    // The first accepted result wins and the loop ends, so later features are not
                    // enumerated.
                    if (selectResult(delegateResult)) return delegateResult.Result.result;
                }
                // This throw is inside the try, so it too reaches the catch below. With no
                // recorded exceptions it is the one rethrown.
                throw new System.InvalidOperationException("Unable to identify valid load result from any storage feature.");
            }
            catch (Exception ex)
            {
                logger?.WriteIf(1, () => "SelectLoadResult: failed to load configuration: " + ex.Message + ".  Examine logs, or increase logging threshold for additional information.");
                var exceptions = new List<Exception>();
                foreach (var execution in executionList)
                {
                    // An execution without a result contributes its own Exception. One with a
                    // result contributes its processException, if that is not null.
                    if (!execution.HasResult) exceptions.Add(execution.Exception); else if (execution.Result.processException != null) exceptions.Add(execution.Result.processException);
                }
                foreach (var e in exceptions)
                    Log.WriteException(e);

                // Exceptions are grouped by message. For example, two features that both fail with
                // the same message give one distinct message, so only the first exception is
                // thrown. Different messages give an AggregateException that still holds every
                // exception, duplicates included.
                var distinctMessages = exceptions.Select(e => e.Message).Distinct().ToArray();
                switch (distinctMessages.Length)
                {
                    case 0:
                        {
                            throw;
                        }
                    case 1:
                        {
                            throw exceptions.First();
                        }
                    default:
                        {
                            throw new AggregateException("The following error(s) were encountered: " + string.Join(Environment.NewLine, distinctMessages), exceptions);
                        }
                }
            }
        }

        /// <summary>
        /// Imports the connection, set, XML and save context before Execute. Any failure is logged
        /// and returned as SaveResult.Failure rather than thrown. A null configLine throws before
        /// the operation is opened.
        /// </summary>
        public static SaveResult SaveConfigurationObjectModel(this IConfigurationEntryStorageWriter<Sdk.ConfigModel.ConfigurationSetItem> storageImplementation, Sdk.ConfigModel.ConfigurationSetItem configLine, IWebIntegratorConnect connectProperties,
            bool acquireContext, SaveContext saveContext, Sdk.ConfigModel.ConfigurationSet configurationSet, string configurationXml)
        {
            if (configLine == null) throw new ArgumentNullException(nameof(configLine));
            using (var operation = storageImplementation.SaveConfigurationEntry(configLine))
            {
                operation.Import(OperationFlow.Context, () => connectProperties);
                operation.Import(OperationFlow.Context, () => configurationSet);
                operation.Import(OperationFlow.Context, () => configurationXml);
                operation.Import(OperationFlow.Context, () => saveContext);
                try
                {
                    operation.Execute();
                    // The context is exported only on request; otherwise the success result
                    // carries null.
                    var eContext = acquireContext ? operation.Export(OperationFlow.Context).Select<WebIntegratorContext>() : null;
                    return ObjectModelSaveResult.Success(eContext, configLine);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return SaveResult.Failure;
                }
            }
        }

        private static bool LoadResultSelector(IterableDelegateResult<(LoadResult result, Exception processException)> execution) => execution.HasResult && execution.Result.result.IsSuccessful;
        /// <summary>
        /// Only the first ConfigStorage implementer is checked. The result is true only if it is an
        /// IOutboundChannel&lt;StorageFeatureCapabilities&gt; whose export of
        /// SeparateConfigurationStorage succeeds, and a null manager gives false.
        /// </summary>
        public static bool IsSeparateConfigurationSupportPrimary(this WebIntegratorFeatureManager mgr) => mgr != null ? mgr.GetFeatureImplementers<IFeatureImplementation>(CoreIntegratorFeatures.ConfigStorage).FirstOrDefault() switch { IOutboundChannel<StorageFeatureCapabilities> capabilities => capabilities.TryExport(StorageFeatureCapabilities.SeparateConfigurationStorage).Success, _ => false } : default;
    }
}
