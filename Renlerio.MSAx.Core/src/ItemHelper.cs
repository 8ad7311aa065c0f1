/*
 * Makes sure that AX products, their master dimensions, product variants and dimension
 * combinations exist for a batch of items, creating and releasing whatever is missing.
 * VerifyItemsExist first pre-creates config headers on D365. It then groups the items by config id
 * and item id and runs each group on its own task under a shared semaphore, gathering failures
 * into one AggregateException. Each group verifies its first item through CacheOrCreate and
 * CreateProductIfNotExists; assembly groups with differing dimension keys then create their
 * dimensions and verify the remaining items per key. Product, dimension, variant and combination
 * creates run inside AxCache creation tasks, between the BeforeCreateEntity and AfterCreateEntity
 * extension hooks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Renlerio.Common.AbstractDataTypes.Code;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Configuration;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;

namespace Renlerio.MSAx.Core
{
    /// <summary>
    /// A static class whose only mutable shared state is the semaphore below, so every caller in
    /// the process shares the same concurrency limit. Its settings are read through AxSettings and
    /// its per-key results are kept through AxCache.
    /// </summary>
    public static class ItemHelper
    {
        /// <summary>
        /// Format for the item cache key built by GetCompanyProductKey: the company name, a pipe,
        /// then the item id. For example, company "C01" and item "A100" give "C01|A100".
        /// </summary>
        private const string CompanyProductKeyFormat = "{0}|{1}";
        /// <summary>
        /// Sentinel config id substituted whenever an item carries no config id. It is compared
        /// through AreEqual and treated as "no real configuration" by
        /// PreCreateConfigHeaderForAssemblies and CreateProductIfNotExists.
        /// </summary>
        private const string ConfigIdDefault = "Default";
        /// <summary>
        ///     Controls how many AX Item creations run at the same time.
        /// </summary>
        private static readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(GetAxConcurrencyLimit());

        /// <summary>
        /// Public entry point. It blocks until every group has finished, whether it succeeded or
        /// not. A failure in one group never stops the others, because each task catches its own
        /// exception. Nothing is returned; the caller learns of failures only through the
        /// AggregateException thrown at the end, which holds one inner exception per failed group.
        /// </summary>
        public static void VerifyItemsExist(IDynamicServiceContext dynamicServiceContext, List<AxItem> items)
        {
            // Runs before any group task starts, so on D365 the config headers for assemblies that
            // need an existence check are requested once per distinct config id before the groups
            // begin.
            PreCreateConfigHeaderForAssemblies(dynamicServiceContext, items);

            // A thread-safe collection, because the group tasks add to it concurrently and two
            // groups may fail at the same moment.
            var accumulatedExceptionsOnSave = new ConcurrentBag<Exception>();

            // For example, items (C1, A100), (C1, A100) and (C2, A100) give two groups: "C1|A100"
            // with two items and "C2|A100" with one.
            var groupedAxItemsDictionary = getItemsGroupedByConfigIdAndItemId(items);
            // The report string is built before this call whatever the diagnostic level. It lists
            // each group key with its item count, in key order.
            Log.WriteDiagIf(3, logGroupedAxItems(groupedAxItemsDictionary));

            var allCreateAxItemTasks = new List<Task>();

            foreach (var setOfAxItems in groupedAxItemsDictionary)
            {
                // One task per group. Groups with different keys run in parallel, while the items
                // inside one group are handled in order by generateAxItems. The semaphore inside
                // generateAxItems sets how many groups work against AX at the same time.
                var asyncCreateAxItemTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // setOfAxItems is the foreach variable, so under C# 5 and later each
                        // lambda captures its own group rather than the last one.
                        generateAxItems(setOfAxItems.Value, dynamicServiceContext);
                    }
                    catch (Exception exception)
                    {
                        // Catching here keeps the task from faulting, so Task.WaitAll below
                        // returns normally and all failures surface together through the bag.
                        accumulatedExceptionsOnSave.Add(exception);
                    }
                });
                
                allCreateAxItemTasks.Add(asyncCreateAxItemTask);
            }

            // Blocks the calling thread until every group is done. With an empty item list there
            // are no tasks, so this returns at once and nothing is thrown.
            Task.WaitAll(allCreateAxItemTasks.ToArray());

            // Any single failed group is enough to make the whole call throw, even when every
            // other group succeeded.
            if (accumulatedExceptionsOnSave.Any())
            {
                // The inner exceptions come in no fixed order, because ConcurrentBag does not keep
                // insertion order.
                throw new AggregateException("Unable to save configuration, please check the error logs for more details.", accumulatedExceptionsOnSave);
            }
        }

        /// <summary>
        /// If the current version of Ax is Dynamics 365 and there are AX Items that list the attribute assemblyExistenceCheck="true",
        /// create the config ids of the assemblies before anything else as we'll be using these to check that the assemblies exist.
        /// </summary>
        /// <param name="dynamicServiceContext"></param>
        /// <param name="axItems"></param>
        private static void PreCreateConfigHeaderForAssemblies(IDynamicServiceContext dynamicServiceContext, List<AxItem> axItems)
        {
            // Other AX versions skip this pre-creation entirely; CreateProductIfNotExists likewise
            // creates config headers only on D365.
            if (dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.D365)
            {
                // Null or empty config ids are first mapped to "Default", so the Default filter
                // below also removes items that have no config id.
                var allUniqueConfigIdsForAssemblies =
                    axItems
                        .Select(item => new {item, tempConfigId = string.IsNullOrEmpty(item.ConfigId) ? ConfigIdDefault : item.ConfigId})
                        .Where(a => a.item.AxItemType == AxItemType.Assembly && a.item.AssemblyExistsCheck && !a.tempConfigId.AreEqual(ConfigIdDefault) && ItemShouldNotHaveAnEmptyConfigId(a.item))
                        .Select(a => a.tempConfigId);

                // Duplicates are removed case-insensitively and the first spelling met is kept.
                // For example, "Red", "red" and "RED" lead to a single CreateConfigHeader("Red")
                // call. The lazy query above runs here.
                foreach (var configId in allUniqueConfigIdsForAssemblies.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    dynamicServiceContext.AxDataBridge.CreateConfigHeader(configId);
                }
            }
        }

        /// <summary>
        /// Each item's key is its ConfigId and ItemId joined with a pipe; the same string is used
        /// for Distinct and for the dictionary key. Each value lists every input item with exactly
        /// that ConfigId and ItemId, in input order, so the first element of each list is the first
        /// matching input item. Every key rescans the whole list.
        /// </summary>
        private static Dictionary<string, List<AxItem>> getItemsGroupedByConfigIdAndItemId(IReadOnlyCollection<AxItem> axItemsList)
        {
            return
                axItemsList
                    .Distinct(x => string.Join("|", x.ConfigId, x.ItemId))
                    .ToDictionary(x => string.Join("|", x.ConfigId, x.ItemId), x => axItemsList.Where(item => item.ConfigId == x.ConfigId && item.ItemId == x.ItemId).ToList());
        }

        /// <summary>
        /// Handles one group while holding a semaphore slot. The first item is always verified. The
        /// rest are processed only when the group has at least two items, its first and last
        /// dimension keys differ, and the second item is an assembly. In that case the remaining
        /// items are bucketed by dimension key, their dimensions are created in parallel, and each
        /// item is then verified per bucket.
        /// </summary>
        private static void generateAxItems(IReadOnlyCollection<AxItem> setOfAxItemsToGenerate, IDynamicServiceContext dynamicServiceContext )
        {
            try
            {
                // Blocks until a slot is free. The slot is given back in the finally on the early
                // return and on exceptions too, so a failing group never holds a slot. The slot
                // stays held while the nested tasks below run.
                _semaphoreSlim.Wait();

                // Skip(1) leaves out the first item, which the direct call below handles. The rest
                // are materialised now, so later steps see a fixed list.
                var remainingSetOfAxItemsToGenerate = setOfAxItemsToGenerate.Skip(alreadyCreatedItem()).ToList();

                // Verified before the short-circuit checks, so a single-item group, or one whose
                // items look identical, still gets its product handled.
                invokeAppropriateVerifyExistCommand(setOfAxItemsToGenerate.First(), dynamicServiceContext);
                // The order matters: onlyOneItemToGenerate runs first, so
                // remainingItemsDontHaveBoMs is reached only when at least one item remains, and
                // its First() cannot fail on an empty list. For example, dimension keys K1, K2, K1
                // stop here because the first and last keys match, while assemblies with keys K1,
                // K2, K3 go on.
                if (onlyOneItemToGenerate(setOfAxItemsToGenerate) || remainingItemsDontHaveBoMs(remainingSetOfAxItemsToGenerate))
                {
                    return;
                }

                // For example, remaining keys K2, K3, K2 give {K2: [item2, item4], K3: [item3]}.
                var productVariantsToCreate    = getDistinctProductVariants(remainingSetOfAxItemsToGenerate);
                
                // Both calls block until their own tasks finish, so all dimension creation is over
                // before any remaining item is verified again.
                createProductDimensions(remainingSetOfAxItemsToGenerate, dynamicServiceContext);
                createNonExistentProductVariants(productVariantsToCreate, dynamicServiceContext);
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Chooses the verification path by AxItemType. Only assemblies are treated as assemblies
        /// and may get a forced config id, and materials pass no config id at all. Any other type
        /// throws ArgumentOutOfRangeException, which VerifyItemsExist collects as that group's
        /// failure.
        /// </summary>
        private static void invokeAppropriateVerifyExistCommand(AxItem item, IDynamicServiceContext dynamicServiceContext)
        {
            switch (item.AxItemType)
            {
                case AxItemType.Option:     verifyItemExist(dynamicServiceContext, item);         break;
                case AxItemType.Assembly:   verifyAssemblyItemExist(dynamicServiceContext, item); break;
                case AxItemType.Material:   verifyMaterialItemExist(dynamicServiceContext, item); break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The number of leading items in a group that the direct call on the first item has
        /// already handled; it is used only by Skip.
        /// </summary>
        private static int alreadyCreatedItem() => 1;

        /// <summary>
        /// True for groups of zero or one item, or when the first and last items share a dimension
        /// key. The count check comes first, so the identity check, which throws for fewer than two
        /// items, is never reached with such a group.
        /// </summary>
        private static bool onlyOneItemToGenerate(IReadOnlyCollection<AxItem> setOfAxItemsToGenerate)
        {
            return (setOfAxItemsToGenerate.Count <= 1) || axItemsToGenerateAreIdentical(setOfAxItemsToGenerate);
        }

        private static bool axItemsToGenerateAreIdentical(IReadOnlyCollection<AxItem> setOfAxItemsToGenerate)
        {
            if (setOfAxItemsToGenerate.Count <= 1)
            {
                throw new Exception("There must be a minimum of two AX Items on which to perform a DimensionKey comparison on");
            }

            // Only the first and last items are compared; the items in between are not looked at.
            // With keys K1, K2, K1 the group counts as identical.
            var axItemsAreIdentical = setOfAxItemsToGenerate.First().DimensionKey == setOfAxItemsToGenerate.Last().DimensionKey;
            
            Log.WriteDiagIf(2, () => $"There are {setOfAxItemsToGenerate.Count} AX Items that may be identical, only unique items will be generated if they doesn't exist.");
            // Lists each item's id and dimension key followed by the comparison result. The string
            // is built whether or not level 3 logging is on.
            Log.WriteDiagIf(3, logDimensionKeyCombinations(setOfAxItemsToGenerate, axItemsAreIdentical));

            return axItemsAreIdentical;
        }

        /// <summary>
        /// Builds a multi-line report with CRLF breaks and tab indents, one line per group sorted
        /// by key, such as "The following AX Item with key:  C1|A100  has 2 selection(s)". An empty
        /// dictionary yields only the blank lines.
        /// </summary>
        private static string logGroupedAxItems(Dictionary<string, List<AxItem>> groupedAxItemsDictionary)
        {
            var logOutput = "\r\n";
            var axItemsInOrder = groupedAxItemsDictionary.OrderBy(axItem => axItem.Key);

            foreach (var axItem in axItemsInOrder)
            {
                logOutput += $"\r\n\tThe following AX Item with key:  {axItem.Key}  has {axItem.Value.Count} selection(s)";
                logOutput += "\r\n\t";
            }
            logOutput += "\r\n\r\n\t";

            return logOutput;
        }

        /// <summary>
        /// Covers every item in the group, not just the two that were compared, so the log shows
        /// all the keys that the first/last check did not inspect.
        /// </summary>
        private static string logDimensionKeyCombinations(IEnumerable<AxItem> setOfAxItemsToGenerate, bool axItemsAreIdentical)
        {
            var logOutput = "\r\n";

            foreach (var axItem in setOfAxItemsToGenerate)
            {
                logOutput += "\r\n\tDimension Key Combination for AX Item: " + axItem.ItemId;
                logOutput += "\r\n\t\t" + axItem.DimensionKey + "\t\r\n";
            }

            // The last line states the result of the first-versus-last comparison.
            logOutput += $"\r\n\r\n\t\tAX Items Identical: {axItemsAreIdentical}";
            
            return logOutput;
        }

        /// <summary>
        /// Looks only at the first remaining item and takes its type for the whole rest of the
        /// group.
        /// </summary>
        private static bool remainingItemsDontHaveBoMs(IEnumerable<AxItem> remainingSetOfAxItemsToGenerate) => !ItemHasBoM(remainingSetOfAxItemsToGenerate.First().AxItemType);

        /// <summary>
        /// Assembly is the only type treated as having a bill of materials; both
        /// ItemMayBeProductMaster and remainingItemsDontHaveBoMs rely on this.
        /// </summary>
        private static bool ItemHasBoM(AxItemType axItemType) => axItemType == AxItemType.Assembly;

        /// <summary>
        /// Buckets items by DimensionKey, each bucket holding every item with that key in input
        /// order. Keys are compared with string ==, so keys that differ only in case form separate
        /// buckets.
        /// </summary>
        private static Dictionary<string, List<AxItem>> getDistinctProductVariants(IReadOnlyCollection<AxItem> items)
        {
            var distinctProductOptions = items
                .Distinct(product => product.DimensionKey)
                .Select(product => product.DimensionKey);

            return distinctProductOptions.ToDictionary(
                uniqueName => uniqueName,
                uniqueName => items
                    .Where(product => product.DimensionKey == uniqueName)
                    .ToList());
        }

        /// <summary>
        /// Creates every distinct configuration, color, size and style value found in the given
        /// items, each on its own long-running task, using the first item that carries that value
        /// as the source. All four kinds run together and the method waits for all of them. A
        /// failed task makes WaitAll throw an AggregateException, which fails the whole group.
        /// </summary>
        private static void createProductDimensions(IReadOnlyCollection<AxItem> groupedProducts, IDynamicServiceContext dynamicServiceContext)
        {
            var tasks = new List<Task>();

            // Distinct here uses the default ordinal comparer, so "Red" and "red" become two
            // values and two creation attempts.
            var masterDimensionConfigurationList = getDistinctProductConfigurationDimensionValues(groupedProducts);
            var masterDimensionColorList         = getDistinctProductColorDimensionValues(groupedProducts);
            var masterDimensionSizeList          = getDistinctProductSizeDimensionValues(groupedProducts);
            var masterDimensionStyleList         = getDistinctProductStyleDimensionValues(groupedProducts);

            if (masterDimensionConfigurationList.Any())
            {
                // The Select is lazy; AddRange enumerates it, so the tasks start at this point
                // rather than at WaitAll.
                tasks.AddRange(
                    masterDimensionConfigurationList
                        .Where(dimensionValue => dimensionIsValid(dimensionValue))
                        .Select(dimensionValue => Task.Factory.StartNew(() => createMasterDimensionConfig(dynamicServiceContext, dimensionValue, groupedProducts.First(product => product.ConfigId == dimensionValue), true), TaskCreationOptions.LongRunning))
                    );
            }

            if (masterDimensionColorList.Any())
            {
                tasks.AddRange(
                    masterDimensionColorList
                        .Where(dimensionValue => dimensionIsValid(dimensionValue))
                        .Select(dimensionValue => Task.Factory.StartNew(() => createMasterDimensionColor(dynamicServiceContext, groupedProducts.First(product => product.Color == dimensionValue)), TaskCreationOptions.LongRunning))
                    );
            }

            if (masterDimensionSizeList.Any())
            {
                tasks.AddRange(
                    masterDimensionSizeList
                        .Where(dimensionValue => dimensionIsValid(dimensionValue))
                        .Select(dimensionValue => Task.Factory.StartNew(() => createMasterDimensionSize(dynamicServiceContext, groupedProducts.First(product => product.Size == dimensionValue)), TaskCreationOptions.LongRunning))
                    );
            }

            if (masterDimensionStyleList.Any())
            {
                tasks.AddRange(
                    masterDimensionStyleList
                        .Where(dimensionValue => dimensionIsValid(dimensionValue))
                        .Select(dimensionValue => Task.Factory.StartNew(() => createMasterDimensionStyle(dynamicServiceContext, groupedProducts.First(product => product.Style == dimensionValue)), TaskCreationOptions.LongRunning))
                    );
            }

            // Waits for all four kinds together. With no values at all the array is empty and this
            // returns at once.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Null, empty and whitespace-only values are dropped. The four helpers differ only in
        /// which property they read.
        /// </summary>
        private static List<string> getDistinctProductConfigurationDimensionValues(IEnumerable<AxItem> products)
            => products.Select(i => i.ConfigId).Where(i => !string.IsNullOrWhiteSpace(i)).Distinct().ToList();

        private static List<string> getDistinctProductColorDimensionValues(IEnumerable<AxItem> products)
            => products.Select(i => i.Color).Where(i => !string.IsNullOrWhiteSpace(i)).Distinct().ToList();

        private static List<string> getDistinctProductSizeDimensionValues(IEnumerable<AxItem> products)
            => products.Select(i => i.Size).Where(i => !string.IsNullOrWhiteSpace(i)).Distinct().ToList();

        private static List<string> getDistinctProductStyleDimensionValues(IEnumerable<AxItem> products)
            => products.Select(i => i.Style).Where(i => !string.IsNullOrWhiteSpace(i)).Distinct().ToList();

        /// <summary>
        /// Repeats the filter already applied by the distinct-value helpers, so it removes nothing
        /// from their output.
        /// </summary>
        private static bool dimensionIsValid(string dimensionValue) => !string.IsNullOrWhiteSpace(dimensionValue);

        /// <summary>
        /// Ensures one configuration dimension value exists for the item in the current company. An
        /// empty config id does nothing, which is how CreateMasterDimensions skips items of the
        /// NoConfigId types. When the cache already holds this item, config and company, the whole
        /// body is skipped. Otherwise the caller blocks until the cached creation task has run.
        /// </summary>
        private static void createMasterDimensionConfig(IDynamicServiceContext dynamicServiceContext, string configId, AxItem item, bool checkConfigExists)
        {
            if (string.IsNullOrEmpty(configId))
            {
                return;
            }

            // The cache lookup is keyed by item id, config id and the company name from
            // AxIdentifier.
            if (!AxCache.CacheContainsProductConfiguration(item.ItemId, configId, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheProductConfigurationCreationTaskAsync(item.ItemId,
                configId,
                dynamicServiceContext.AxIdentifier.Company.Name,
                () =>
                {
                    // The entity is built before any check, so the validation hook and the create
                    // hooks all see the same object through axContext.
                    var masterConfigurationEntity = dynamicServiceContext.AxDataBridge.CreateMasterDimensionConfig(configId, item);

                    // A single context serves every hook call in this attempt, so anything an
                    // extension stores on it carries over from validation to the after-create
                    // hook.
                    var axContext = new AxContext(dynamicServiceContext, masterConfigurationEntity);

                    // When this flag is false, the existence query is skipped entirely and the
                    // code goes straight to the create hooks.
                    if (checkConfigExists)
                    {
                        Log.WriteDiagIf(1, () =>
                            $"Checking to see if Master Dimension: 'Configuration' for product with item id: '" +
                            item.ItemId + "' and config id: '" + configId + "' exists.");
                        // The extension decides how validation goes. SkipValidation ends the
                        // attempt with no query and no create, Validate runs the AX existence
                        // query, and any other result falls through to creation without a query.
                        AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext,
                            item.SourceXml, out var validationResult);
                        switch (validationResult)
                        {
                            case ValidationResult.SkipValidation:
                                Log.WriteDiagIf(1, () =>
                                    "The validation check for the Master Dimension: 'Configuration' for product with item id: '"
                                    + item.ItemId + "' and config id: '" + configId +
                                    "' was skipped as instructed by the custom extension.");
                                // This return lies outside the try, so AfterCreateEntity is not
                                // called on this path.
                                return false;
                            case ValidationResult.Validate:
                                // Queries AX by item id and config id.
                                var masterDimensionConfigurationExists =
                                    dynamicServiceContext.AxDataBridge.ValidateMasterDimensionConfig(item.ItemId,
                                        configId);
                                if (masterDimensionConfigurationExists)
                                {
                                    Log.WriteDiagIf(1, () =>
                                        "Master Dimension: 'Configuration' for product with item id: '" +
                                        item.ItemId + "' and config id: '" + configId + "', already exists.");
                                    // An existing configuration is reported as success without
                                    // creating or recording anything, and without the after-create
                                    // hook.
                                    return true;
                                }

                                break;
                        }
                    }

                    // Declared outside the try so that the finally can pass the extension's
                    // decision on to AfterCreateEntity.
                    var preventCreatingDefaultProductVariant = false;
                    try
                    {
                        Log.WriteDiagIf(1, () =>
                            "Creating Master Dimension: 'Configuration' for product with Item-Id: '" +
                            item.ItemId + "' and config id: '" + configId + "'.");
                        // The extension may set the flag to true to cancel; despite its name, here
                        // it cancels this configuration create.
                        AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext,
                            item.SourceXml, out preventCreatingDefaultProductVariant);
                        if (preventCreatingDefaultProductVariant)
                        {
                            Log.WriteDiagIf(1, () =>
                                "The Create Entity request for the Master Dimension: 'Configuration', was aborted by a custom extension for the item with Item-Id: '" +
                                item.ItemId + "' and config id: '" + configId +
                                "' in the 'BeforeCreateEntity()' hook.");
                            // Returning inside the try still runs the finally, so
                            // AfterCreateEntity sees the abort flag set to true.
                            return false;
                        }

                        var createdEntity =
                            AxProxiesManager.CreateEntity(dynamicServiceContext, masterConfigurationEntity);

                        // Copies the record id from AX's response onto the local entity before the
                        // entity is recorded as processed.
                        dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(masterConfigurationEntity,
                            createdEntity);

                        // Records the entity as created for the item. Only this success path adds
                        // a processed record.
                        dynamicServiceContext.AddProcessedRecord(masterConfigurationEntity, item.ItemId,
                            ExpAxResultType.Created, true);

                        Log.WriteDiagIf(1, () =>
                            "Done Creating Master Dimension: 'Configuration' with Item-Id: '" + item.ItemId +
                            "' and config id: '" + configId + "'.");

                        // True is reached only after a successful create; an existing
                        // configuration also returns true, but from the validation branch.
                        return true;
                    }
                    catch (Exception exception)
                    {
                        Log.WriteError("Unable to create Master Dimension: 'Configuration' with Item-Id: '" +
                                       item.ItemId + "' and config id: '" + configId + "'.\r\n\r\n" +
                                       exception.Message);
                        // Only the message text is logged. The bare throw rethrows the original
                        // exception with its stack trace kept.
                        throw;
                    }
                    finally
                    {
                        Log.WriteDiagIf(3, () =>
                            "Invoking the 'AfterCreateEntity()' hook post create attempt for item with Item-Id: '" +
                            item.ItemId + "' and config id: '" + configId + "'.");
                        // Runs after a create, an abort or an exception, and passes the abort flag
                        // as it stood at that moment.
                        AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext,
                            item.SourceXml, preventCreatingDefaultProductVariant);
                    }
                }
               ).Wait();
            }
        }

        /// <summary>
        /// Color counterpart of createMasterDimensionConfig, following the same order: cache check,
        /// validation hook, before-create abort, create, record and after-create hook. The
        /// difference is that validation always runs here, because there is no flag to turn it off.
        /// Items without a color return at once.
        /// </summary>
        private static void createMasterDimensionColor(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            if (string.IsNullOrEmpty(item.Color))
            {
                return;
            }

            // The cache lookup is keyed by item id, color and company name.
            if (!AxCache.CacheContainsColor(item.ItemId, item.Color, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheColorCreationTaskAsync(item.ItemId,
                   item.Color,
                   dynamicServiceContext.AxIdentifier.Company.Name,
                           () =>
                           {
                               // The entity is built from the item alone, so the color value comes
                               // from item.Color.
                               var masterColorEntity = dynamicServiceContext.AxDataBridge.CreateMasterDimensionColor(item);

                               var axContext = new AxContext(dynamicServiceContext, masterColorEntity);

                               Log.WriteDiagIf(1, () => $"Checking to see if Dimension: 'Color' for product with Item-Id: '" + item.ItemId + "' and Color id: '" + item.Color + "', exists.");
                               // As for configurations, SkipValidation returns without creating,
                               // an existing color returns true, and any other result falls
                               // through to creation.
                               AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, item.SourceXml, out var validationResult);
                               switch (validationResult)
                               {
                                   case ValidationResult.SkipValidation:
                                       Log.WriteDiagIf(1, () => "The validation check for the Master Dimension: 'Color' for product with item id: '" + item.ItemId + "' and Color id: '" + item.Color + "', was skipped as instructed by the custom extension.");
                                       // This return lies outside the try, so AfterCreateEntity is
                                       // not invoked on this path.
                                       return false;
                                   case ValidationResult.Validate:
                                       var masterDimensionColorExists = dynamicServiceContext.AxDataBridge.ValidateMasterDimensionColor(item.ItemId, item.Color);
                                       if (masterDimensionColorExists)
                                       {
                                           Log.WriteDiagIf(1, () => "Master Dimension: 'Color' for product with item id: '" + item.ItemId + "' and Color id: '" + item.Color + "', already exists.");
                                           return true;
                                       }

                                       break;
                               }

                               var preventCreatingDefaultProductVariant = false;
                               try
                               {
                                   Log.WriteDiagIf(1, () => $"Creating Master Dimension: 'Color' for product with item id: '" + item.ItemId + "' and Color id: '" + item.Color + "'.");
                                   // The extension's abort flag. When it is set, the create is
                                   // cancelled and the finally still reports it to
                                   // AfterCreateEntity.
                                   AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);
                                   if (preventCreatingDefaultProductVariant)
                                   {
                                       Log.WriteDiagIf(1, () => "The Create Entity request for the Master Dimension: 'Color', was aborted by a custom extension for the item with Item-Id: '" + item.ItemId + "' and Color id: '" + item.Color + "' in the 'BeforeCreateEntity()' hook.");
                                       return false;
                                   }

                                   var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, masterColorEntity);

                                   dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(masterColorEntity, createdEntity);

                                   // Recorded as Created only after AX has returned the entity and
                                   // its record id has been applied.
                                   dynamicServiceContext.AddProcessedRecord(masterColorEntity, item.ItemId, ExpAxResultType.Created, true);

                                   Log.WriteDiagIf(1, () => $"Done Creating Master Dimension: 'Color' with Item-Id: '" + item.ItemId + "' and Color id: '" + item.Color + "'.");

                                   return true;
                               }
                               catch (Exception exception)
                               {
                                   Log.WriteError($"Unable to create Master Dimension: 'Color' for item with Item-Id: '" + item.ItemId + "' and Color id: '" + item.Color + "'.\r\n\r\n" + exception.Message);
                                   // The rethrow keeps the original exception after the message
                                   // has been logged.
                                   throw;
                               }
                               finally
                               {
                                   Log.WriteDiagIf(3, () => $"Invoking the 'AfterCreateEntity()' hook post create attempt for Dimension: 'Color' with Item-Id: '" + item.ItemId + "' and Color id: '" + item.Color + "'.");
                                   AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
                               }
                           }
                   ).Wait();
            }
        }

        /// <summary>
        /// Size counterpart of the color method, with the same flow. It returns at once for an item
        /// without a size. The cache check here is CacheContainSize.
        /// </summary>
        private static void createMasterDimensionSize(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            if (string.IsNullOrEmpty(item.Size))
            {
                return;
            }

            // The cache lookup is keyed by item id, size and company name.
            if (!AxCache.CacheContainSize(item.ItemId, item.Size, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheSizeCreationTaskAsync(item.ItemId,
                   item.Size,
                   dynamicServiceContext.AxIdentifier.Company.Name,
                           () =>
                           {
                               var masterSizeEntity = dynamicServiceContext.AxDataBridge.CreateMasterDimensionSize(item);

                               var axContext = new AxContext(dynamicServiceContext, masterSizeEntity);

                               Log.WriteDiagIf(1, () => $"Checking to see if Dimension: 'Size' for product with Item-Id: '" + item.ItemId + "' and Size id: '" + item.Size + "', exists.");
                               // The validation result chooses between skipping, checking and
                               // possibly returning, or creating.
                               AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, item.SourceXml, out var validationResult);
                               switch (validationResult)
                               {
                                   case ValidationResult.SkipValidation:
                                       Log.WriteDiagIf(1, () => "The validation check for the Master Dimension: 'Size' for product with item id: '" + item.ItemId + "' and Size id: '" + item.Size + "', was skipped as instructed by the custom extension.");
                                       return false;
                                   case ValidationResult.Validate:
                                       // Queries AX by item id and size.
                                       var masterDimensionSizeExists = dynamicServiceContext.AxDataBridge.ValidateMasterDimensionSize(item.ItemId, item.Size);
                                       if (masterDimensionSizeExists)
                                       {
                                           Log.WriteDiagIf(1, () => "Master Dimension: 'Size' for product with item id: '" + item.ItemId + "' and Size id: '" + item.Size + "', already exists.");
                                           return true;
                                       }

                                       break;
                               }

                               var preventCreatingDefaultProductVariant = false;
                               try
                               {
                                   Log.WriteDiagIf(1, () => $"Creating Master Dimension: 'Size' for product with item id: '" + item.ItemId + "' and Size id: '" + item.Size + "'.");
                                   AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);
                                   if (preventCreatingDefaultProductVariant)
                                   {
                                       Log.WriteDiagIf(1, () => "The Create Entity request for the Master Dimension: 'Size', was aborted by a custom extension for the item with Item-Id: '" + item.ItemId + "' and Size id: '" + item.Size + "' in the 'BeforeCreateEntity()' hook.");
                                       // This return is inside the try, so the finally still runs
                                       // and passes the abort to AfterCreateEntity.
                                       return false;
                                   }

                                   var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, masterSizeEntity);

                                   dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(masterSizeEntity, createdEntity);

                                   // The processed record is added only on the success path.
                                   dynamicServiceContext.AddProcessedRecord(masterSizeEntity, item.ItemId, ExpAxResultType.Created, true);

                                   Log.WriteDiagIf(1, () => $"Done Creating Master Dimension: 'Size' with Item-Id: '" + item.ItemId + "' and Size id: '" + item.Size + "'.");

                                   return true;
                               }
                               catch (Exception exception)
                               {
                                   Log.WriteError($"Unable to create Master Dimension: 'Size' for item with Item-Id: '" + item.ItemId + "' and Size id: '" + item.Size + "'.\r\n\r\n" + exception.Message);
                                   throw;
                               }
                               finally
                               {
                                   Log.WriteDiagIf(3, () => $"Invoking the 'AfterCreateEntity()' hook post create attempt for Dimension: 'Size' with Item-Id: '" + item.ItemId + "' and Size id: '" + item.Size + "'.");
                                   AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
                               }
                           }
                   ).Wait();
            }
        }

        /// <summary>
        /// Style counterpart of the color and size methods, with one extra rule: on Ax2009 no style
        /// is ever created, and that version check comes before the check on the style value
        /// itself.
        /// </summary>
        private static void createMasterDimensionStyle(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            // Checked first, so Ax2009 returns even when the item has a style.
            // CreateMasterDimensions calls this method on every AX version and relies on this
            // guard.
            if (dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                return;
            }

            if (string.IsNullOrEmpty(item.Style))
            {
                return;
            }

            if (!AxCache.CacheContainsStyle(item.ItemId, item.Style, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheStyleCreationTaskAsync(item.ItemId,
                   item.Style,
                   dynamicServiceContext.AxIdentifier.Company.Name,
                           () =>
                           {
                               // Declared before validation here rather than just before the try.
                               // This changes nothing, because only the try and the finally read
                               // it.
                               var preventCreatingDefaultProductVariant = false;

                               var masterStyleEntity = dynamicServiceContext.AxDataBridge.CreateMasterDimensionStyle(item);

                               var axContext = new AxContext(dynamicServiceContext, masterStyleEntity);

                               Log.WriteDiagIf(1, () => $"Checking to see if Dimension: 'Style' for product with Item-Id: '" + item.ItemId + "' and Style id: '" + item.Style + "', exists.");
                               // The same three-way handling of the validation hook as for color
                               // and size.
                               AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, item.SourceXml, out var validationResult);
                               switch (validationResult)
                               {
                                   case ValidationResult.SkipValidation:
                                       Log.WriteDiagIf(1, () => "The validation check for the Master Dimension: 'Style' for product with item id: '" + item.ItemId + "' and Style id: '" + item.Style + "', was skipped as instructed by the custom extension.");
                                       return false;
                                   case ValidationResult.Validate:
                                       // Queries AX by item id and style.
                                       var masterDimensionStyleExists = dynamicServiceContext.AxDataBridge.ValidateMasterDimensionStyle(item.ItemId, item.Style);
                                       if (masterDimensionStyleExists)
                                       {
                                           Log.WriteDiagIf(1, () => "Master Dimension: 'Style' for product with item id: '" + item.ItemId + "' and Style id: '" + item.Style + "', already exists.");
                                           return true;
                                       }

                                       break;
                               }

                               try
                               {
                                   Log.WriteDiagIf(1, () => $"Creating Master Dimension: 'Style' for product with item id: '" + item.ItemId + "' and Style id: '" + item.Style + "'.");
                                   // When the extension sets the flag, the create is cancelled and
                                   // the finally reports it.
                                   AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);
                                   if (preventCreatingDefaultProductVariant)
                                   {
                                       Log.WriteDiagIf(1, () => "The Create Entity request for the Master Dimension: 'Style', was aborted by a custom extension for the item with Item-Id: '" + item.ItemId + "' and Style id: '" + item.Style + "' in the 'BeforeCreateEntity()' hook.");
                                       return false;
                                   }

                                   var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, masterStyleEntity);

                                   dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(masterStyleEntity, createdEntity);

                                   dynamicServiceContext.AddProcessedRecord(masterStyleEntity, item.ItemId, ExpAxResultType.Created, true);

                                   Log.WriteDiagIf(1, () => $"Done Creating Master Dimension: 'Style' with Item-Id: '" + item.ItemId + "' and Style id: '" + item.Style + "'.");

                                   return true;
                               }
                               catch (Exception exception)
                               {
                                   Log.WriteError($"Unable to create Master Dimension: 'Style' for item with Item-Id: '" + item.ItemId + "' and Style id: '" + item.Style + "'.\r\n\r\n" + exception.Message);
                                   throw;
                               }
                               finally
                               {
                                   Log.WriteDiagIf(3, () => $"Invoking the 'AfterCreateEntity()' hook post create attempt for Dimension: 'Style' with Item-Id: '" + item.ItemId + "' and Style id: '" + item.Style + "'.");
                                   // AfterCreateEntity is not reached on the SkipValidation or
                                   // already-exists returns above, because those lie outside the
                                   // try.
                                   AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
                               }
                           }
                   ).Wait();
            }
        }

        /// <summary>
        /// Chooses the config id for an assembly. A non-empty ConfigId is used as given and marked
        /// overridden. Without one, items of the NoConfigId types get an empty id that is still
        /// marked overridden, while all other items get "Default", marked not overridden. In the
        /// config-id path of CreateProductIfNotExists, the overridden flag decides whether existing
        /// configurations and variants are looked for before creating.
        /// </summary>
        private static void verifyAssemblyItemExist(IDynamicServiceContext dynamicServiceContext, AxItem axItem)
        {
            if (!string.IsNullOrEmpty(axItem.ConfigId))
            {
                CreateProductIfNotExists(dynamicServiceContext, axItem, true, axItem.ConfigId, true);
            }
            else
            {
                if (ItemShouldHaveAnEmptyConfigId(axItem))
                {
                    // The empty string still becomes "Default" inside CreateProductIfNotExists;
                    // what differs from the else branch is the overridden flag.
                    CreateProductIfNotExists(dynamicServiceContext, axItem, true, string.Empty, true);
                }
                else
                    CreateProductIfNotExists(dynamicServiceContext, axItem, true, ConfigIdDefault, false);
            }
        }

        /// <summary>
        /// Materials are never treated as assemblies and pass no config id, so usedConfigId becomes
        /// "Default". Whether anything beyond the product is created then depends on ConfigType and
        /// the default-variant setting.
        /// </summary>
        private static void verifyMaterialItemExist(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            CreateProductIfNotExists(dynamicServiceContext, item, false, null, false);
        }

        /// <summary>
        /// Options pass their own config id as it is, not marked overridden, and are not treated as
        /// assemblies.
        /// </summary>
        private static void verifyItemExist(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            CreateProductIfNotExists(dynamicServiceContext, item, false, item.ConfigId, false);
        }

        /// <summary>
        /// Makes sure the product exists and is released, then creates the master dimensions,
        /// product variant and dimension combination the item calls for. Three paths create
        /// variants: assemblies with an existence check and a real config id; assemblies with an
        /// empty-config type and at least one of color, size or style; and otherwise items whose
        /// ConfigType is CreateVariant, CreateVariantOnlyConfigId or Default. The first two paths
        /// return early.
        /// </summary>
        internal static void CreateProductIfNotExists(IDynamicServiceContext dynamicServiceContext, AxItem item,
            bool isAssembly, string configId, bool overriddenConfigId)
        {
            // Null or empty becomes "Default", while a whitespace-only id is kept as given. For
            // example, null gives "Default" and "C1" stays "C1".
            var usedConfigId = string.IsNullOrEmpty(configId) ? ConfigIdDefault : configId;

            // The product and its release come first, so dimensions and variants are only created
            // after the product has been handled. CacheOrCreate may also decide to do nothing, and
            // the steps below still run.
            CacheOrCreate(dynamicServiceContext, item, isAssembly);

            // Assemblies whose AssemblyExistsCheck is off skip both assembly paths and go straight
            // to the ConfigType rules below.
            if (isAssembly && item.AssemblyExistsCheck)
            {
                // Path for a real config id: the configuration dimension is created together with
                // the other dimensions. Every existence check follows overriddenConfigId, so with
                // an overridden id existing records are looked for first, and otherwise creation
                // is attempted directly.
                if (DefaultIsNotBeingUsedAsTheConfigId(usedConfigId) && ItemShouldNotHaveAnEmptyConfigId(item))
                {
                    if (dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.D365)
                    {
                        // On D365 the header is requested again here, even when
                        // PreCreateConfigHeaderForAssemblies has already requested it for this
                        // config id.
                        dynamicServiceContext.AxDataBridge.CreateConfigHeader(usedConfigId);
                    }

                    CreateMasterDimensions(dynamicServiceContext, item, usedConfigId, overriddenConfigId, true);
                    Log.WriteDiagIf(1, () => CreatingProductVariantMsg(item, usedConfigId));
                    // The variant comes before the combination, and both use the same config id
                    // and check flag.
                    createVariant(dynamicServiceContext, usedConfigId, item, overriddenConfigId);
                    createInventDimCombination(dynamicServiceContext, usedConfigId, item, overriddenConfigId);
                    Log.WriteDiagIf(1, CreatingProductVariantCompletedMsg);
                    return;
                }

                // The condition reads as "any of color, size or style is set". For example, color
                // "Red" with no size or style qualifies, while an item with none of the three
                // falls through to the ConfigType rules.
                if (ItemShouldHaveAnEmptyConfigId(item) &&
                    (!(string.IsNullOrEmpty(item.Color) && string.IsNullOrEmpty(item.Size)) || !string.IsNullOrEmpty(item.Style)))
                {
                    // The config dimension is not created here, so usedConfigId is not used by
                    // CreateMasterDimensions. The variant and the combination get an empty config
                    // id and always look for existing records first.
                    CreateMasterDimensions(dynamicServiceContext, item, usedConfigId, overriddenConfigId, false);
                    Log.WriteDiagIf(1, () => CreatingProductVariantMsg(item, usedConfigId));
                    createVariant(dynamicServiceContext, string.Empty, item, true);
                    createInventDimCombination(dynamicServiceContext, string.Empty, item, true);
                    Log.WriteDiagIf(1, CreatingProductVariantCompletedMsg);
                    return;
                }
            }

            // Any other ConfigType, such as NoConfigId on a non-assembly, ends the method after
            // CacheOrCreate.
            if (item.ConfigType == ConfigType.CreateVariant ||
                item.ConfigType == ConfigType.CreateVariantOnlyConfigId || item.ConfigType == ConfigType.Default)
            {
                // The inverse of the setting: true when default product variants are not to be
                // created.
                var preventDefaultEmptyVariantCreation = !GetDefaultProductVariantCreationBehavior();
                // For example, no config id with CreateDefaultProductVariants off gives
                // usedConfigId "Default" and prevent true, so only the product itself is handled.
                if (DefaultIsBeingUsedAsTheConfigId(usedConfigId) && preventDefaultEmptyVariantCreation)
                {
                    return;
                }

                // Together with the check below, this means the configuration dimension is always
                // created once past the early return: either a real config id, or "Default" when
                // default variants are allowed.
                if (DefaultIsNotBeingUsedAsTheConfigId(usedConfigId))
                {
                    createMasterDimensionConfig(dynamicServiceContext, usedConfigId, item, true);
                }

                if (DefaultIsBeingUsedAsTheConfigId(usedConfigId) && NotPreventingDefaultVariantCreation(preventDefaultEmptyVariantCreation))
                {
                    createMasterDimensionConfig(dynamicServiceContext, usedConfigId, item, true);
                }


                // The config was handled just above, so createMasterDimensionConfig is false here.
                // The true passed for checkConfigExist therefore has no effect.
                CreateMasterDimensions(dynamicServiceContext, item, usedConfigId, true, false);

                Log.WriteDiagIf(1, () => CreatingProductVariantMsg(item, usedConfigId));
                // The variant is created before the combination, and both look for existing
                // records before creating.
                createVariant(dynamicServiceContext, usedConfigId, item, true);
                createInventDimCombination(dynamicServiceContext, usedConfigId, item, true);
                Log.WriteDiagIf(1, CreatingProductVariantCompletedMsg);
            }
        }

        private static bool GetDefaultProductVariantCreationBehavior() => AxSettings.CreateDefaultProductVariants;

        /// <summary>
        /// Read once, when the semaphore is initialised, so a later change to the setting does not
        /// resize it. The value must be at least 1. A negative value makes the SemaphoreSlim
        /// constructor throw, which surfaces as a TypeInitializationException, and zero leaves
        /// every group waiting forever.
        /// </summary>
        private static int GetAxConcurrencyLimit() => AxSettings.AxItemCreationConcurrencyLimit;

        private static string CreatingProductVariantCompletedMsg() => "Done creating assembly product variant.";

        /// <summary>
        /// Message text for the variant-creation log lines. Null dimensions print as empty.
        /// </summary>
        private static string CreatingProductVariantMsg(AxItem item, string usedConfigId) =>
            "Creating assembly product variant for product " + item.ItemId + " with config id " + usedConfigId + ", color " + item.Color + ", size " + item.Size + ", style " + item.Style;

        private static bool NotPreventingDefaultVariantCreation(bool preventCreatingDefaultProductVariant) => !preventCreatingDefaultProductVariant;

        private static bool DefaultIsNotBeingUsedAsTheConfigId(string usedConfigId) => !usedConfigId.AreEqual(ConfigIdDefault);

        private static bool DefaultIsBeingUsedAsTheConfigId(string usedConfigId) => usedConfigId.AreEqual(ConfigIdDefault);

        /// <summary>
        /// Ensures the product or product master for the item exists in AX and is released, subject
        /// to the extension hooks and the exists-check rules. Assemblies are built as product
        /// masters unless they have an empty-config type and no color, size or style.
        /// BeforeValidateProduct and ValidateEntity run on every call that gets past the assembly
        /// check, before the cache is consulted; creation and release run only inside the cached
        /// task.
        /// </summary>
        private static void CacheOrCreate(IDynamicServiceContext dynamicServiceContext, AxItem axItem, bool isAssembly)
        {
            // Starts equal to isAssembly and can only change from true to false below, so
            // isProductMaster implies isAssembly.
            bool isProductMaster = isAssembly;
            var companyProductKey = GetCompanyProductKey(dynamicServiceContext, axItem);
            var createProductsIsEnabled = CreateProductsIsEnabled(dynamicServiceContext, axItem);

            // An assembly with AssemblyExistsCheck off is not validated, created or released; only
            // a log line is written.
            if (NotCheckingIfAssemblyExists(axItem, isAssembly))
            {
                Log.WriteDiagIf(3,
                    () => "An explicit request to not check if the assembly exist has been made for the AX Item with Item-Id: '" + axItem.ItemId + "' and Name: '" + axItem.SearchName + "'.");
            }
            else
            {
                // Only assemblies with an empty-config type and no dimensions at all drop down to
                // a plain product. An assembly with a config id, or with any dimension, stays a
                // product master.
                if (ItemMayBeProductMaster(axItem))
                {
                    if (ItemDoesNotHaveAnyDimensions(axItem))
                    {
                        Log.WriteDiagIf(3,
                            () => "Color, Size and Style Dimensions have not been specified for the AX Item with Item-Id: '" +
                                  axItem.ItemId + "' and Name: '" + axItem.SearchName + "'; item will not be considered a Product Master.");
                        isProductMaster = false;
                    }
                }

                // The legacy hook. A true result means creation is omitted, and it is checked
                // below together with the other reasons.
                var skip = BeforeValidateProduct(dynamicServiceContext, axItem);
                // Builds the entity the product would be created as, either a master or a plain
                // product, so the validation hook can inspect it. This entity is not reused;
                // creation builds a fresh one.
                var validationResult = ValidateEntityCheck(dynamicServiceContext, axItem, isProductMaster);

                // Any one reason is enough to omit both creation and release: the legacy hook
                // skip, a SkipValidation result, creation not enabled, or ExistsCheck explicitly
                // false.
                if (OmitCreatingAxItem(skip, validationResult, createProductsIsEnabled, axItem.ExistsCheck))
                {
                    Log.WriteDiagIf(3,
                        () => "An explicit request has been made to omit creating the AX Item with Item-Id: '" +
                              axItem.ItemId + "' and Name: '" + axItem.SearchName + "'.");
                }
                else
                {
                    // The lookup uses both the company/item key and isAssembly.
                    if (!AxCache.CacheContainsItem(companyProductKey, isAssembly))
                    {
                        AxCache.CacheItemCreationTaskAsync(companyProductKey, isAssembly, () =>
                        {
                            try
                            {
                                // With any validation result other than Validate, no AX query is
                                // made and the product counts as missing.
                                bool productDoesNotExist = !ProductExists(dynamicServiceContext, validationResult, axItem);

                                // Ax2009 never creates products here but still goes on to the
                                // release step. A NotFound result also leads into the create
                                // branch, because ProductExists makes no query for it.
                                if (IsNotAx2009(dynamicServiceContext) && (productDoesNotExist || ProductWasNotFound(validationResult)))
                                {
                                    Log.WriteDiagIf(3, () => "AX Item with Item-Id: '" + axItem.ItemId + "' and Name: '" + axItem.SearchName + "', was not found or doesn't exist. Getting Ready to create.");

                                    if (isAssembly && isProductMaster)
                                    {
                                        // A product master also gets an item config reference, but
                                        // only when its ConfigType is Item.
                                        CreateProductMaster(dynamicServiceContext, axItem);
                                        CreateItemConfigReference(dynamicServiceContext, axItem);
                                    }
                                    else
                                    {
                                        CreateProduct(dynamicServiceContext, axItem);
                                    }
                                }

                                // Release is attempted whether or not anything was created, so an
                                // existing but unreleased product is released too.
                                ReleaseAxItem(dynamicServiceContext, axItem, isProductMaster);

                                // The creation function reports true whenever it finishes without
                                // an exception.
                                return true;
                            }
                            catch (Exception exception)
                            {
                                // Only the message text is logged, and the exception is rethrown
                                // unchanged.
                                Log.WriteError("Unable to cache or create AX Item with Item-Id: '" + axItem.ItemId + "' and Name: '" + axItem.SearchName + "'.\r\n\r\n" + exception.Message);
                                throw;
                            }
                        }).Wait();
                    }
                }
            }
        }

        /// <summary>
        /// For example, company "C01" and item "A100" give "C01|A100". This uses
        /// CompanySettings.CompanyName, while the dimension, variant and combination caches use
        /// AxIdentifier.Company.Name.
        /// </summary>
        private static string GetCompanyProductKey(IDynamicServiceContext dynamicServiceContext, AxItem axItem) =>
            string.Format(CompanyProductKeyFormat, dynamicServiceContext.CompanySettings.CompanyName, axItem.ItemId);

        /// <summary>
        /// ExistsCheck is a nullable flag: true enables creation, false disables it, and null
        /// enables it only in a Simulate run. For example, null without Simulate gives (false ||
        /// false) &amp;&amp; true, which is false.
        /// </summary>
        private static bool CreateProductsIsEnabled(IDynamicServiceContext dynamicServiceContext, AxItem axItem) =>
            (dynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.Simulate) || axItem.ExistsCheck == true) && axItem.ExistsCheck != false;

        /// <summary>
        /// True only for assemblies whose AssemblyExistsCheck is off.
        /// </summary>
        private static bool NotCheckingIfAssemblyExists(AxItem axItem, bool isAssembly) => isAssembly && !axItem.AssemblyExistsCheck;

        /// <summary>
        /// True for assemblies with an empty-config type. CacheOrCreate then demotes them to plain
        /// products when they also lack every dimension.
        /// </summary>
        private static bool ItemMayBeProductMaster(AxItem potentialProductMaster)
        {
            var hasBoM             = ItemHasBoM(potentialProductMaster.AxItemType);
            var hasAnEmptyConfigId = ItemShouldHaveAnEmptyConfigId(potentialProductMaster);

            return hasBoM && hasAnEmptyConfigId;
        }

        /// <summary>
        /// An empty string counts the same as null for each of the three dimensions.
        /// </summary>
        private static bool ItemDoesNotHaveAnyDimensions(AxItem axItem)
        {
            var itemHasNoColor = string.IsNullOrEmpty(axItem.Color);
            var itemHasNoSize  = string.IsNullOrEmpty(axItem.Size);
            var itemHasNoStyle = string.IsNullOrEmpty(axItem.Style);

            return itemHasNoColor && itemHasNoSize && itemHasNoStyle;
        }

        /**
         * Legacy call to invoke subscribers to perform their operations before we validate a product is no longer in-use.
         */
        [Deprecated("Legacy call to invoke subscribers to perform their operations before we validate a product is no longer in-use.", "jdoe")]
        private static bool BeforeValidateProduct(IDynamicServiceContext dynamicServiceContext, AxItem itemInfo)
        {
            // No entity exists yet at this point, so the context is built with null.
            var axContext = new AxContext(dynamicServiceContext, null);

            // The extension reports through its out parameter whether the item should be skipped.
            AxIntegratorExtensionUtility.BeforeValidateProduct(dynamicServiceContext, axContext, itemInfo.SourceXml, itemInfo.ItemId, out var skip);

            return skip;
        }

        private static ValidationResult ValidateEntityCheck(IDynamicServiceContext dynamicServiceContext, AxItem axItem, bool isProductMaster)
        {
            // The entity built follows isProductMaster, so the hook sees the same shape that
            // creation would use.
            var newProductEntity = isProductMaster ? dynamicServiceContext.AxDataBridge.CreateProductMaster(axItem) : dynamicServiceContext.AxDataBridge.CreateProduct(axItem);
            var axContext = new AxContext(dynamicServiceContext, newProductEntity);

            AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, axItem.SourceXml, out var validationResult);

            return validationResult;
        }

        private static bool OmitCreatingAxItem(bool skip, ValidationResult validationResult, bool createProductEnabled, bool? existsCheckProperty)
            => skip || validationResult == ValidationResult.SkipValidation || createProductEnabled == false || existsCheckProperty == false;

        /// <summary>
        /// Only a Validate result triggers the AX query; SkipValidation, NotFound and every other
        /// result give false.
        /// </summary>
        private static bool ProductExists(IDynamicServiceContext dynamicServiceContext, ValidationResult validationResult, AxItem axItem)
        {
            var productExists = false;

            if (validationResult == ValidationResult.Validate)
            {
                productExists = AxProxiesManager.EntityExists(dynamicServiceContext, MSAxConfigurableType.Product, axItem.ItemId);
            }

            return productExists;
        }

        private static bool IsNotAx2009(IDynamicServiceContext dynamicServiceContext) => dynamicServiceContext.AxIdentifier.AxVersion != MSAxVersion.Ax2009;

        private static bool ProductWasNotFound(ValidationResult validationResult) => validationResult == ValidationResult.NotFound;

        //Items with no config Id within an XML
        private static bool ItemShouldHaveAnEmptyConfigId(AxItem axItem)
            => axItem.ConfigType == ConfigType.NoConfigId || axItem.ConfigType == ConfigType.NoConfigIdBomRoute;

        //Items with a config Id within an XML
        private static bool ItemShouldNotHaveAnEmptyConfigId(AxItem axItem)
            => axItem.ConfigType != ConfigType.NoConfigId && axItem.ConfigType != ConfigType.NoConfigIdBomRoute;

        /// <summary>
        /// Creates the product master entity in AX, applying the series' mapped properties before
        /// the extension hook sees it. The after-create hook always runs through the finally; if
        /// building the entity throws, the hook receives a null context. Exceptions are not caught
        /// here and reach the handler in CacheOrCreate. No processed record is added for the
        /// master.
        /// </summary>
        private static void CreateProductMaster(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            AxContext axContext = null;
            var preventCreatingDefaultProductVariant = false;

            try
            {
                Log.WriteDiagIf(1, () => "Creating Product Master: itemId=" + item.ItemId + ", name=" + item.DisplayName);

                var productMasterEntity = dynamicServiceContext.AxDataBridge.CreateProductMaster(item);
                // The mapped properties are set before the context is built, so the before-create
                // hook sees the final values and may still change them.
                AxMappedPropertyRegistry.SetDynamicMappedProperties(productMasterEntity, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.ProductMaster, item.SeriesId));

                axContext = new AxContext(dynamicServiceContext, productMasterEntity);
                AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);

                // The extension may cancel here; the finally still runs and passes the flag on.
                if (preventCreatingDefaultProductVariant)
                {
                    Log.WriteDiagIf(1, "Create aborted by custom extension (BeforeSaveToAx) Create Product Master.");
                    return;
                }
                var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, productMasterEntity);
                
                // The record id from AX's response is copied onto the local entity.
                dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(productMasterEntity, createdEntity);

                Log.WriteDiagIf(1, "Done Creating Product Master.");
            }
            finally
            {
                // Also runs when the create throws, so the extension is told about every attempt
                // that got past the entity build.
                AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
            }
        }

        /// <summary>
        /// Only items whose ConfigType is Item get a reference; all others are left untouched.
        /// </summary>
        private static void CreateItemConfigReference(IDynamicServiceContext dynamicServiceContext, AxItem axItem)
        {
            if (axItem.ConfigType == ConfigType.Item)
            {
                ExpBomRouteConfigUtility.CreateItemConfigReference(dynamicServiceContext, axItem, true);
            }
        }

        /// <summary>
        /// Same flow as CreateProductMaster for a plain product, using the Product mappings; here
        /// too no processed record is added.
        /// </summary>
        private static void CreateProduct(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            AxContext axContext = null;
            var preventCreatingDefaultProductVariant = false;

            try
            {
                Log.WriteDiagIf(1, () => "Creating Product: itemId=" + item.ItemId + ", name=" + item.DisplayName);

                var productEntity = dynamicServiceContext.AxDataBridge.CreateProduct(item);
                AxMappedPropertyRegistry.SetDynamicMappedProperties(productEntity, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.Product, item.SeriesId));

                axContext = new AxContext(dynamicServiceContext, productEntity);
                // The extension may cancel the plain-product create through the out flag.
                AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);

                if (preventCreatingDefaultProductVariant)
                {
                    Log.WriteDiagIf(1, "Create aborted by custom extension (BeforeCreateEntity) Create Product.");
                    return;
                }
                var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, productEntity);
                
                dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(productEntity, createdEntity);

                Log.WriteDiagIf(1, "Done Creating Product.");
            }
            finally
            {
                AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
            }
        }

        /// <summary>
        /// Releases the product in the current company only when release is enabled for the item
        /// and AX has no released product with this item id yet. The enabled test follows the same
        /// ExistsCheck and Simulate rules as product creation.
        /// </summary>
        private static void ReleaseAxItem(IDynamicServiceContext dynamicServiceContext, AxItem axItem, bool isProductMaster)
        {
            // The AX query runs only when release is enabled, because && stops at the first false
            // operand.
            if (ReleaseProductsIsEnabled(dynamicServiceContext, axItem) && ReleasedProductDoesNotExist(dynamicServiceContext, axItem))
            {    
                ReleaseProduct(dynamicServiceContext, axItem, isProductMaster);
            }
        }

        private static bool ReleaseProductsIsEnabled(IDynamicServiceContext dynamicServiceContext, AxItem axItem) =>
            (dynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.Simulate) || axItem.ExistsCheck == true) && axItem.ExistsCheck != false;

        private static bool ReleasedProductDoesNotExist(IDynamicServiceContext dynamicServiceContext, AxItem axItem) =>
            !AxProxiesManager.EntityExists(dynamicServiceContext, MSAxConfigurableType.ReleasedProduct, axItem.ItemId);

        /// <summary>
        /// Product masters are released as masters. On Ax2012 with CreateDefaultProductVariants on,
        /// they also get their master dimensions, a variant and a dimension combination right away.
        /// Plain products get only the release.
        /// </summary>
        private static void ReleaseProduct(IDynamicServiceContext dynamicServiceContext, AxItem item, bool createAsProductMaster)
        {
            if (createAsProductMaster)
            {
                ReleaseProductMaster(dynamicServiceContext, item);

                // D365 and Ax2009 never get the default variant here.
                if (IsAx2012(dynamicServiceContext))
                {
                    var shouldCreateDefaultProductVariant = GetDefaultProductVariantCreationBehavior();

                    if (shouldCreateDefaultProductVariant)
                    {
                        // A whitespace-only ConfigId counts as missing here, unlike
                        // CreateProductIfNotExists, which maps only null or empty. For example,
                        // ConfigId " " gives "Default" here.
                        string configIdBeingUsed = GetConfigIdBeingUsed(item);

                        // No existence checks are made, and the config dimension is included. For
                        // empty-config types, CreateMasterDimensions blanks the config id, so no
                        // configuration dimension is created.
                        CreateMasterDimensions(dynamicServiceContext, item, configIdBeingUsed, false, true);
                        createVariant(dynamicServiceContext, configIdBeingUsed, item, false);
                        createInventDimCombination(dynamicServiceContext, configIdBeingUsed, item, false);
                    }
                }
            }
            else
            {
                // Plain products are released without any dimensions or variants.
                releaseProduct(dynamicServiceContext, item);
            }
        }

        private static bool IsAx2012(IDynamicServiceContext dynamicServiceContext) => dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012;

        private static string GetConfigIdBeingUsed(AxItem axItem) => string.IsNullOrWhiteSpace(axItem.ConfigId) ? ConfigIdDefault : axItem.ConfigId;

        /// <summary>
        /// Creates the color, size and style dimensions one after another on the calling thread,
        /// skipping each one the item lacks, and then optionally the configuration dimension. Items
        /// with an empty-config type never get a configuration dimension, because the id is blanked
        /// and createMasterDimensionConfig returns on an empty id.
        /// </summary>
        private static void CreateMasterDimensions(IDynamicServiceContext dynamicServiceContext, AxItem axItem, string configIdBeingUsed, bool checkConfigExist, bool createMasterDimensionConfig)
        {
            createMasterDimensionColor(dynamicServiceContext, axItem);
            createMasterDimensionSize(dynamicServiceContext, axItem);
            createMasterDimensionStyle(dynamicServiceContext, axItem);

            if (createMasterDimensionConfig)
            {
                // Only the local copy of the id is blanked; the caller's variant and combination
                // calls still use the id they passed in.
                if (ItemShouldHaveAnEmptyConfigId(axItem))
                {
                    configIdBeingUsed = string.Empty;
                }

                // The parameter createMasterDimensionConfig hides the method of the same name, so
                // the call is qualified with the class name.
                ItemHelper.createMasterDimensionConfig(dynamicServiceContext, configIdBeingUsed, axItem, checkConfigExist);
            }
        }

        /// <summary>
        /// Release flow for a product master, using the ReleasedProductMaster mappings. Unlike
        /// product creation, success here adds a processed record.
        /// </summary>
        private static void ReleaseProductMaster(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            AxContext axContext = null;
            var preventCreatingDefaultProductVariant = false;

            try
            {
                Log.WriteDiagIf(1, () => $"Attempting to Create a Released Product Master: itemId={item.ItemId}");

                var masterReleasedProductEntity = dynamicServiceContext.AxDataBridge.CreateReleasedProductMaster(item);
                AxMappedPropertyRegistry.SetDynamicMappedProperties(masterReleasedProductEntity, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.ReleasedProductMaster, item.SeriesId));

                axContext = new AxContext(dynamicServiceContext, masterReleasedProductEntity);
                // The extension may cancel the release through the out flag; the finally still
                // reports it.
                AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);

                if (preventCreatingDefaultProductVariant)
                {
                    Log.WriteDiagIf(1, "Create aborted by custom extension (BeforeCreateEntity) Create Released Product Master.");
                    return;
                }
                var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, masterReleasedProductEntity);

                dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(masterReleasedProductEntity, createdEntity);

                // The processed record is added only after AX has returned the created entity.
                dynamicServiceContext.AddProcessedRecord(masterReleasedProductEntity, item.ItemId, ExpAxResultType.Created, true);

                Log.WriteDiagIf(1, "Done Creating Released Product Master.");
            }
            finally
            {
                AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
            }
        }

        /// <summary>
        /// Plain-product counterpart of ReleaseProductMaster, using the ReleasedProduct mappings.
        /// </summary>
        private static void releaseProduct(IDynamicServiceContext dynamicServiceContext, AxItem item)
        {
            AxContext axContext = null;
            var preventCreatingDefaultProductVariant = false;

            try
            {
                Log.WriteDiagIf(1, () => "Creating Released Product: itemId=" + item.ItemId);

                var releasedProductEntity = dynamicServiceContext.AxDataBridge.CreateReleasedProduct(item);
                AxMappedPropertyRegistry.SetDynamicMappedProperties(releasedProductEntity, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.ReleasedProduct, item.SeriesId));

                axContext = new AxContext(dynamicServiceContext, releasedProductEntity);
                AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out preventCreatingDefaultProductVariant);

                if (preventCreatingDefaultProductVariant)
                {
                    Log.WriteDiagIf(1, "Create aborted by custom extension (BeforeCreateEntity) Create Released Product.");
                    return;
                }
                var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, releasedProductEntity);
                
                dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(releasedProductEntity, createdEntity);

                // As for masters, the released product is recorded as Created only on the success
                // path.
                dynamicServiceContext.AddProcessedRecord(releasedProductEntity, item.ItemId, ExpAxResultType.Created, true);

                Log.WriteDiagIf(1, "Done Creating Released Product.");
            }
            finally
            {
                AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, preventCreatingDefaultProductVariant);
            }
        }

        /// <summary>
        /// Ensures the dimension combination for the item's config, color, size and style exists in
        /// the current company. It has the same shape as the dimension methods: cached creation
        /// task, optional validation, before-create abort, create, record and after-create hook.
        /// The mapped properties are applied only when creation goes ahead.
        /// </summary>
        private static void createInventDimCombination(IDynamicServiceContext dynamicServiceContext, string configId, AxItem item, bool checkReleasedVariantExists)
        {
            // The cache key covers item id, config id, color, size, style and company name, so a
            // difference in any one of them means a separate attempt.
            if (!AxCache.CacheContainsCombination(item.ItemId, configId, item.Color, item.Size, item.Style, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheCombinationCreationTaskAsync(item.ItemId,
                   configId,
                   item.Color,
                   item.Size,
                   item.Style,
                   dynamicServiceContext.AxIdentifier.Company.Name,

                           () =>
                           {

                               // Built by the same formula as in createVariant, so for the same
                               // item and config both methods use one variant id.
                               var formattedVariantId = getFormattedProductVariant(item.ItemId, configId, item.Size,
                                   item.Color, item.Style);

                               // The config id is passed separately from the formatted variant id.
                               var inventDimCombination =
                                   dynamicServiceContext.AxDataBridge.CreateInventDimCombination(item, formattedVariantId, configId);

                               var axContext = new AxContext(dynamicServiceContext, inventDimCombination);

                               // When false, the combination is created without any existence
                               // query or validation hook.
                               if (checkReleasedVariantExists)
                               {
                                   Log.WriteDiagIf(1, () =>
                                       $"Checking to see if the Released Variant as InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}', exists.");

                                   // SkipValidation returns without creating and without the
                                   // after-create hook, Validate searches AX, and any other result
                                   // goes on to creation.
                                   AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, item.SourceXml,
                                       out var validationResult);
                                   switch (validationResult)
                                   {
                                       case ValidationResult.SkipValidation:
                                           Log.WriteDiagIf(1, () => $"The validation check for the InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}', was skipped as instructed by the custom extension.");
                                           return false;
                                       case ValidationResult.Validate:
                                           var inventDimCombinationsExists =
                                               dynamicServiceContext.AxDataBridge.ValidateInventDimCombination(
                                                   formattedVariantId, item);
                                           // With PerformLegacyVariantSearch on and no match, a
                                           // second search uses the item id and config id joined
                                           // without a separator; for example, "A100" and "C1"
                                           // give "A100C1".
                                           if (AxSettings.PerformLegacyVariantSearch && !inventDimCombinationsExists)
                                           {
                                               Log.WriteDiagIf(1, () => $"InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}', already exists.");
                                               inventDimCombinationsExists =
                                                   dynamicServiceContext.AxDataBridge.ValidateInventDimCombination(
                                                       item.ItemId + configId, item);

                                           }
                                           // Found by either search, the combination is reported
                                           // as success without the create hooks.
                                           if (inventDimCombinationsExists)
                                           {
                                               return true;
                                           }

                                           break;
                                   }
                               }

                               var preventCreatingDefaultProductVariant = false;
                               try
                               {
                                   Log.WriteDiagIf(1, () =>
                                       $"Creating InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}'.");

                                   // The mapped properties are set only here, after the existence
                                   // checks, so a combination that was found is never modified.
                                   AxMappedPropertyRegistry.SetDynamicMappedProperties(inventDimCombination, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.InventDimCombination, item.SeriesId));

                                   AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext,
                                       item.SourceXml,
                                       out preventCreatingDefaultProductVariant);
                                   if (preventCreatingDefaultProductVariant)
                                   {
                                       Log.WriteDiagIf(1, () =>
                                           $"The Create Entity request for the InventDimCombination: '{inventDimCombination}' was aborted by a custom extension for the Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}' in the 'BeforeCreateEntity()' hook.");
                                       // This return is inside the try, so the finally passes the
                                       // abort on to AfterCreateEntity.
                                       return false;
                                   }

                                   var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, inventDimCombination);

                                   dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(inventDimCombination, createdEntity);

                                   // Always recorded as Created here, whereas createVariant
                                   // records Failed when AX returns null.
                                   dynamicServiceContext.AddProcessedRecord(inventDimCombination, item.ItemId, ExpAxResultType.Created, true);

                                   Log.WriteDiagIf(1, () =>
                                       $"Done Creating InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}'.");

                                   return true;
                               }
                               catch (Exception exception)
                               {
                                   Log.WriteError(
                                       $"Unable to create InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}'.\r\n\r\n{exception.Message}");
                                   throw;
                               }
                               finally
                               {
                                   Log.WriteDiagIf(3, () =>
                                       $"Invoking the 'AfterCreateEntity()' hook post create attempt for the InventDimCombination: '{inventDimCombination}' for Product with Item-Id: '{item.ItemId}' with Variant-Id: '{formattedVariantId}'.");
                                   AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml,
                                       preventCreatingDefaultProductVariant);
                               }
                           }
                   ).Wait();
            }
        }

        /// <summary>
        /// Turns the ProductVariantFormat setting into a composite format string by replacing the
        /// five named placeholders with positional ones, then fills them in. For example,
        /// "{ProductName}-{Configuration}-{Color}" with item "A100", config "C1" and color "Red"
        /// gives "A100-C1-Red". Null values print as empty, so no config gives "A100--Red". The
        /// setting must hold no other braces, because string.Format throws FormatException for
        /// them.
        /// </summary>
        private static string getFormattedProductVariant(string productName, string configuration, string size, string color, string style)
        {
            // Replace is case-sensitive, so "{color}" is left as it is and then fails in
            // string.Format.
            var productVariantFormat = AxSettings.ProductVariantFormat
                .Replace("{ProductName}", "{0}")
                .Replace("{Configuration}", "{1}")
                .Replace("{Size}", "{2}")
                .Replace("{Color}", "{3}")
                .Replace("{Style}", "{4}");
            
            // Trim removes only leading and trailing whitespace, such as a space left by an empty
            // first or last part; separators like "-" stay.
            return string.Format(productVariantFormat, productName, configuration, size, color, style).Trim();
        }

        /// <summary>
        /// Ensures a product variant with the formatted variant id exists for the item in the
        /// current company, and returns at once on Ax2009. The rest follows the same flow as
        /// createInventDimCombination: a cache check by item, variant id and company, optional
        /// validation with a legacy retry, a before-create abort, then create, record and the
        /// after-create hook.
        /// </summary>
        private static void createVariant(IDynamicServiceContext dynamicServiceContext, string configId, AxItem item, bool checkVariantExists)
        {

            if (dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                return;
            }

            // Computed outside the cached task because it is also part of the cache key.
            var formattedVariantId = getFormattedProductVariant(item.ItemId, configId, item.Size, item.Color, item.Style);

            if (!AxCache.CacheContainsVariant(item.ItemId, formattedVariantId, dynamicServiceContext.AxIdentifier.Company.Name))
            {
                AxCache.CacheVariantCreationTaskAsync(item.ItemId,
                   formattedVariantId,
                   dynamicServiceContext.AxIdentifier.Company.Name,
                           () =>
                           {
                               // The entity gets the formatted id and the raw config id
                               // separately.
                               var productVariantEntity =
                                   dynamicServiceContext.AxDataBridge.CreateProductVariant(item, formattedVariantId, configId);

                               AxContext axContext = new AxContext(dynamicServiceContext, productVariantEntity);
                               // When false, the variant is created without any existence query or
                               // validation hook.
                               if (checkVariantExists)
                               {
                                   Log.WriteDiagIf(1, () => "Checking to see if Product Variant: '" + formattedVariantId + "' exists.\r\n\r\nThe Product Variant for item with Item-Id: '" + item.ItemId + "' contains the following Dimensions: Config Id: '" + configId +
                                                          "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'.");
                                   AxIntegratorExtensionUtility.ValidateEntity(dynamicServiceContext, axContext, item.SourceXml, out var validationResult);
                                   switch (validationResult)
                                   {
                                       case ValidationResult.SkipValidation:
                                           Log.WriteDiagIf(1, () => "The validation check for the Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "', was skipped as instructed by the custom extension.");
                                           return false;
                                       case ValidationResult.Validate:
                                           var productVariantExists = dynamicServiceContext.AxDataBridge.ValidateProductVariant(formattedVariantId, item);
                                           // The legacy retry also searches for the variant under
                                           // the item id plus the config id, with no separator.
                                           if (AxSettings.PerformLegacyVariantSearch && !productVariantExists)
                                           {
                                               productVariantExists = dynamicServiceContext.AxDataBridge.ValidateProductVariant(item.ItemId + configId, item);
                                           }
                                           // A variant found by either search is reported as
                                           // success without the create hooks.
                                           if (productVariantExists)
                                           {
                                               Log.WriteDiagIf(1, () => "Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "', already exists.");
                                               return true;
                                           }

                                           break;
                                   }
                               }

                               // Holds the before-create hook's abort decision despite its name:
                               // true means the extension cancelled the create.
                               var createdAsVariant = false;
                               try
                               {
                                   Log.WriteDiagIf(1, () => "Creating Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'.");

                                   // The ProductVariant mappings are applied only on the create
                                   // path, after the existence checks.
                                   AxMappedPropertyRegistry.SetDynamicMappedProperties(productVariantEntity, item.GetMappingsForTypeName(dynamicServiceContext, MSAxConfigurableType.ProductVariant, item.SeriesId));

                                   AxIntegratorExtensionUtility.BeforeCreateEntity(dynamicServiceContext, axContext, item.SourceXml, out createdAsVariant);
                                   if (createdAsVariant)
                                   {
                                       Log.WriteDiagIf(1, () =>
                                           "The Create Entity request for the Product Variant was aborted by a custom extension for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'. in the 'BeforeCreateEntity()' hook.");
                                       return false;
                                   }

                                   var createdEntity = AxProxiesManager.CreateEntity(dynamicServiceContext, productVariantEntity);

                                   dynamicServiceContext.AxDataBridge.ApplyRecIdFromResult(productVariantEntity, createdEntity);

                                   // A null response from CreateEntity is recorded as Failed
                                   // rather than Created, and the method still returns true.
                                   dynamicServiceContext.AddProcessedRecord(productVariantEntity, item.ItemId, getAxResultType(createdEntity), true);

                                   Log.WriteDiagIf(1, () => "Done creating Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'.");

                                   return true;
                               }
                               catch (Exception exception)
                               {
                                   Log.WriteError("Unable to create Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'.\r\n\r\n" + exception.Message);
                                   throw;
                               }
                               finally
                               {
                                   Log.WriteDiagIf(3, () =>
                                       "Invoking the 'AfterCreateEntity()' hook post create attempt for Product Variant for item with Item-Id: '" + item.ItemId + "', Config Id: '" + configId + "', Color: '" + item.Color + "', Size: '" + item.Size + "' and Style: '" + item.Style + "'.");
                                   AxIntegratorExtensionUtility.AfterCreateEntity(dynamicServiceContext, axContext, item.SourceXml, createdAsVariant);
                               }
                           }
                   ).Wait();
            }
        }

        /// <summary>
        /// Null means AX returned no entity; any other value counts as created.
        /// </summary>
        private static ExpAxResultType getAxResultType(MSAxEntity createdEntity) => createdEntity == null ? ExpAxResultType.Failed : ExpAxResultType.Created;

        /// <summary>
        /// Starts one long-running task per dimension-key bucket. Buckets run in parallel, while
        /// the items in a bucket are verified in order. Each item goes through its full
        /// verification, including CacheOrCreate and CreateProductIfNotExists. Any failure makes
        /// WaitAll throw an AggregateException, which fails the group.
        /// </summary>
        private static void createNonExistentProductVariants(Dictionary<string, List<AxItem>> productsToCreate, IDynamicServiceContext dynamicServiceContext)
        {
            Task.WaitAll(productsToCreate.Select
            (
                kvp => Task.Factory.StartNew(() =>
                {
                    foreach (var item in kvp.Value)
                    {
                        // The same dispatch as for the first item of the group, so the item's type
                        // decides the path and an unknown type throws.
                        invokeAppropriateVerifyExistCommand(item, dynamicServiceContext);
                    }
                }, TaskCreationOptions.LongRunning)
            ).ToArray());
        }
    }
}
