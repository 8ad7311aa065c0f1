/*
 * Turns prepared product configurations into BOM versions and route versions in the backend
 * reached through the dynamic service context, then writes the resulting BOM ids, route ids and
 * inventory dimensions back onto sales lines. Each PrepareAssemblies call handles one
 * configuration. It either reuses the versions its assemblies already name, or builds unsaved
 * entity graphs for them and their sub-assemblies and queues those graphs in the instance's
 * version and line maps. Create must come after the prepare calls: it creates product variants and
 * config ids, saves all queued route versions, then all queued BOM versions, and finally creates
 * or updates lean schedule entries. Each save runs before-create extensions that can cancel that
 * batch, re-keys the maps to the saved entities on Ax2012 and Ax2009, runs after-create extensions
 * and activates the versions. Nothing empties the maps between calls, so one instance holds one
 * batch.
 */
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MPC.Utilities.DynamicServiceProxy.Exceptions;
using Renlerio.MSAx.Core.Config;
using Renlerio.MSAx.Core.Entities;
using Renlerio.MSAx.Core.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MSAx.Core.Workers
{
    /// <summary>
    /// The instance carries state from the prepare calls into Create. Every map is keyed by the
    /// entity object that is, or was, sent for creation, and extension hooks and reference updates
    /// look lines up by that object.
    /// </summary>
    public sealed class SalesLineBomRouteWorker
    {
        #region Members
        /// <summary>
        /// Most recently prepared configuration. generateBomVersions, generateRouteVersions and
        /// AssemblyItems read only this one, so AssemblyItems throws a NullReferenceException until
        /// PrepareAssemblies has run.
        /// </summary>
        private AxConfiguration _axConfiguration;
        /// <summary>
        /// Every configuration passed to PrepareAssemblies, in call order. configurationOf searches
        /// it to find an assembly's sales-line groups, and Create walks it for product variants and
        /// lean schedule items.
        /// </summary>
        private readonly List<AxConfiguration> _axConfigurations = new List<AxConfiguration>();
        /// <summary>
        /// Queued BOM version entity mapped to the assembly that built it. generateBomVersion fills
        /// it. On Ax2012 and Ax2009, UpdateBomReferences swaps in a new dictionary keyed by the
        /// saved entities, which is why the field is not readonly.
        /// </summary>
        private Dictionary<MSAxEntity, AxAssembly> _bomVersions = new Dictionary<MSAxEntity, AxAssembly>();
        /// <summary>
        /// Route counterpart of _bomVersions: filled by generateRouteVersion and replaced by
        /// UpdateRouteReferences on Ax2012 and Ax2009.
        /// </summary>
        private Dictionary<MSAxEntity, AxAssembly> _routeVersions = new Dictionary<MSAxEntity, AxAssembly>();
        /// <summary>
        /// Each BOM line entity mapped to the AxBom it came from, so the extension hooks can pass
        /// that line's source XML. After a re-key on Ax2012 or Ax2009, values can be null when no
        /// AxBom was registered.
        /// </summary>
        private Dictionary<MSAxEntity, AxBom> _boms = new Dictionary<MSAxEntity, AxBom>();
        /// <summary>
        /// Each route line entity mapped to the AxRoute it came from. The route hooks use it to
        /// find the operation XML, and UpdateRouteReferences rebuilds it after saving.
        /// </summary>
        private Dictionary<MSAxEntity, AxRoute> _routes = new Dictionary<MSAxEntity, AxRoute>();
        /// <summary>
        /// Supplies the data bridge, process flags, backend version and message channels. The
        /// constructor guarantees it is non-null.
        /// </summary>
        private readonly IDynamicServiceContext _dynamicServiceContext;
        #endregion

        #region Properties
        /// <summary>
        /// Assemblies of the last prepared configuration only, not of every configuration prepared
        /// on this instance.
        /// </summary>
        public List<AxAssembly> AssemblyItems
        {
            get { return _axConfiguration.Assemblies; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see entries as they are queued.
        /// After an Ax2012 or Ax2009 save, it returns the re-keyed dictionary.
        /// </summary>
        public Dictionary<MSAxEntity, AxAssembly> BomVersions
        {
            get { return _bomVersions; }
        }

        /// <summary>
        /// Live route version map, with the same lifetime as BomVersions.
        /// </summary>
        public Dictionary<MSAxEntity, AxAssembly> RouteVersions
        {
            get { return _routeVersions; }
        }

        internal IDynamicServiceContext DynamicServiceContext
        {
            get { return _dynamicServiceContext; }
        }
        #endregion

        #region Enums
        /// <summary>
        /// Result of generating one version. The sub-assembly walks use it to decide whether
        /// sub-assemblies get versions of their own.
        /// </summary>
        public enum GenerationResult
        {
            /// <summary>
            /// Returned when a new version graph was built, when an equal header is already queued,
            /// or when the graph was built but not queued.
            /// </summary>
            ReadyForCreate,
            /// <summary>
            /// Returned only when the assembly already named a version to reuse, so nothing new was
            /// built.
            /// </summary>
            AlreadyExists
        }
        #endregion

        #region Constatns
        /// <summary>
        /// Step texts sent through ClientStep around product validation and around the BOM and
        /// route create calls.
        /// </summary>
        internal const string STEP_VALIDATING_BOM_ITEMS = "Validating BOM Components.";
        internal const string STEP_VALIDATED_BOM_ITEMS = "Validated BOM Components.";
        internal const string STEP_CREATING_BOM = "Creating BOMs.";
        internal const string STEP_CREATED_BOM = "Created BOMs.";
        internal const string STEP_CREATING_ROUTE = "Creating Routes.";
        internal const string STEP_CREATED_ROUTE = "Created Routes.";
        #endregion

        #region Constructors

        /// <summary>
        /// Rejects a null context with an ArgumentException. Every other member depends on the
        /// context, so it is the only required argument.
        /// </summary>
        public SalesLineBomRouteWorker(IDynamicServiceContext dynamicServiceContext)
        {
            if (dynamicServiceContext == null)
            {
                throw new ArgumentException("Argument DynamicServiceContext cannot be null.");
            }

            _dynamicServiceContext = dynamicServiceContext;
        }

        #endregion

        #region Methods
        /// <summary>
        /// This replaces the current configuration. The version maps are not cleared, so repeated
        /// calls add to one batch for Create, each assembly matched against its own configuration.
        /// </summary>
        public void PrepareAssemblies(AxConfiguration axConfiguration, bool isAuto = false)
        {
            // The generate methods below read _axConfiguration, so it must be set before they run.
            // The list append keeps the configuration reachable for configurationOf and Create.
            _axConfiguration = axConfiguration;
            _axConfigurations.Add(axConfiguration);

            // A manual call (isAuto false) always builds both kinds. An automatic call builds only
            // the kinds whose process flag is set. For example, isAuto true with only
            // RouteVersionFlag set skips BOMs and builds routes.
            if (!isAuto || DynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.BomVersionFlag))
                generateBomVersions();

            if (!isAuto || DynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.RouteVersionFlag))
                generateRouteVersions();
        }

        /// <summary>
        /// Starts a route-version walk from every unique route assembly that has a sales line.
        /// Assemblies without one are reached only as sub-assemblies, through createSubRoutes.
        /// </summary>
        private void generateRouteVersions()
        {
            foreach (AxAssembly assembly in _axConfiguration.GetUniqueRouteAssemblies())
            {
                if (assembly.SalesLine == null)
                {
                    //Only create a bom version from the main item to avoid creating multiple versions of the same item
                    continue;
                }

                GenerationResult result = generateRouteVersion(assembly);

                // The root's result is handed down so its decision to reuse or build also governs
                // the sub-assemblies below it.
                createSubRoutes(assembly, result);
            }
        }

        /// <summary>
        /// Recursive walk of the sub-assembly tree. Descent stops at an assembly typed
        /// CreateVariantOnlyConfigId, so nothing below it gets a route version.
        /// </summary>
        private void createSubRoutes(AxAssembly assemblyItem, GenerationResult parentGenerationResult)
        {
            if (assemblyItem.UsedConfigTypeRoute == ConfigType.CreateVariantOnlyConfigId)
            {
                return;
            }

            foreach (AxAssembly subAssembly in assemblyItem.SubAssemblies)
            {
                // The root's result is used at every depth, not the sub-assembly's own. When the
                // root already existed, only sub-assemblies typed UseExistingHeader get versions
                // built anywhere in the tree.
                if (parentGenerationResult == GenerationResult.ReadyForCreate || subAssembly.UsedConfigTypeRoute == ConfigType.UseExistingHeader)
                    generateRouteVersion(subAssembly);

                createSubRoutes(subAssembly, parentGenerationResult);
            }
        }

        /// <summary>
        /// Either reuses the route version the assembly names, skips building because a matching
        /// header is already queued, or builds an unsaved version graph (version, inventory
        /// dimension, route table and route lines). A built graph is queued only when it qualifies.
        /// </summary>
        private GenerationResult generateRouteVersion(AxAssembly assembly)
        {
            // A non-empty RouteVersionId means reuse: nothing is built or queued, and the caller
            // receives AlreadyExists.
            if (!string.IsNullOrEmpty(assembly.RouteVersionId))
            {
                //Reuse existing
                if (assembly.SalesLine != null)
                {
                    // Applies the existing route id, and then the dimensions, to every sales line
                    // in this assembly's route group.
                    setSalesLineRouteId(assembly, assembly.RouteVersionId);
                    setSalesLineDimensionsRoutes(assembly);

                    // Only on Ax2012, and only for the BomRoute type, is the existing version
                    // loaded by id and activated here.
                    if (_dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 && assembly.UsedConfigTypeRoute == ConfigType.BomRoute)
                    {
                        MSAxEntity routeVersion = AxProxiesManager.GetEntity(_dynamicServiceContext, MSAxConfigurableType.RouteVersion, assembly.RouteVersionId);

                        _dynamicServiceContext.AxDataBridge.ActivateRouteVersions(new List<MSAxEntity> { routeVersion });
                    }
                }

                return GenerationResult.AlreadyExists;
            }

            // The reference comparison a != assembly excludes the assembly itself. When another
            // queued assembly matches its header, no second graph is built, yet ReadyForCreate is
            // returned so sub-assemblies are still generated.
            bool alreadyExists = _routeVersions.Values.Any(a => a != assembly && a.ExistingRouteHeaderMatch(assembly));
            if (alreadyExists)
            {
                //Will be assigned during creation if not a sub-assembly
                return GenerationResult.ReadyForCreate;
            }

            // Builds the entity in memory on the data bridge. Nothing reaches the backend until
            // CreateRoutes saves the queued keys.
            assembly.RouteVersion = this._dynamicServiceContext.AxDataBridge.CreateRouteVersion(assembly);

            var inventDim = AxInventDim.CreateFromAxAssembly(assembly);
            // The dimension object keeps the entity the bridge attached to the version, and the
            // assembly keeps the dimension object in InventDimsForRoutes.
            inventDim.InventDim = _dynamicServiceContext.AxDataBridge.AddInventDimToRouteVersion(inventDim, assembly.RouteVersion);
            assembly.InventDimsForRoutes.Add(inventDim);

            // The route table is held so its mapped properties can be applied after all lines are
            // added.
            DynamicEntity routeTable = _dynamicServiceContext.AxDataBridge.AddRouteTableToRouteVersion(assembly.RouteVersion, assembly);

            // Operation numbers are 10, 20, 30 and so on, in the order of assembly.Routes.
            int i = 1;
            foreach (AxRoute route in assembly.Routes)
            {
                // The number is set before the bridge call. A route whose entity comes back null
                // keeps its number, and the counter is not advanced for it. For example, routes A,
                // B (null entity) and C get 10, 20 and 20, and only A and C are added.
                route.OperationNum = 10 * i;
                var routeEntity = _dynamicServiceContext.AxDataBridge.AddRouteToRouteVersion(route, assembly.RouteVersion);

                if (routeEntity == null)
                    continue;

                // Registers the line so the route hooks and UpdateRouteReferences can map the
                // entity back to its AxRoute.
                _routes.Add(routeEntity, route);

                AxMappedPropertyRegistry.SetDynamicMappedProperties(routeEntity, route.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.Route, assembly.SeriesId));

                // A properties line is created only when this map has entries, and resource
                // requirements hang under that properties line. Without operation properties, no
                // requirements are added, whatever their mappings hold.
                CaseInsensitiveDictionary<string> propertyMap = route.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.RouteOperationProperties, assembly.SeriesId);

                if (propertyMap != null && propertyMap.Any())
                {
                    MSAxEntity propertiesLine = _dynamicServiceContext.AxDataBridge.AddRoutePropertiesToRoute(route, routeEntity);
                    AxMappedPropertyRegistry.SetDynamicMappedProperties(propertiesLine, propertyMap);

                    CaseInsensitiveDictionary<string> additionalPropertiesMap = route.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.RouteOperationResourceRequirements, assembly.SeriesId);

                    if (additionalPropertiesMap != null && additionalPropertiesMap.Any())
                    {
                        // Splits the requirement mappings into one set per index prefix such as
                        // "[0]" or "[1]". Each non-empty set becomes one resource requirement
                        // entity, and the loop stops at the first index whose set is empty.
                        bool foundMatches = true;
                        int index = 0;

                        while (foundMatches)
                        {
                            CaseInsensitiveDictionary<string> additionalPropertiesIndexMap = new CaseInsensitiveDictionary<string>();
                            string indexPrefix = String.Format("[{0}]", index);

                            // Keys without a prefix belong to index 0. For example, keys "Res",
                            // "[1]Res" and "[2]Res" produce three requirements, each with key
                            // "Res", and the loop ends at index 3.
                            if (index == 0)
                            {
                                //Get zero index and unindexed items
                                foreach (var item in additionalPropertiesMap.Where(m => !m.Key.StartsWith("[") || m.Key.StartsWith(indexPrefix)))
                                {
                                    // Removes every occurrence of the prefix, leaving the bare
                                    // property name that is mapped onto the entity.
                                    additionalPropertiesIndexMap.Add(item.Key.Replace(indexPrefix, ""), item.Value);
                                }
                            }
                            else
                            {
                                //Get indexed items
                                foreach (var item in additionalPropertiesMap.Where(m => m.Key.StartsWith(indexPrefix)))
                                {
                                    additionalPropertiesIndexMap.Add(item.Key.Replace(indexPrefix, ""), item.Value);
                                }
                            }

                            // Because the loop ends at the first empty index, numbering must be
                            // contiguous. With keys "[0]A" and "[2]A", only index 0 is used.
                            if (additionalPropertiesIndexMap.Count == 0)
                            {
                                //No index matches, exit while loop
                                foundMatches = false;

                                continue;
                            }

                            // When the bridge returns null, no properties are applied, but the
                            // index still advances.
                            MSAxEntity overview = _dynamicServiceContext.AxDataBridge.AddRouteResourceRequirementToRouteProperties(route, routeEntity, propertiesLine);

                            if (overview != null)
                            {
                                AxMappedPropertyRegistry.SetDynamicMappedProperties(overview, additionalPropertiesIndexMap);
                            }

                            index++;
                        }

                    }
                }

                // Reached only for routes that produced an entity, which is what keeps the
                // numbering gapless.
                i++;
            }

            //Apply entity attributes
            AxMappedPropertyRegistry.SetDynamicMappedProperties(assembly.RouteVersion, assembly.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.RouteVersion, assembly.SeriesId));
            // Version-level and table-level mappings are applied once all lines exist.
            AxMappedPropertyRegistry.SetDynamicMappedProperties(routeTable, assembly.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.RouteTable, assembly.SeriesId));

            // The graph is queued only when the type is not variant-only and there is something to
            // create: route lines, or an existing header to use. Otherwise the built graph stays
            // on assembly.RouteVersion but is never saved. For a root assembly, the sales-line
            // dimensions are then set here, because CreateRoutes will never see it.
            if (assembly.UsedConfigTypeRoute != ConfigType.CreateVariantOnlyConfigId && assembly.UsedConfigTypeRoute != ConfigType.CreateVariantOnlyDefault &&
                (assembly.Routes.Any() || (assembly.UsedConfigTypeRoute == ConfigType.UseExistingHeader && !string.IsNullOrEmpty(assembly.ExistingRouteHeaderId))))
            {
                _routeVersions.Add(assembly.RouteVersion, assembly);
                Log.WriteDiagIf(LogLevel.Normal, () => String.Format("RouteVersion for '{0}' prepared with {1} route lines.", assembly.ItemId, assembly.Routes.Count));
            }
            else if (assembly.SalesLine != null)
            {
                //Set SaleLine Route Dimensions.
                setSalesLineDimensionsRoutes(assembly);
            }

            // ReadyForCreate is returned whether or not the graph was queued, so sub-assemblies
            // are still walked.
            return GenerationResult.ReadyForCreate;
        }

        /// <summary>
        /// Starts a BOM-version walk from every unique BOM assembly that has a sales line.
        /// Sub-assemblies are reached through createSubBoms.
        /// </summary>
        private void generateBomVersions()
        {
            foreach (AxAssembly assemblyItem in _axConfiguration.GetUniqueBomAssemblies())
            {
                if (assemblyItem.SalesLine == null)
                {
                    //Only create a bom version from the main item to avoid creating multiple versions of the same item
                    continue;
                }

                GenerationResult result = generateBomVersion(assemblyItem);

                // As with routes, the root's result governs the whole sub-tree.
                createSubBoms(assemblyItem, result);
            }
        }

        /// <summary>
        /// Same recursion as createSubRoutes, driven by the BOM config type. Descent stops at
        /// CreateVariantOnlyConfigId.
        /// </summary>
        private void createSubBoms(AxAssembly assemblyItem, GenerationResult parentGenerationResult)
        {
            if (assemblyItem.UsedConfigTypeBom == ConfigType.CreateVariantOnlyConfigId)
            {
                return;
            }

            foreach (AxAssembly subAssembly in assemblyItem.SubAssemblies)
            {
                // Below a root that already existed, only sub-assemblies typed UseExistingHeader
                // are generated.
                if (parentGenerationResult == GenerationResult.ReadyForCreate || subAssembly.UsedConfigTypeBom == ConfigType.UseExistingHeader)
                    generateBomVersion(subAssembly);

                createSubBoms(subAssembly, parentGenerationResult);
            }
        }

        /// <summary>
        /// Mirrors generateRouteVersion. A non-null BomVersionInfo means reuse, and the built graph
        /// has two kinds of line: sub-assemblies, each with its own inventory dimension, and
        /// materials, which share the version's dimension.
        /// </summary>
        private GenerationResult generateBomVersion(AxAssembly assembly)
        {
            if (assembly.BomVersionInfo != null)
            {
                //Reuse exist BOM for both main item or assembly
                if (assembly.SalesLine != null)
                {
                    setSalesLineBomId(assembly, assembly.BomVersionInfo.BomId);
                    setSalesLineDimensionsBoms(assembly);

                    // Only on Ax2012, and only for the BomRoute type, is the existing BOM version
                    // loaded by its BomId and activated.
                    if (_dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 && assembly.UsedConfigTypeBom == ConfigType.BomRoute)
                    {
                        MSAxEntity bomVersion = AxProxiesManager.GetEntity(_dynamicServiceContext, MSAxConfigurableType.BomVersion,
                            assembly.BomVersionInfo.BomId);

                        _dynamicServiceContext.AxDataBridge.ActivateBomVersions(new List<MSAxEntity> { bomVersion });
                    }
                }

                return GenerationResult.AlreadyExists;
            }

            // Skips building when another queued assembly matches the header. ReadyForCreate still
            // lets the children be generated.
            bool alreadyExists = _bomVersions.Values.Any(a => a != assembly && a.ExistingBomHeaderMatch(assembly));
            if (alreadyExists)
            {
                //Will be assigned during creation if not a sub-assembly
                return GenerationResult.ReadyForCreate;
            }

            // Unsaved BOM version graph. CreateBoms saves it only if the check below queues it.
            assembly.BomVersion = this._dynamicServiceContext.AxDataBridge.CreateBomVersion(assembly);

            var inventDim = AxInventDim.CreateFromAxAssembly(assembly);
            // The same inventDim object is reused for every material line further down.
            inventDim.InventDim = _dynamicServiceContext.AxDataBridge.AddInventDimToBomVersion(inventDim, assembly.BomVersion);
            assembly.InventDimsForBoms.Add(inventDim);

            MSAxEntity bomTable = _dynamicServiceContext.AxDataBridge.AddBomTableToBomVersion(assembly.BomVersion, assembly);

            foreach (AxBom bom in assembly.Boms)
            {
                MSAxEntity newBom = null;

                if (bom.IsAssembly)
                {
                    //Check for sub-BOM
                    newBom = _dynamicServiceContext.AxDataBridge.AddSubAssemblyToBomVersion(bom.SourceAxAssembly, assembly, assembly.BomVersion);
                    // Registered so the BOM hooks can pass the sub-assembly's OriginalBomXml for
                    // this line.
                    _boms.Add(newBom, bom);

                    //Create InventDim for this sub-assembly
                    AxInventDim invent = AxInventDim.CreateFromAxAssemblyBom(bom.SourceAxAssembly, assembly);
                    // The sub-assembly line gets a dimension built from both the sub-assembly and
                    // the parent, rather than the parent's version dimension.
                    invent.InventDim = _dynamicServiceContext.AxDataBridge.AddInventDimToSubAssembly(bom.SourceAxAssembly, invent, newBom);

                    // The dimension joins InventDimBomItems only when the sub-assembly's config id
                    // is not overridden and its BOM type carries a config id.
                    if (!bom.SourceAxAssembly.ConfigIdOverridden && bom.SourceAxAssembly.UsedConfigTypeBom != ConfigType.NoConfigId &&
                        bom.SourceAxAssembly.UsedConfigTypeBom != ConfigType.NoConfigIdBomRoute)
                    {
                        //For sales BOM
                        assembly.InventDimBomItems.Add(invent);
                    }
                }
                else
                {
                    //Source material
                    newBom = _dynamicServiceContext.AxDataBridge.AddBomToBomVersion(bom, assembly.BomVersion);
                    // Material lines are registered too, so their MaterialXml can reach the hooks.
                    _boms.Add(newBom, bom);
                    // Material lines take the version's own dimension object built above.
                    _dynamicServiceContext.AxDataBridge.AddInventDimToBom(inventDim, newBom);
                }

                // Applied to each line after its dimension is attached, for both kinds of line.
                AxMappedPropertyRegistry.SetDynamicMappedProperties(newBom, bom.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.Bom, assembly.SeriesId));
            }

            AxMappedPropertyRegistry.SetDynamicMappedProperties(assembly.BomVersion, assembly.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.BomVersion, assembly.SeriesId));
            AxMappedPropertyRegistry.SetDynamicMappedProperties(bomTable, assembly.GetMappingsForTypeName(DynamicServiceContext, MSAxConfigurableType.BomTable, assembly.SeriesId));

            //Apply header to registry
            if (assembly.UsedConfigTypeBom != ConfigType.CreateVariantOnlyConfigId && assembly.UsedConfigTypeBom != ConfigType.CreateVariantOnlyDefault &&
                ((assembly.SubAssemblies.Any() || assembly.Boms.Any()) ||
                (assembly.UsedConfigTypeBom == ConfigType.UseExistingHeader && !string.IsNullOrEmpty(assembly.ExistingBomHeaderId))))
            {
                _bomVersions.Add(assembly.BomVersion, assembly);
                // The logged line count is sub-assemblies plus BOM lines. For example, 2
                // sub-assemblies and 5 materials log 7.
                Log.WriteDiagIf(LogLevel.Normal, () => String.Format("BomVersion for '{0}' prepared with {1} bom lines.", assembly.ItemId, assembly.SubAssemblies.Count + assembly.Boms.Count));
            }
            else if (assembly.SalesLine != null)
            {
                //Set SaleLine BOM Dimensions.
                setSalesLineDimensionsBoms(assembly);
            }

            return GenerationResult.ReadyForCreate;
        }

        /// <summary>
        /// Must follow the prepare calls. Variants come first so config ids and products exist
        /// before versions reference them, and routes are saved before BOMs.
        /// </summary>
        public void Create(bool isAutoCreate)
        {
            CreateProductMasterVariants();
            CreateRoutes(isAutoCreate);
            CreateBoms(isAutoCreate);

            //Check to see if LeanScheduleItems have to be handled
            if (this.DynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.BomVersionFlag) || !isAutoCreate)
            {
                Log.WriteDiagIf(LogLevel.Normal, "Updating LeanSchedule Entry Items");
                foreach (AxAssembly assemblyItem in _axConfigurations.SelectMany(c => c.GetUniqueRouteAssemblies()))
                {
                    UpdateLeanScheduleItems(assemblyItem);
                }
                Log.WriteDiagIf(LogLevel.Normal, "Done updating LeanSchedule Entry Items.");
            }
        }

        /// <summary>
        /// Does nothing when the flag check fails or nothing is queued. Otherwise it runs: before
        /// hooks, header cleanup, one create call, reading back the saved versions, re-keying,
        /// notes, after hooks, per-version activation and sales-line updates, and a final batch
        /// activation.
        /// </summary>
        private void CreateBoms(bool isAutoCreate)
        {
            if ((DynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.BomVersionFlag) || !isAutoCreate) && _bomVersions != null && _bomVersions.Count > 0)
            {
                Log.WriteDiagIf(LogLevel.Normal, String.Format("Creating {0} BomVersions.", _bomVersions.Count));

                bool cancel = false;
                MSAxEntity deleteResults = null;

                //Invoke before create extensions.
                cancel = InvokeBeforeCreateBoms();

                // A cancel from any before hook aborts the whole batch: nothing is saved, and
                // neither after hooks nor activation run.
                if (cancel)
                {
                    Log.WriteDiagIf(LogLevel.Normal, "Create aborted by custom extension (BeforeCreateEntity) Boms.");
                    return;
                }

                // Runs after the before hooks, so those hooks still see the tables of
                // UseExistingHeader versions. It runs before the create call, so those tables are
                // not sent.
                ExistingBomHeaderCleanup();

                _dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_CREATING_BOM);
                // One call creates every queued version. Its result, held in deleteResults, is
                // used both to load the saved versions and for the final activation.
                deleteResults = AxProxiesManager.CreateEntities(_dynamicServiceContext, _bomVersions.Keys.ToList());
                _dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_CREATED_BOM);

                // Loads the saved versions identified by the keys in the create result.
                List<MSAxEntity> savedBomVersions = AxProxiesManager.GetEntitiesByEntityKey(_dynamicServiceContext, MSAxConfigurableType.BomVersion, deleteResults).ToList();

                // On Ax2012 and Ax2009 this replaces _bomVersions and _boms, so every later step
                // here iterates the saved entities.
                UpdateBomReferences(savedBomVersions, deleteResults);
                // Creates notes attached to each version and, recursively, to its related
                // entities, after the versions exist.
                CreateNotes(_bomVersions.Keys.ToList());

                // cancel is always false here, because a true value returned earlier.
                InvokeAfterCreateBoms(cancel);

                foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _bomVersions)
                {
                    AxAssembly assemblyItem = kvp.Value;
                    MSAxEntity bomVersion = kvp.Key;

                    //Bom Id and Invent Dim Id
                    string bomId = _dynamicServiceContext.AxDataBridge.GetBomIdFromBomVersion(bomVersion);
                    AxInventDim inventDim = _dynamicServiceContext.AxDataBridge.GetInventDimFromBomVersion(bomVersion);


                    //This cannot be batched with the InvokeAfterCreateExtensions method since it must be activated out when not -1 (configurable items)
                    if (_dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.D365)
                    {
                        _dynamicServiceContext.AxDataBridge.ActivateBomVersion(bomId, assemblyItem.ItemId, inventDim);
                    }

                    // Only root assemblies have sales lines to update.
                    if (assemblyItem.SalesLine != null)
                    {
                        //Set BOM recid on SaleLine if this is the main item
                        setSalesLineBomId(assemblyItem, bomId);

                        //Set SaleLine InventDimId if this is the main item
                        setSalesLineDimensionsBoms(assemblyItem, inventDim.InventSiteId, inventDim.ConfigId);
                    }

                    // A config reference is recorded only for the BomRoute and NoConfigIdBomRoute
                    // types.
                    if (assemblyItem.UsedConfigTypeBom == ConfigType.BomRoute || assemblyItem.UsedConfigTypeBom == ConfigType.NoConfigIdBomRoute)
                    {
                        ExpBomRouteConfigUtility.CreateBomConfigReference(_dynamicServiceContext, assemblyItem, bomId, inventDim.ConfigId, inventDim.InventDimId);
                    }

                    _dynamicServiceContext.AddProcessedRecord(bomVersion, bomId, ExpAxResultType.BomVersion, true);
                }

                // Batch activation from the create result runs after the per-version loop, for
                // every backend version.
                _dynamicServiceContext.AxDataBridge.ActivateBomVersionsFromCreationResult(deleteResults.ArrayValues);

                Log.WriteDiagIf(LogLevel.Normal, "Done creating BomVersions.");
            }
        }

        /// <summary>
        /// Depth-first: an entity's notes are created in one call, then its related entities are
        /// visited. Null or empty note and related-entity lists are skipped.
        /// </summary>
        private void CreateNotes(List<MSAxEntity> entities)
        {
            foreach (MSAxEntity msaxEntity in entities)
            {
                if (msaxEntity.Notes != null && msaxEntity.Notes.Any())
                    AxProxiesManager.CreateEntities(DynamicServiceContext, msaxEntity.Notes);

                if (msaxEntity.RelatedEntities != null && msaxEntity.RelatedEntities.Any())
                    CreateNotes(msaxEntity.RelatedEntities);
            }
        }

        /// <summary>
        /// For every UseExistingHeader version, clears the BOM table from the version so the save
        /// does not create those lines.
        /// </summary>
        private void ExistingBomHeaderCleanup()
        {
            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _bomVersions)
            {
                AxAssembly assemblyItem = kvp.Value;
                MSAxEntity bomVersion = kvp.Key;

                if (assemblyItem.UsedConfigTypeBom == ConfigType.UseExistingHeader)
                {
                    //Clear the Bom Table lines so that they are not created
                    _dynamicServiceContext.AxDataBridge.ClearBomTableFromBomVersion(bomVersion);
                }
            }
        }

        /// <summary>
        /// The prepared configuration that holds the assembly.
        /// </summary>
        private AxConfiguration configurationOf(AxAssembly assembly)
        {
            // First match in prepare order wins. First throws InvalidOperationException when no
            // prepared configuration contains the assembly.
            return _axConfigurations.First(c => c.Assemblies.Contains(assembly));
        }

        private void setSalesLineBomId(AxAssembly assemblyItem, string bomId)
        {
            // Sets the id on every sales line whose assembly shares this BOM hash. The hash must
            // be present in the group map, and each grouped assembly needs a SalesLine, or the
            // call throws.
            List<AxAssembly> assembliesWithBom = configurationOf(assemblyItem).UniqueBomAssemblyGroups[assemblyItem.BomHash];
            foreach (AxAssembly assembly in assembliesWithBom)
            {
                _dynamicServiceContext.AxDataBridge.ApplyBomIdToSalesLine(assembly.SalesLine.UsedLine, bomId);
            }
        }

        /// <summary>
        /// Resolves each dimension as the first non-empty value among the sales line, the assembly
        /// and the optional argument, then applies the same values to every sales line in the
        /// assembly's BOM group.
        /// </summary>
        private void setSalesLineDimensionsBoms(AxAssembly assemblyItem, string bomSiteId = null, string bomConfigId = null)
        {
            List<AxAssembly> assembliesWithBom;
            // When the hash has no group, an assembly with a sales line updates just its own line.
            // One without a sales line gives up.
            if (configurationOf(assemblyItem).UniqueBomAssemblyGroups.ContainsKey(assemblyItem.BomHash))
            {
                assembliesWithBom = configurationOf(assemblyItem).UniqueBomAssemblyGroups[assemblyItem.BomHash];
            }
            else if (assemblyItem.SalesLine != null)
            {
                assembliesWithBom = new List<AxAssembly> { assemblyItem };
            }
            else
            {
                //For assemblies that don't have a sales line, we don't have enough information to continue
                return;
            }

            // Example: a sales line ConfigSiteId of "" with assembly SiteId "S1" and bomSiteId
            // "S2" gives "S1". If all sources are empty, the result is null.
            string userSaleSiteId = new[] { assemblyItem.SalesLine?.ConfigSiteId, assemblyItem.SiteId, bomSiteId }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userConfigId = new[] { assemblyItem.SalesLine?.ConfigId, assemblyItem.ConfigId, bomConfigId }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            // Color, style and size have no argument fallback, only the sales line and then the
            // assembly.
            string userColorId = new[] { assemblyItem.SalesLine?.Color, assemblyItem.Color }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userStyleId = new[] { assemblyItem.SalesLine?.Style, assemblyItem.Style }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userSizeId = new[] { assemblyItem.SalesLine?.Size, assemblyItem.Size }.FirstOrDefault(v => !String.IsNullOrEmpty(v));

            foreach (AxAssembly assembly in assembliesWithBom)
            {
                _dynamicServiceContext.AxDataBridge.ApplyInventDimToSalesLine(assembly.SalesLine.UsedLine, userConfigId, userSaleSiteId, userColorId, userStyleId, userSizeId);
            }
        }

        private void setSalesLineRouteId(AxAssembly assemblyItem, string routeId)
        {
            // Unlike the BOM-id path, there is no fallback. A RouteHash missing from the route
            // groups throws KeyNotFoundException.
            List<AxAssembly> assembliesWithBom = configurationOf(assemblyItem).UniqueRouteAssemblyGroups[assemblyItem.RouteHash];
            foreach (AxAssembly assembly in assembliesWithBom)
            {
                _dynamicServiceContext.AxDataBridge.ApplyRouteIdToSalesLine(assembly.SalesLine.UsedLine, routeId);
            }
        }

        /// <summary>
        /// Same resolution as setSalesLineDimensionsBoms, but grouped by route hash and without the
        /// single-assembly fallback when the hash is absent.
        /// </summary>
        private void setSalesLineDimensionsRoutes(AxAssembly assemblyItem, string routeSiteId = null, string routeConfigId = null)
        {
            List<AxAssembly> assembliesWithBom = configurationOf(assemblyItem).UniqueRouteAssemblyGroups[assemblyItem.RouteHash];

            string userSaleSiteId = new[] { assemblyItem.SalesLine?.ConfigSiteId, assemblyItem.SiteId, routeSiteId }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userConfigId = new[] { assemblyItem.SalesLine?.ConfigId, assemblyItem.ConfigId, routeConfigId }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userColorId = new[] { assemblyItem.SalesLine?.Color, assemblyItem.Color }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userStyleId = new[] { assemblyItem.SalesLine?.Style, assemblyItem.Style }.FirstOrDefault(v => !String.IsNullOrEmpty(v));
            string userSizeId = new[] { assemblyItem.SalesLine?.Size, assemblyItem.Size }.FirstOrDefault(v => !String.IsNullOrEmpty(v));

            foreach (AxAssembly assembly in assembliesWithBom)
            {
                _dynamicServiceContext.AxDataBridge.ApplyInventDimToSalesLine(assembly.SalesLine.UsedLine, userConfigId, userSaleSiteId, userColorId, userStyleId, userSizeId);
            }
        }

        /// <summary>
        /// Route counterpart of CreateBoms with the same step order and cancel rule. Create calls
        /// it before CreateBoms.
        /// </summary>
        private void CreateRoutes(bool isAutoCreate)
        {
            if ((DynamicServiceContext.ProcessFlags.HasFlag(SaveProcessFlags.RouteVersionFlag) || !isAutoCreate) && _routeVersions != null && _routeVersions.Count > 0)
            {
                Log.WriteDiagIf(LogLevel.Normal, String.Format("Creating {0} RouteVersions.", _routeVersions.Count));

                bool cancel = false;
                MSAxEntity deleteResults = null;

                //Invoke before create extensions.
                cancel = InvokeBeforeCreateRoutes();

                if (cancel)
                {
                    Log.WriteDiagIf(LogLevel.Normal, "Create aborted by custom extension (BeforeCreateEntity) Routes.");
                    return;
                }

                // Must run after the before hooks and before the create call, for the same reason
                // as the BOM cleanup.
                ExistingRouteHeaderCleanup();

                _dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_CREATING_ROUTE);
                deleteResults = AxProxiesManager.CreateEntities(_dynamicServiceContext, _routeVersions.Keys.ToList());
                _dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_CREATED_ROUTE);

                List<MSAxEntity> savedRouteVersions = AxProxiesManager.GetEntitiesByEntityKey(_dynamicServiceContext, MSAxConfigurableType.RouteVersion, deleteResults).ToList();

                // On Ax2012 and Ax2009 this swaps _routeVersions and _routes for maps keyed by the
                // saved entities.
                UpdateRouteReferences(savedRouteVersions, deleteResults);
                CreateNotes(_routeVersions.Keys.ToList());

                InvokeAfterCreateRoutes(cancel);

                foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _routeVersions)
                {
                    AxAssembly assemblyItem = kvp.Value;
                    MSAxEntity routeVersion = kvp.Key;

                    //Bom Id and Invent Dim Id
                    string routeId = _dynamicServiceContext.AxDataBridge.GetRouteIdFromRouteVersion(routeVersion);
                    AxInventDim inventDim = _dynamicServiceContext.AxDataBridge.GetInventDimFromRouteVersion(routeVersion);

                    //This cannot be batched with the InvokeAfterCreateExtensions method since it must be activate out when not -1 (configurable items)
                    if (_dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.D365)
                    {
                        _dynamicServiceContext.AxDataBridge.ActivateRouteVersion(routeId, assemblyItem.ItemId, inventDim);
                    }

                    if (assemblyItem.SalesLine != null)
                    {
                        //Set BOM recid on SaleLine if this is the main item
                        setSalesLineRouteId(assemblyItem, routeId);

                        //Set SaleLine InventDimId if this is the main item
                        setSalesLineDimensionsRoutes(assemblyItem, inventDim.InventSiteId, inventDim.ConfigId);
                    }

                    if (assemblyItem.UsedConfigTypeRoute == ConfigType.BomRoute || assemblyItem.UsedConfigTypeRoute == ConfigType.NoConfigIdBomRoute)
                    {
                        ExpBomRouteConfigUtility.CreateRouteConfigReference(_dynamicServiceContext, assemblyItem, routeId, inventDim.ConfigId, inventDim.InventDimId);
                    }

                    _dynamicServiceContext.AddProcessedRecord(routeVersion, routeId, ExpAxResultType.BomVersion, true);
                }
                
                // Batch activation from the create result follows the per-version work.
                _dynamicServiceContext.AxDataBridge.ActivateRouteVersionsFromCreationResult(deleteResults.ArrayValues);

                Log.WriteDiagIf(LogLevel.Normal, "Done creating RouteVersions.");
            }
        }

        /// <summary>
        /// Clears the route table from UseExistingHeader versions so the save does not create their
        /// lines.
        /// </summary>
        private void ExistingRouteHeaderCleanup()
        {
            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _routeVersions)
            {
                AxAssembly assemblyItem = kvp.Value;
                MSAxEntity routeVersion = kvp.Key;

                if (assemblyItem.UsedConfigTypeRoute == ConfigType.UseExistingHeader)
                {
                    //Clear the Bom Table lines so that they are not created
                    _dynamicServiceContext.AxDataBridge.ClearRouteTableFromRouteVersion(routeVersion);
                }
            }
        }

        /*
            SalesOrderLine.InventDim 
            BomVersion.InventDim
            BomTable.InventDim
            Bom.InventDim
            BomLine.InventDim
            BomLine.BomId
            BomVersion.BomId
            BomTable.BomId
            SalesOrderLine.BOMId*/
        private void UpdateBomReferences(IEnumerable<MSAxEntity> savedBomVersions, MSAxEntity savedBomResults)
        {
            // On Ax2012 and Ax2009, this rebuilds both maps by position: the nth saved version is
            // paired with the nth assembly in _bomVersions, and each saved BOM line with the next
            // AxBom in _boms. Both rely on the saved results coming back in queue order. Other
            // versions have the BOM ids written onto the queued versions from the create result.
            Log.WriteDiagIf(LogLevel.Detail, "Updating Bom References");
            //We need to do this for AX2009 and previous, since we are unable to pull the deleted ArrayValues, the newly created ArrayValues only contain one item (impossible to create multiple boms ine one createBom call)
            if (this._dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 || this._dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                //Need to re-sync with _bomVersions since the amount of BOMS saved might not be equal to the amount of AxAssemblies/AxBoms in our state.
                Dictionary<MSAxEntity, AxAssembly> resavedBomVersions = new Dictionary<MSAxEntity, AxAssembly>();
                Dictionary<MSAxEntity, AxBom> resavedBoms = new Dictionary<MSAxEntity, AxBom>();

                List<AxAssembly> _assemblies = _bomVersions.Values.ToList();
                List<AxBom> _axBoms = _boms.Values.ToList();
                int assemblyCounter = 0;
                int bomCounter = 0;

                Log.WriteDiagIf(LogLevel.Detail, "Looping Bom Versions");
                foreach (MSAxEntity bomVersion in savedBomVersions)
                {
                    // Throws ArgumentOutOfRangeException when more versions are saved than were
                    // queued.
                    AxAssembly assembly = _assemblies[assemblyCounter];

                    Log.WriteDiagIf(LogLevel.Detail, "Getting Bom tables from version");
                    IEnumerable<DynamicEntity> bomTables = _dynamicServiceContext.AxDataBridge.GetBomTablesFromBomVersion(bomVersion);

                    //Ensure that we have bom tables and that we are not using an existing header
                    if (bomTables != null && bomTables.Any() && assembly.UsedConfigTypeBom != ConfigType.UseExistingHeader)
                    {
                        //BomTable should actually always be 1 to 1 when we create through the ExpertBomRouteInService, so tables will only contain 1
                        List<DynamicEntity> tables = bomTables.ToList();

                        //Get the first since we are iterating through a collection we cannot perform write operations on, and we know that there will only be 1
                        MSAxEntity firstBomTable = MSAxEntity.FromDynamicEntity(tables[0],MSAxConfigurableType.BomTable);
                        //Remove it since we want to replace it with its updated variant
                        tables.RemoveAt(0);
                        //Add it again at the same index
                        tables.Insert(0, firstBomTable);

                        Log.WriteDiagIf(LogLevel.Detail, "Getting Bom lines");
                        // Lines are read from the converted table, and each one is converted and
                        // paired with the next AxBom. For example, with AxBoms b1 to b5 and saved
                        // versions holding 3 and 2 lines, they pair b1 to b3 and then b4 and b5.
                        List<DynamicEntity> bomLines = _dynamicServiceContext.AxDataBridge.GetBomsFromBomTable(firstBomTable).ToList();
                        var bomlinesToReplace = new List<DynamicEntity>();

                        Log.WriteDiagIf(LogLevel.Detail, "Looping Bom lines");
                        foreach (DynamicEntity bomLine in bomLines)
                        {
                            MSAxEntity msaxBomLine = MSAxEntity.FromDynamicEntity(bomLine,MSAxConfigurableType.Bom);

                            bomlinesToReplace.Add(msaxBomLine);

                            // When no AxBoms were registered, each line maps to null and the
                            // counter stays put. The after hooks skip such lines.
                            if(_axBoms.Any())
                            {
                                resavedBoms.Add(msaxBomLine, _axBoms[bomCounter]);
                                bomCounter++;
                            }
                            else
                            {
                                resavedBoms.Add(msaxBomLine, null);
                            }
                        }

                        //Then since we cannot remove the entire collection with the edit we are replacing it with items then adding items back
                        bomLines.Clear();
                        bomLines.AddRange(bomlinesToReplace);

                        // Writes the converted table and lines back, so the entities the hooks
                        // later read are the same objects used as keys in resavedBoms.
                        bomVersion["BOMTable"].DynamicValueList = tables;
                        firstBomTable["BOM"].DynamicValueList = bomLines;
                    }

                    resavedBomVersions.Add(bomVersion, assembly);
                    assemblyCounter++;
                }

                // From here on, every step in CreateBoms sees the re-keyed maps.
                _bomVersions = resavedBomVersions;
                _boms = resavedBoms;
                Log.WriteDiagIf(LogLevel.Detail, "Done updating BOM References");
            }
            else
            {
                _dynamicServiceContext.AxDataBridge.ApplyBomIdToBomVersionsFromResults(savedBomResults, _bomVersions);
            }
        }

        /// <summary>
        /// Runs the after-create hook on each version, then on each of its tables, then on each
        /// line. Each call passes the matching source XML: the assembly's OriginalBomXml for
        /// versions and tables, and the sub-assembly's BOM XML or the material XML for lines.
        /// </summary>
        private void InvokeAfterCreateBoms(bool cancel)
        {
            //Extensions to run after BOM create
            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _bomVersions)
            {
                MSAxEntity newEntity = kvp.Key;
                AxAssembly item = kvp.Value;

                AxContext extenssionWrapper = new AxContext(_dynamicServiceContext, newEntity);
                Log.WriteDiagIf(LogLevel.Detail, "OriginalBomXml: " + item.OriginalBomXml);
                AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalBomXml, cancel);

                IEnumerable<DynamicEntity> bomTables = _dynamicServiceContext.AxDataBridge.GetBomTablesFromBomVersion(newEntity);

                //Ensure that we have bom tables and that we are not using an existing header
                if(!(bomTables != null && bomTables.Any()) || item.UsedConfigTypeBom == ConfigType.UseExistingHeader)
                {
                    continue;
                }

                IEnumerable<MSAxEntity> bomTablesAsMSAxEntity = bomTables.Cast<MSAxEntity>();
                
                foreach (MSAxEntity bomTable in bomTablesAsMSAxEntity)
                {
                    extenssionWrapper = new AxContext(_dynamicServiceContext, bomTable);
                    AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalBomXml, cancel);

                    if (cancel)
                    {
                        break;
                    }

                    IEnumerable<DynamicEntity> boms = _dynamicServiceContext.AxDataBridge.GetBomsFromBomTable(bomTable);
                    IEnumerable<MSAxEntity> bomsAsMSAxEntity = boms?.Cast<MSAxEntity>();

                    if (bomsAsMSAxEntity == null)
                    {
                        continue;
                    }

                    //We loop through both so we can fetch the stored incoming config BOM
                    foreach (MSAxEntity bom in bomsAsMSAxEntity)
                    {
                        extenssionWrapper = new AxContext(_dynamicServiceContext, bom);
                        // Throws KeyNotFoundException for a line entity that is not in _boms. A
                        // mapped null value means no source is known, and the line is skipped.
                        AxBom axBom = _boms[bom];
                        if (axBom == null)
                        {
                            continue;
                        }

                        // Sub-assembly lines pass the sub-assembly's original BOM XML, and
                        // material lines pass the material XML.
                        AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper, axBom.IsAssembly
                                                                                                                    ? axBom.SourceAxAssembly.OriginalBomXml
                                                                                                                    : axBom.SourceMaterial.MaterialXml, cancel);
                        if (cancel)
                        {
                            break;
                        }
                    }
                }
            }
        }

        private bool InvokeBeforeCreateBoms()
        {
            // Visits entities in the same order as the after hooks: version, its tables, then each
            // table's lines. A line missing from _boms throws KeyNotFoundException, since there is
            // no null check here.
            Log.WriteDiagIf(LogLevel.Detail, "SalesLineBomRouteWorker.InvokeBeforeCreateBoms");
            //Extensions to run before create boms.
            bool cancel = false;

            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _bomVersions)
            {
                MSAxEntity msaxEntity = kvp.Key;
                AxAssembly axAssemblyItem = kvp.Value;

                AxContext extensionWrapper = new AxContext(_dynamicServiceContext, msaxEntity);
                Log.WriteDiagIf(LogLevel.Detail, "OriginalBomXml: " + axAssemblyItem.OriginalBomXml);
                // A cancel from any extension ends every loop, and that cancel is returned.
                AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extensionWrapper, axAssemblyItem.OriginalBomXml, out cancel);

                if (cancel)
                {                   
                    break;
                }

                IEnumerable<DynamicEntity> bomTables = _dynamicServiceContext.AxDataBridge.GetBomTablesFromBomVersion(msaxEntity);
                // A null table list skips the table and line hooks for that version.
                IEnumerable<MSAxEntity> bomTablesAsMSAxEntity = bomTables?.Cast<MSAxEntity>();

                if (bomTablesAsMSAxEntity == null)
                {                    
                    continue;
                }

                foreach (MSAxEntity bomTable in bomTablesAsMSAxEntity)
                {             
                    extensionWrapper = new AxContext(_dynamicServiceContext, bomTable);
                    AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extensionWrapper, axAssemblyItem.OriginalBomXml, out cancel);
                    
                    if (cancel)
                    {
                        break;
                    }

                    IEnumerable<DynamicEntity> boms = _dynamicServiceContext.AxDataBridge.GetBomsFromBomTable(bomTable);
                    IEnumerable<MSAxEntity> bomsAsMSAxEntity = boms?.Cast<MSAxEntity>();

                    if (bomsAsMSAxEntity == null)
                    {                       
                        continue;
                    }

                    //We loop through both so we can fetch the stored incoming config BOM
                    foreach (MSAxEntity bom in bomsAsMSAxEntity)
                    {
                        extensionWrapper = new AxContext(_dynamicServiceContext, bom);
                        AxBom axBom = _boms[bom];
                        AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extensionWrapper,
                                                                                    axBom.IsAssembly
                                                                                        ? axBom.SourceAxAssembly.OriginalBomXml
                                                                                        : axBom.SourceMaterial.MaterialXml, out cancel);
                        if (cancel)
                        {
                            break;
                        }
                    }

                    // These repeated checks carry a cancel from an inner loop out through each
                    // enclosing loop.
                    if (cancel)
                    {
                        break;
                    }
                }

                if (cancel)
                {
                    break;
                }
            }

            return cancel;
        }
        private void UpdateRouteReferences(IEnumerable<MSAxEntity> savedRouteVersions, MSAxEntity savedRouteResults)
        {
            // Route counterpart of UpdateBomReferences, with one difference: the route counter
            // advances for every saved line, even when the lines map to null.
            Log.WriteDiagIf(LogLevel.Detail, "Updating Route References");
            //We need to do this for AX2009 and previous, since we are unable to pull the deleted ArrayValues, the newly created ArrayValues only contain one item (impossible to create multiple routes ine one createRoute call)
            if (this._dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2012 || this._dynamicServiceContext.AxIdentifier.AxVersion == MSAxVersion.Ax2009)
            {
                Dictionary<MSAxEntity, AxAssembly> resavedRouteVersions = new Dictionary<MSAxEntity, AxAssembly>();
                Dictionary<MSAxEntity, AxRoute> resavedRoutes = new Dictionary<MSAxEntity, AxRoute>();

                List<AxAssembly> _assemblies = _routeVersions.Values.ToList();
                List<AxRoute> _axRoutes = _routes.Values.ToList();
                int assemblyCounter = 0, routesCounter = 0;

                Log.WriteDiagIf(LogLevel.Detail, "Looping Route Versions");
                foreach (MSAxEntity routeVersion in savedRouteVersions)
                {
                    // Positional pairing again: the nth saved route version takes the nth queued
                    // assembly.
                    AxAssembly assembly = _assemblies[assemblyCounter];

                    Log.WriteDiagIf(LogLevel.Detail, "Getting route tables from version");
                    IEnumerable<DynamicEntity> routeTables = _dynamicServiceContext.AxDataBridge.GetRouteTablesFromRouteVersion(routeVersion);

                    //Ensure that we have bom tables and that we are not using an existing header
                    if (routeTables != null && routeTables.Any() && assembly.UsedConfigTypeRoute != ConfigType.UseExistingHeader)
                    {
                        //RouteTable should actually always be 1 to 1 when we create through the ExpertBomRouteInService, so tables will only contain 1
                        List<DynamicEntity> tables = routeTables.ToList();

                        //Get the first since we are iterating through a collection we cannot perform write operations on, and we know that there will only be 1
                        MSAxEntity firstRouteTable = MSAxEntity.FromDynamicEntity(tables[0], MSAxConfigurableType.RouteTable);

                        //Add it again at the same index
                        tables.RemoveAt(0);
                        tables.Insert(0, firstRouteTable);

                        Log.WriteDiagIf(LogLevel.Detail, "Getting Route lines");
                        List<DynamicEntity> routeLines = _dynamicServiceContext.AxDataBridge.GetRoutesFromRouteTable(firstRouteTable).ToList();
                        var routeLinesToReplace = new List<DynamicEntity>();

                        Log.WriteDiagIf(LogLevel.Detail, "Looping Route lines");
                        foreach (DynamicEntity routeLine in routeLines)
                        {
                            MSAxEntity msaxRouteLine = MSAxEntity.FromDynamicEntity(routeLine, MSAxConfigurableType.Route);

                            routeLinesToReplace.Add(msaxRouteLine);

                            // Example: AxRoutes r1 to r4 and saved versions with 2 and 2 lines
                            // pair r1 and r2, then r3 and r4.
                            if (_axRoutes.Any())
                            {
                                resavedRoutes.Add(msaxRouteLine, _axRoutes[routesCounter]);
                            }
                            else
                            {
                                resavedRoutes.Add(msaxRouteLine, null);
                            }

                            routesCounter++;
                        }

                        //Then since we cannot remove the entire collection with the edit we are replacing it with items then adding items back
                        routeLines.Clear();
                        routeLines.AddRange(routeLinesToReplace);

                        // Converted table and lines are written back, so the hooks' _routes
                        // lookups find these objects.
                        routeVersion["RouteTable"].DynamicValueList = tables;
                        firstRouteTable["Route"].DynamicValueList = routeLines;
                    }

                    resavedRouteVersions.Add(routeVersion, assembly);
                    assemblyCounter++;
                }

                _routeVersions = resavedRouteVersions;
                _routes = resavedRoutes;
                Log.WriteDiagIf(LogLevel.Detail, "Done updating Route References");
            }
            else
            {
                _dynamicServiceContext.AxDataBridge.ApplyRouteIdToRouteVersionsFromResults(savedRouteResults, _routeVersions);
            }
        }

        /// <summary>
        /// Runs the after-create hook on each route version, its tables, each route line, and each
        /// entity related to that line. Every call passes the assembly's OriginalRouteXml or the
        /// line's operation XML.
        /// </summary>
        private void InvokeAfterCreateRoutes(bool cancel)
        {
            //Extensions to run after Route create
            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _routeVersions)
            {
                MSAxEntity newEntity = kvp.Key;
                AxAssembly item = kvp.Value;

                AxContext extenssionWrapper = new AxContext(_dynamicServiceContext, newEntity);
                AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalRouteXml, cancel);

                IEnumerable<DynamicEntity> routeTables = _dynamicServiceContext.AxDataBridge.GetRouteTablesFromRouteVersion(newEntity);

                //Ensure that we have route tables and that we are not using an existing header
                if (!(routeTables != null && routeTables.Any()) || item.UsedConfigTypeRoute == ConfigType.UseExistingHeader)
                {
                    continue;
                }
                IEnumerable<MSAxEntity> routeTablesAsMSAxEntity = routeTables.Cast<MSAxEntity>();

                foreach (MSAxEntity routeTable in routeTablesAsMSAxEntity)
                {
                    extenssionWrapper = new AxContext(_dynamicServiceContext, routeTable);
                    AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalRouteXml, cancel);

                    if (cancel)
                    {
                        break;
                    }

                    IEnumerable<DynamicEntity> routes = _dynamicServiceContext.AxDataBridge.GetRoutesFromRouteTable(routeTable);
                    IEnumerable<MSAxEntity> routesAsMSAxEntity = routes?.Cast<MSAxEntity>();

                    if (routesAsMSAxEntity == null)
                    {
                        continue;
                    }

                    //We loop through both so we can fetch the stored incoming config Route
                    foreach (MSAxEntity route in routesAsMSAxEntity)
                    {
                        extenssionWrapper = new AxContext(_dynamicServiceContext, route);
                        // Throws KeyNotFoundException for an unregistered line. A null value,
                        // possible after re-keying, skips the line and its related entities.
                        AxRoute axRoute = _routes[route];
                        if (axRoute == null)
                        {
                            continue;
                        }

                        AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper,
                                                                        axRoute.SourceOperation.OperationXml, cancel);
                        if (cancel)
                        {
                            break;
                        }

                        // Related entities of the line, such as the properties line added during
                        // generation, receive the same operation XML.
                        if (route.RelatedEntities != null)
                        {
                            foreach (var subOp in route.RelatedEntities)
                            {
                                extenssionWrapper = new AxContext(_dynamicServiceContext, subOp);
                                AxIntegratorExtensionUtility.AfterCreateEntity(DynamicServiceContext, extenssionWrapper,
                                                                            axRoute.SourceOperation.OperationXml, cancel);

                                if (cancel)
                                {
                                    break;
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Before-create counterpart for routes. A cancel from any hook at any depth ends every
        /// loop and is returned to CreateRoutes.
        /// </summary>
        private bool InvokeBeforeCreateRoutes()
        {
            //Extensions to run before create
            bool cancel = false;

            foreach (KeyValuePair<MSAxEntity, AxAssembly> kvp in _routeVersions)
            {
                MSAxEntity newEntity = kvp.Key;
                AxAssembly item = kvp.Value;

                AxContext extenssionWrapper = new AxContext(_dynamicServiceContext, newEntity);
                AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalRouteXml, out cancel);

                if (cancel)
                {
                    break;
                }

                IEnumerable<DynamicEntity> routeTables = _dynamicServiceContext.AxDataBridge.GetRouteTablesFromRouteVersion(newEntity);
                IEnumerable<MSAxEntity> routeTablesAsMSAxEntity = routeTables?.Cast<MSAxEntity>();

                if (routeTablesAsMSAxEntity == null)
                {
                    continue;
                }

                foreach (MSAxEntity routeTable in routeTablesAsMSAxEntity)
                {
                    extenssionWrapper = new AxContext(_dynamicServiceContext, routeTable);
                    AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extenssionWrapper, item.OriginalRouteXml, out cancel);

                    if (cancel)
                    {
                        break;
                    }

                    IEnumerable<DynamicEntity> routes = _dynamicServiceContext.AxDataBridge.GetRoutesFromRouteTable(routeTable);
                    IEnumerable<MSAxEntity> routesAsMSAxEntity = routes?.Cast<MSAxEntity>();

                    if (routesAsMSAxEntity == null)
                    {
                        continue;
                    }

                    //We loop through both so we can fetch the stored incoming config Route
                    foreach (MSAxEntity route in routesAsMSAxEntity)
                    {
                        extenssionWrapper = new AxContext(_dynamicServiceContext, route);
                        // No null check on this lookup. Lines registered during generation always
                        // map to their AxRoute here, because re-keying happens after this step.
                        AxRoute axRoute = _routes[route];

                        AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extenssionWrapper,
                                                                                    axRoute.SourceOperation.OperationXml, out cancel);
                        if (cancel)
                        {
                            break;
                        }

                        if (route.RelatedEntities != null)
                        {
                            foreach (var subOp in route.RelatedEntities)
                            {
                                extenssionWrapper = new AxContext(_dynamicServiceContext, subOp);
                                AxIntegratorExtensionUtility.BeforeCreateEntity(DynamicServiceContext, extenssionWrapper,
                                                                                        axRoute.SourceOperation.OperationXml, out cancel);

                                if (cancel)
                                {
                                    break;
                                }
                            }
                        }

                        if (cancel)
                        {
                            break;
                        }
                    }

                    if (cancel)
                    {
                        break;
                    }
                }

                if (cancel)
                {
                    break;
                }
            }

            return cancel;
        }

        /// <summary>
        /// Depth-first: the assembly's own lean items first, then each sub-assembly's.
        /// </summary>
        private void UpdateLeanScheduleItems(AxAssembly assemblyItem)
        {
            CreateOrUpdateLeanItems(assemblyItem.LeanScheduleItems);

            foreach (AxAssembly subAssemblyItem in assemblyItem.SubAssemblies)
            {
                UpdateLeanScheduleItems(subAssemblyItem);
            }
        }

        /// <summary>
        /// Non-entry items are skipped. A group entry is checked before a single entry, so an item
        /// flagged as both is handled as a group.
        /// </summary>
        private void CreateOrUpdateLeanItem(AxLeanScheduleItem leanScheduleItem)
        {
            //Only add new lean schedule items specified to be used as entries
            if (!(leanScheduleItem.IsEntryGroup ||leanScheduleItem.IsEntrySingle))
            {
                return;
            }

            Log.WriteDiagIf(LogLevel.Normal, "Checking Lean Schedule Item.");

            // Receives the cancel flag from the before hook. When it is set, the entity is neither
            // saved nor passed to the after hook.
            bool hasErrors = false;
            bool modifyExisting = false;
            AxContext extenssionWrapper = null;
            MSAxEntity newEntity = null;

            if (leanScheduleItem.IsEntryGroup)
            {
                //Group Item
                Log.WriteDiagIf(LogLevel.Normal, "Entry Group Item.");
                MSAxEntity shopFloorGroupEntry = _dynamicServiceContext.AxDataBridge.FindLeanScheduleItemGroupEntry(leanScheduleItem);

                if (shopFloorGroupEntry != null)
                {
                    // An existing entry whose throughput already equals the item's ratio is left
                    // untouched: no save and no hooks.
                    if (_dynamicServiceContext.AxDataBridge.GetLeanScheduleItemGroupEntryTroughput(shopFloorGroupEntry) == leanScheduleItem.ThroughputRatio)
                    {
                        return;
                    }

                    //Need to clear current and add new time events
                    _dynamicServiceContext.AxDataBridge.SetLeanScheduleItemGroupEntryThroughput(shopFloorGroupEntry, leanScheduleItem.ThroughputRatio);
                    // A changed throughput updates the existing entry instead of creating a new
                    // one.
                    modifyExisting = true;
                }
                else
                {
                    // No matching entry exists, so a new unsaved one is built and created below.
                    shopFloorGroupEntry = _dynamicServiceContext.AxDataBridge.CreateLeanScheduleItemGroupSingle(leanScheduleItem);
                }

                newEntity = shopFloorGroupEntry;
            }
            else if (leanScheduleItem.IsEntrySingle)
            {
                //Individual Item
                Log.WriteDiagIf(LogLevel.Normal, "Entry Single Item.");
                MSAxEntity shopFloorSingleEntry = _dynamicServiceContext.AxDataBridge.FindLeanScheduleItemSingleEntry(leanScheduleItem);

                if (shopFloorSingleEntry != null)
                {
                    if (_dynamicServiceContext.AxDataBridge.GetLeanScheduleItemSingleEntryTroughput(shopFloorSingleEntry) == leanScheduleItem.ThroughputRatio)
                    {
                        return;
                    }

                    //Need to clear current and add new time events
                    _dynamicServiceContext.AxDataBridge.SetLeanScheduleItemSingleEntryThroughput(shopFloorSingleEntry, leanScheduleItem.ThroughputRatio);
                    modifyExisting = true;
                }
                else
                {
                    shopFloorSingleEntry = _dynamicServiceContext.AxDataBridge.CreateLeanScheduleItemEntrySingle(leanScheduleItem);
                }

                newEntity = shopFloorSingleEntry;
            }

            if (modifyExisting)
            {
                Log.WriteDiagIf(LogLevel.Normal, "Updating existing entry.");
                extenssionWrapper = new AxContext(_dynamicServiceContext, newEntity);
                // Hooks run around the update as well as around the create, with the item's
                // ConfigXml.
                AxIntegratorExtensionUtility.BeforeCreateEntity(_dynamicServiceContext, extenssionWrapper, leanScheduleItem.ConfigXml, out hasErrors);

                if (!hasErrors)
                {
                    AxProxiesManager.UpdateEntity(_dynamicServiceContext, newEntity);

                    // hasErrors is always false at this point, so the after hook is told the
                    // operation was not cancelled.
                    AxIntegratorExtensionUtility.AfterCreateEntity(_dynamicServiceContext, extenssionWrapper, leanScheduleItem.ConfigXml, hasErrors);
                }
            }
            else
            {
                Log.WriteDiagIf(LogLevel.Normal, "Creating new entry.");
                extenssionWrapper = new AxContext(_dynamicServiceContext, newEntity);
                AxIntegratorExtensionUtility.BeforeCreateEntity(_dynamicServiceContext, extenssionWrapper, leanScheduleItem.ConfigXml, out hasErrors);

                if (!hasErrors)
                {
                    // Saves the newly built entity.
                    AxProxiesManager.CreateEntity(_dynamicServiceContext, newEntity);

                    AxIntegratorExtensionUtility.AfterCreateEntity(_dynamicServiceContext, extenssionWrapper, leanScheduleItem.ConfigXml, hasErrors);
                }
            }
        }

        private void CreateOrUpdateLeanItems(IEnumerable<AxLeanScheduleItem> leanScheduleItems)
        {
            foreach (AxLeanScheduleItem leanScheduleItem in leanScheduleItems)
            {
                CreateOrUpdateLeanItem(leanScheduleItem);
            }
        }

        /// <summary>
        /// Parses the config text and prepares one configuration per line item, in the order of the
        /// line ids. Each is prepared with isAuto false, so both kinds of version are built
        /// whatever the process flags say.
        /// </summary>
        public void PrepareAssembliesFromConfigXml(string config)
        {
            ConfigEntity entity = new ConfigEntity(config, true);

            foreach (int lineIndex in entity.LineItemIds)
            {
                AxConfiguration axConfiguration = new AxConfiguration(this.DynamicServiceContext, entity[lineIndex]);
                // Sales lines are applied before preparing, because generation roots its walks at
                // assemblies that have a sales line.
                axConfiguration.ApplySalesLinesToAssemblies(this.DynamicServiceContext);

                PrepareAssemblies(axConfiguration, false);
            }
        }
        /// <summary>
        /// Runs for every assembly of every prepared configuration, between the validation step
        /// messages. Config ids and products must exist before versions are saved.
        /// </summary>
        internal void CreateProductMasterVariants()
        {
            Log.WriteDiagIf(LogLevel.Normal, "Validate bom/route items exist.");

            this._dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_VALIDATING_BOM_ITEMS);

            foreach (var c in _axConfigurations.SelectMany(x => x.Assemblies))
            {
                createProductMasterVariants(c);

                // BOM || Route shouldn't have assembly features, hence sales line should be enough.
                if (c.SalesLine != null && (c.UsedConfigTypeBom == ConfigType.CreateVariantOnlyDefault || c.UsedConfigTypeRoute == ConfigType.CreateVariantOnlyDefault))
                {
                    //Set sales line dimensions!
                    setSalesLineDimensionsBoms(c);
                }
            }

            this._dynamicServiceContext.ExecutionContext.MessageChannels.ClientStep(() => STEP_VALIDATED_BOM_ITEMS);

            Log.WriteDiagIf(LogLevel.Normal, "Done validating bom/route items.");
        }
        /// <summary>
        /// Assigns the config id first, so product creation uses the final ConfigId, then recurses
        /// into sub-assemblies. Names and ids lose only their leading whitespace.
        /// </summary>
        private void createProductMasterVariants(AxAssembly assembly)
        {
            if (assembly != null)
            {
                assignConfigIdForAssembly(assembly);

                AxItem axItem = new AxItem(_dynamicServiceContext, assembly.SourceConfigAssembly);
                axItem.DisplayName = assembly.SourceConfigAssembly.AssemblyName.TrimStart();
                axItem.SearchName = assembly.SourceConfigAssembly.AssemblyName.TrimStart();
                axItem.ItemId = assembly.ItemId.TrimStart();

                ItemHelper.CreateProductIfNotExists(_dynamicServiceContext, axItem, true, assembly.ConfigId, assembly.ConfigIdOverridden);

                // For config-id and variant-only config-id types, on either side, a config
                // reference is recorded. The assembly's own site and config ids become the
                // last-resort sales-line dimension values.
                if (assembly.UsedConfigTypeBom == ConfigType.ConfigId || assembly.UsedConfigTypeRoute == ConfigType.ConfigId || assembly.UsedConfigTypeBom == ConfigType.CreateVariantOnlyConfigId ||
                    assembly.UsedConfigTypeRoute == ConfigType.CreateVariantOnlyConfigId)
                {
                    ExpBomRouteConfigUtility.CreateConfigIdConfigReference(this._dynamicServiceContext, assembly, true);

                    setSalesLineDimensionsBoms(assembly, assembly.SiteId, assembly.ConfigId);
                }

                createSubProductMasterVariants(assembly);
            }
        }

        /// <summary>
        /// Same steps for each sub-assembly at any depth, but named from the sub-assembly's Name
        /// and without the config reference or sales-line step.
        /// </summary>
        private void createSubProductMasterVariants(AxAssembly assembly)
        {
            if (assembly.SubAssemblies != null && assembly.SubAssemblies.Any())
            {
                foreach (AxAssembly subassembly in (assembly.SubAssemblies))
                {
                    assignConfigIdForAssembly(subassembly);

                    AxItem axItem = new AxItem(_dynamicServiceContext, subassembly.SourceConfigAssembly);
                    axItem.DisplayName = subassembly.Name.TrimStart();
                    axItem.SearchName = subassembly.Name.TrimStart();
                    axItem.ItemId = subassembly.ItemId.TrimStart();

                    ItemHelper.CreateProductIfNotExists(_dynamicServiceContext, axItem, true, subassembly.ConfigId, subassembly.ConfigIdOverridden);

                    createSubProductMasterVariants(subassembly);
                }
            }
        }
        /// <summary>
        /// Assemblies with a no-config-id type on either the BOM or route side keep their current
        /// config id.
        /// </summary>
        void assignConfigIdForAssembly(AxAssembly assemblyItem)
        {
            if (assemblyItem.UsedConfigTypeBom == ConfigType.NoConfigId || assemblyItem.UsedConfigTypeBom == ConfigType.NoConfigIdBomRoute || assemblyItem.UsedConfigTypeRoute == ConfigType.NoConfigId || 
                    assemblyItem.UsedConfigTypeRoute == ConfigType.NoConfigIdBomRoute)
            {
                return;
            }

            // A non-empty ConfigId already in the config-master cache is applied directly.
            // Anything else, including an empty ConfigId, gets a new config header.
            if (!String.IsNullOrEmpty(assemblyItem.ConfigId) && AxCache.CacheContainsConfigMaster(assemblyItem.ConfigId))
            {
                Log.WriteDiagIf(LogLevel.Detail, "Attempting to apply the Config Id: '" + assemblyItem.ConfigId + "' to assembly item with Item-Id: '" +
                        assemblyItem.ItemId + "' and Search Name: '" + assemblyItem.Name + "'.");

                //Cache has this Config Id already.
                assemblyItem.ApplyConfigId(this.DynamicServiceContext, assemblyItem.ConfigId);
            }
            else
            {
                //At this point, the config Id is not valid, so create new one. We're going to cache off 
                //we're going to run this task async at the moment since the config is only used for intel,
                //and we do need the actual header, but we dont need to ensure that all the lines were created.
                lock (assemblyItem)
                {
                    string generatedConfigId = this._dynamicServiceContext.AxDataBridge.CreateConfigHeader(assemblyItem.ConfigId);

                    AxCache.CacheApplyGeneratedConfigIdTaskAsync(generatedConfigId, () =>
                    {
                        try
                        {                            
                            assemblyItem.ApplyConfigId(this.DynamicServiceContext, generatedConfigId);

                            return true;
                        }
                        catch (Exception e)
                        {
                            // The failure is logged with the item id and name, then rethrown, so
                            // the Wait call surfaces it.
                            Log.WriteError("Unable to apply newly generated Config Id: '" + generatedConfigId + "' to assembly item with Item-Id: '" +
                                    assemblyItem.ItemId + "' and Search Name: '" + assemblyItem.Name + "'.\r\n\r\n" + e.Message);
                            throw;
                        }
                    }).Wait();
                }
            }
        }
        #endregion
    }
}
