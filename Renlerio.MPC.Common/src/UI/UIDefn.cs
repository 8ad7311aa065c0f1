/*
 * Assembles the per-request description of a configuration page from a CompatEngine. Build settles
 * the step, the effective access and the page type, creates the page sections that page type
 * needs, attaches display settings and resolves series and model metadata. Sections go through
 * AddPageSection, which also records whether any category section carries an error, so HasErrors
 * covers every section added. The nested Metadata class turns series or model identifiers into an
 * id, a description and a picture, taking them from cached category info when present and
 * otherwise from the master cache or the model tables. The private get*Settings helpers derive the
 * category bar, toolbar and status settings for the series, model and configure pages.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Configurator;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Web;

namespace Renlerio.MPC.Common.UI
{
	public sealed class UIDefn
	{
		/// <summary>
		/// Sections are kept in the order they were added; EnumPageSections returns this list
		/// itself rather than a separate sequence.
		/// </summary>
		private readonly List<UIDefnPageSectionBase> _pageSections = new List<UIDefnPageSectionBase>();

        /// <summary>
        /// Only Build creates instances, and the browser is captured from the current request when
        /// the object is constructed.
        /// </summary>
        private UIDefn(CompatEngine engine)
        {
            Engine = engine;
            Browser = ClientBrowser.GetCurrentRequestBrowser();
		}

        public UserState UserState { get { return Engine.UserState; } }
        public CompatEngine Engine { get; }
		/// <summary>
		/// Set to true by AddPageSection once any erroring CategoryPageSection is added; nothing
		/// here resets it.
		/// </summary>
		private bool _hasErrors;
		public ConfigStep Step { get; private set; }
		public string PageType { get; private set; }
		public StringCacheEntry Strings { get; private set; }
        public bool CategoriesOnly { get; private set; }
        public bool IsForPopOutWindow { get; private set; }
        public bool IsInitialLoad { get; private set; }
        public string CurrentTabId { get; private set; }
        public bool RenderTabs { get; private set; }
        public IEnumerable<UserConfigTab> ConfigTabs { get; private set; }

		public UIDefnSettings Settings { get; private set; }
        public MasterPropertySet PropertySet { get; private set; }

		public Metadata SeriesMetadata { get; private set; }
        public Metadata ModelMetadata { get; private set; }	

        public bool Licensed { get; private set; }
        public UserAccess UserAccess { get; private set; }
		public bool HasPendingMessages { get; private set; }
		public bool ShowFixErrorsButton { get; private set; }
		public string MsgResponseId { get; private set; }
		public bool HasErrors { get { return _hasErrors; } }
		public ConfigLockState LockState { get; private set; }
        public bool IsDraft { get; private set; }
        public bool IsChildConfig { get; private set; }
		public DebugIdInclusion DebugIds { get; private set; }

        public SeriesIdentifier Series { get { return Engine.Series; } }
        public PriceListModelIdentifier Model { get { return Engine.Model; } }
        public BrowserType Browser { get; }
        public System.Globalization.CultureInfo FormattingCulture { get; private set; }
        public TimeZoneInfo TimeZone { get; private set; }

        /// <summary>
        /// Null when Engine is null; otherwise it is the engine's own queue, so anything enqueued
        /// here is seen by the engine.
        /// </summary>
        public Queue<(string key, UIAction action)> UiActionQueue { get { return Engine?.UiActionQueue; } }



        public IEnumerable<UIDefnPageSectionBase> EnumPageSections()
		{
			return _pageSections;
		}

		/// <summary>
		/// Only a CategoryPageSection whose Error is true marks the whole definition as having
		/// errors; other section types never change HasErrors.
		/// </summary>
		public void AddPageSection(UIDefnPageSectionBase pageSection)
		{
			_pageSections.Add(pageSection);
			if (pageSection is CategoryPageSection && ((CategoryPageSection)pageSection).Error) { _hasErrors = true; }
		}

		public void AddPageSectionRange(IEnumerable<UIDefnPageSectionBase> pageSections)
		{
			foreach (var section in pageSections)
			{
				AddPageSection(section);
			}
		}

		public int PageSectionCount { get { return _pageSections.Count; } }

        /// <summary>
        /// Identity, display name and picture for the series or model being shown. Both resolvers
        /// return null for unspecified identifiers, and Build calls them only for displayable
        /// pages.
        /// </summary>
        public sealed class Metadata
		{
			internal Metadata(string id, string desc, string imageUrl)
			{
				Id = id;
				Description = desc;
				ImageUrl = imageUrl;
			}

			public string Id { get; }

			public string Description { get; }

			public string ImageUrl { get; }

			internal static Metadata ResolveSeriesMetadata(SeriesIdentifier seriesIdentifier, UserState userState,
				IUserCategoryOptionInfo categoryOptionInfo = null)
			{
				if (SeriesIdentifier.Unspecified == seriesIdentifier)
				{
					return null;
				}

				// Cached category info supplies the series name and picture when it is present;
				// otherwise they come from the master cache in the series' language culture.
				var seriesInfo = categoryOptionInfo?.SeriesInfo;
				if (seriesInfo == null)
				{
					seriesInfo = MasterCache.GetSeriesInfo(seriesIdentifier,
						LocalizationHelper.GetLanguageCulture(seriesIdentifier, out var notLocalized));
				}
				return new Metadata(seriesIdentifier.SeriesId, seriesInfo.Name, seriesInfo.PictureFile);
			}

            internal static Metadata ResolveModelMetadata(ModelIdentifier modelIdentifier, UserState userState,
				IUserCategoryOptionInfo categoryOptionInfo = null)
			{
				// The plain unspecified model and the price-list unspecified model both count as
				// no model.
				if (ModelIdentifier.Unspecified == modelIdentifier ||
					(ModelIdentifier) PriceListModelIdentifier.Unspecified == modelIdentifier)
				{
					return null;
				}

				string description, pictureFile;
				if (categoryOptionInfo == null)
				{
					var langStr = LocalizationHelper.GetLanguageCulture(modelIdentifier, out var useDefault,
						userState).Name;
					string query;
					// When useDefault is set, the base model table is read directly. Otherwise the
					// language row is left-joined, and its description is used if present, falling
					// back to the base description when there is no translation.
					if (useDefault)
					{
						query =
							"SELECT Description, PictureFile FROM CT_Model WHERE SeriesID = @seriesID AND ModelID = @modelID";
					}
					else
					{
						query =
							"SELECT ISNULL(ml.Description, m.Description), m.PictureFile FROM CT_Model m LEFT OUTER JOIN CT_Model_Lang ml ON m.ModelID = ml.ModelID AND m.SeriesID = ml.SeriesID AND ml.LangID = @langID WHERE m.SeriesID = @seriesID AND m.ModelID = @modelID";
					}

					using (var cmd = new DataCommand(query))
					{
						if (!useDefault)
							((DbParameter) cmd.AddParameter("@langID", DataType.NVarChar, 15)).Value = langStr;
						((DbParameter) cmd.AddParameter("@seriesID", DataType.NVarChar, 50)).Value =
							((SeriesIdentifier) modelIdentifier).SeriesId;
						((DbParameter) cmd.AddParameter("@modelID", DataType.NVarChar, 50)).Value =
							modelIdentifier.ModelId;
						using (var reader = Data.GetDataReader(cmd))
						{
							if (reader.Read())
							{
								description = reader.DrGetString(0);
								// The picture name is prefixed with the publish set GUID and an
								// underscore, so 'car.png' becomes '<guid>_car.png'; a NULL column
								// gives no picture.
								pictureFile = reader.IsDBNull(1) ? null :
                                    ((PublishSetIdentifier)modelIdentifier).PublishSetGuid + "_" + reader.GetString(1);
							}
							else
							{
								// A model with no row still gets metadata, using its model id as
								// the description.
								description = modelIdentifier.ModelId;
								pictureFile = null;
							}
						}
					}
				}
				else
				{
					// With cached info, the picture name is used as stored, without the GUID
					// prefix that the database path adds.
					description = categoryOptionInfo.ModelInfo.Name;
					pictureFile = categoryOptionInfo.ModelInfo.PictureFile;
				}

				return new Metadata(modelIdentifier.ModelId, description, pictureFile);
			}
        }

        /// <summary>
        /// Delegates to the engine's DequeueUiActions and returns null when Engine is null.
        /// </summary>
        public Dictionary<string, ICollection<UIAction>> DumpUiActionQueue() => Engine?.DequeueUiActions();

        #region Static methods
        /// <summary>
        /// A null categories argument renders every displayable category, while a sequence
        /// restricts the CONFIG page to those client ids. pinnedCatIds marks which category
        /// sections start pinned, and tabId chooses the current tab when tabs are rendered.
        /// </summary>
        internal static UIDefn Build(CompatEngine engine, IEnumerable<string> categories = null
			, bool isInitialLoad = false
			, bool isForPopOutWindow = false, PopOutState? currentPopOutState = null
            , IEnumerable<string> pinnedCatIds = null, string tabId = null
			)
		{
			Debug.Assert(engine != null);

			var userState = engine.UserState;

			var currentStep = userState.GetCurrentStep(engine);
			var userAccess = engine.UserAccess;
			// Access becomes read-only when the configure step needs a publish first, or when the
			// configuration is locked or is held by another user. The publish check comes first,
			// so its caption wins when both apply.
			if (currentStep == ConfigStep.Configure && engine.PublishSetInfo.PublishRequired)
			{
				userAccess = UserAccess.ReadOnly(":READONLY_CAP");
			}
			else if (ConfigLockState.Locked == engine.LockState || (engine.ConfigState.IsLocked && !engine.ConfigState.IsCurrentUser))
			{
				userAccess = UserAccess.ReadOnly(":LOCKED_CAP");
			}

			// PageType is computed from the access after any downgrade, which is why access has to
			// be settled before this point.
			var uiDefn = new UIDefn(engine)
			{
				Step = currentStep,
				PageType = ConfigStepUtil.GetPageTypeForStep(currentStep, userAccess),
				Strings = StringCache.GetStrings(userState),
				UserAccess = userAccess,
                FormattingCulture = userState.FormattingCulture,
                TimeZone = userState.TimeZone,
                Licensed = userState.License.IsLicensed,
                PropertySet = ! engine.Series.Unresolved ? MasterCacheUtil.GetProperties(engine.PublishSetInfo.Identifier) : null,
				HasPendingMessages = engine.HasMessagesToDisplay,
				ShowFixErrorsButton = ExpSettings.Site.UserInterface.ToolBar.ShowFixErrorsButton,
				MsgResponseId = engine.ChangeableProps.MsgResponseId,
				LockState = engine.LockState,
                IsDraft = engine.IsDraft,
                IsChildConfig = engine.IsChildConfig,
                DebugIds = ExpSettings.Site.CPQ.DebugIds,
                CategoriesOnly = categories != null,
                IsForPopOutWindow = isForPopOutWindow,
                IsInitialLoad = isInitialLoad

            };
			// READONLY and ACCESSDENIED pages get no sections, and this flag later makes them skip
			// metadata resolution.
			var readyToDisplay = true;
			UIDefnSettings settings = null;
			// This value is read once and used for settings, category selection and metadata. On
			// the CONFIG page it must not be null, or getCategorySettings throws.
			var categoryOptionInfo = engine.CategoryOptionInfo;
			switch (uiDefn.PageType)
			{
				case "READONLY":
				case "ACCESSDENIED":
					readyToDisplay = false;
					break;
				case "MODELSELECTOR":
					uiDefn.AddPageSection(new CustomModelSelectorPageSection(uiDefn));
					break;
				case "LINEITEMSEL":
					uiDefn.AddPageSection(new LineItemPageSection(uiDefn, userState.CompatEngineGraph.XmlConfiguration));
					break;
				case "SERIES":
					var seriesSections =
						SeriesPageSection.GetSeriesSections(uiDefn, userState.CompatEngineGraph.Constraints).ToArray();
					foreach (var section in seriesSections)
					{
						uiDefn.AddPageSection(section);
					}

					settings = getSeriesSettings(seriesSections);
					break;
				case "MODEL":
					var modelSection = new ModelPageSection(uiDefn, userState.CompatEngineGraph.Constraints, engine.Series, engine.SeriesInfo, userState.EffectiveConfigurationDate.EffectiveConfigDate);
					uiDefn.AddPageSection(modelSection);
					settings = getModelSettings(modelSection);
					break;
				case "CONFIG":
					// Materializes categories once so the logging and lookups below do not
					// enumerate the caller's sequence again; null stays null.
					categories = categories as List<string> ?? categories?.ToList();
					Debug.WriteLine("Build: " + (categories?.Count() ?? 0) + ": " + DelimitedString.Build(categories ?? "".ToEnumerable(), ","));
					// A null categories list means a full render, and only a full render gets the
					// status bar, toolbar and category bar settings.
					bool allCats = categories == null;
					settings = getCategorySettings(engine, categoryOptionInfo, allCats, userAccess);

					var allCategoryByCategory = allCats;

					var userCategoriesForDisplay = categoryOptionInfo.EnumCategoriesForDisplay().ToList();
					// A partial render keeps only those requested categories that exist and that
					// either hide their options or have options to show.
					var usingCatSet = allCats
						? userCategoriesForDisplay
						: categoryOptionInfo.EnumCategoriesByClientId(categories).Where(
							cat => cat != null && (cat.HideOptions || (!cat.HideOptions && cat.HasOptions))).ToList();

					if (engine.CategoryOptionInfo.WillRenderTabs)
					{
						// Tabs are never rendered in a pop-out window, even when the category info
						// would render them.
						uiDefn.RenderTabs = engine.CategoryOptionInfo.WillRenderTabs && !uiDefn.IsForPopOutWindow;
						uiDefn.CurrentTabId = tabId;
						// Tab states and the default tab are worked out only on the initial load;
						// later loads keep the caller's tabId and leave ConfigTabs null.
						if (uiDefn.IsInitialLoad)
						{
							var uiTabs = engine.CategoryOptionInfo.EnumConfigTabs().ToList();
							foreach (var tab in uiTabs)
							{
								tab.UpdateState(categoryOptionInfo);
							}

							if (string.IsNullOrEmpty(uiDefn.CurrentTabId) && uiDefn.RenderTabs)
							{
								// When no tab was requested, the first tab that is not hidden
								// becomes current; if every tab is hidden, CurrentTabId stays
								// empty.
								var defaultTab = uiTabs.FirstOrDefault(x => ! x.IsHidden);
								if (null != defaultTab)
								{
									uiDefn.CurrentTabId = defaultTab.Id;
								}
							}

							uiDefn.ConfigTabs = uiTabs;
						}

						// Iterate the tab's collapsed categories, if any, and prepend the appropriate ones
						if (!string.IsNullOrEmpty(uiDefn.CurrentTabId))
						{
							// Keeps standard categories that sit collapsed on the current tab and
							// are not auto-shown. On the initial load it also keeps any standard
							// category that is not collapsed or that may pop out.
							var tabCategories = usingCatSet
								.Where(c => c.JoinBehavior == JoinBehavior.Standard
								            && ((StringExt.AreEqual(c.ConfigTab.Id, uiDefn.CurrentTabId) && c.InitialPinState == InitialPinState.Collapsed && c.InitialPopOutState != InitialPopOutState.AutoShow)
                                            || (uiDefn.IsInitialLoad && (c.InitialPinState != InitialPinState.Collapsed || (c.PopOut != PopOutOption.Disallow && InitialPopOutState.Never != c.InitialPopOutState)))) 
                                )
								.ToList();

							var mergeCategories = new List<UserCategory>();

							// Walks the display list backwards and collects runs of Merge
							// categories. When a non-merge category is reached, the run that
							// followed it is inserted right after that category in tabCategories.
							// For example, display order A, M1, M2, B places M1 and M2 after A. If
							// A is not among tabCategories, the run is dropped.
							for (var i = userCategoriesForDisplay.Count - 1; i >= 0; i--)
							{
								var current = userCategoriesForDisplay[i];
								if (current.JoinBehavior == JoinBehavior.Merge)
								{
									mergeCategories.Insert(0, current);
									continue;
								}

								if (mergeCategories.Count > 0)
								{
									for (var j = 0; j < tabCategories.Count; j++)
									{
										var tabCategory = tabCategories[j];
										if (StringExt.AreEqual(current.Id, tabCategory.Id))
										{
											tabCategories.InsertRange(j + 1, mergeCategories);
											break;
										}
									}

									mergeCategories.Clear();
								}
							}

							usingCatSet = tabCategories;
						}
					}
					
					// pinnedCatIds is materialized once because it is searched for every category
					// below.
					pinnedCatIds = pinnedCatIds as List<string> ?? pinnedCatIds?.ToList();

                    foreach (var cat in usingCatSet)
					{
						var initialPinState = PinState.Unpinned;
						if (pinnedCatIds != null)
						{
							// A category starts pinned when its client id appears in pinnedCatIds;
							// a null pinnedCatIds leaves every category unpinned.
							initialPinState = pinnedCatIds.Any(x => StringExt.AreEqual(x, cat.ClientId)) ? PinState.Pinned : PinState.Unpinned;
						}

						// Merge categories never get a page section of their own.
						if (cat.JoinBehavior != JoinBehavior.Merge)
						{
							var page = new CategoryPageSection(uiDefn, cat, allCategoryByCategory, isForPopOutWindow, currentPopOutState, initialPinState);
							uiDefn.AddPageSection(page);
						}
					}
					break;
				default:
					break;
			}

            // Page types that produced no settings, including READONLY and ACCESSDENIED, get
            // defaults, and the page-title flag is applied to every page type.
            if (null == settings) settings = new UIDefnSettings();
			settings.HidePageTitle = !ExpSettings.Site.UserInterface.ShowPageTitle;
			uiDefn.Settings = settings;

			if (readyToDisplay)
			{
				// Metadata is skipped for READONLY and ACCESSDENIED pages, which leaves both
				// properties null.
				uiDefn.SeriesMetadata = Metadata.ResolveSeriesMetadata(engine.Series, userState, categoryOptionInfo);
				uiDefn.ModelMetadata = Metadata.ResolveModelMetadata(engine.Model, userState, categoryOptionInfo);
			}

			return uiDefn;
		}

		/// <summary>
		/// Builds category-bar groups from the series sections. A grouped section contributes its
		/// groups, but if none of its options is in _NOGROUP, groups from the first _NOGROUP onward
		/// are dropped. An ungrouped section adds one all-series group. A bar is built only when
		/// there are at least two groups: two ungrouped sections give two groups and a bar, while
		/// one gives none.
		/// </summary>
		private static UIDefnSettings getSeriesSettings(IEnumerable<UIDefnOptionPageSectionBase> sections)
		{
			var groups = new List<UIDefnOptionPageSectionBase.SectionGroup>();
			foreach (var section in sections)
			{
				var publishSetId = section.PublishSet.PublishSetId;
				if (section.HasGroups)
				{
					// Check if any options match this group
					var anyNoGroup = section.EnumOptions().Any(o => Equals(o.Group, "_NOGROUP"));
					if (anyNoGroup) groups.AddRange(section.EnumGroups());
					else groups.AddRange(section.EnumGroups().TakeWhile(g => !Equals(g.Id, "_NOGROUP")));
				}
				else if (sections.Any())
				{
					const string id = ":CTL_ALLSERIES";
					groups.Add(new UIDefnOptionPageSectionBase.SectionGroup(null, publishSetId, string.Empty, id));
				}
			}

			var settings = new UIDefnSettings();
			if (groups.Count > 1)
			{
				settings.CategoryBar = new UICategoryBar(groups);
			}

			return settings;
		}

		/// <summary>
		/// Returns null for a section without groups, and Build then substitutes defaults. When any
		/// option has an empty group, a heading group for those options is appended; it shares the
		/// first group's parent and publish set. A bar is built only when there are two or more
		/// groups.
		/// </summary>
		private static UIDefnSettings getModelSettings(UIDefnOptionPageSectionBase section)
		{
			var groups = new List<UIDefnOptionPageSectionBase.SectionGroup>();
			UIDefnSettings settings = null;
			if (section.HasGroups)
			{
				var anyNoGroup = section.EnumOptions().Any(o => string.IsNullOrEmpty(o.Group));
				var firstGroup = section.EnumGroups().First();
				var publishSetId = firstGroup.PublishSetId;
				var parent = firstGroup.Parent;
				groups.AddRange(anyNoGroup
					? section.EnumGroups().Concat(new[]
					{
						new UIDefnOptionPageSectionBase.SectionGroup(parent, publishSetId, string.Empty, (section is ModelPageSection ? ":CTL_NOGROUPMODELHEADING" : ":CTL_NOGROUPHEADING")),
					})
					: section.EnumGroups());

				settings = new UIDefnSettings();
				if (groups.Count > 1) settings.CategoryBar = new UICategoryBar(groups);
			}

			return settings;
		}

		/// <summary>
		/// Throws when there is no category info, because the configure page cannot be built
		/// without it. A partial render gets a bare ConfigureSettings, and only a full render fills
		/// in the status bar, price, bars and auto-focus.
		/// </summary>
		private static UIDefnSettings getCategorySettings(CompatEngine engine, IUserCategoryOptionInfo categoryOptionInfo
			, bool allCategories, UserAccess userAccess)
		{
		    if (categoryOptionInfo == null)
			    throw new Exception("Unable to display the configuration; it's likely the series and/or model are no longer published or are inaccessible.\r\nTo verify, publish again. If the error persists, it may indicate that the PropSheet failed to load; please contact Renlerio Support for assistance.");

		    var settings = new ConfigureSettings();
		    if (allCategories)
		    {
		        var seriesInfo = categoryOptionInfo.SeriesInfo;
		        var userCategory = categoryOptionInfo.GetCategoryById(seriesInfo.AutoFocusCategory);

		        settings.StatusBar = engine.BuildStatusBarText();

		        settings.CanSaveOnError = seriesInfo.AllowRuleOverride;
                settings.TotalPrice = engine.Fps.TotalPrice;
				settings.CategoryBar = new UICategoryBar(categoryOptionInfo, userAccess);
				settings.ToolBar = new UIToolBar(categoryOptionInfo);
				// Auto-focus and the picker apply only to new configurations. The picker launches
				// only when the focus category exists and has no selections, because a missing
				// category makes the comparison false.
				settings.AutoFocusCategory = engine.IsNewConfiguration ? userCategory?.ClientId : null;
				settings.LaunchPickerOnFocus = engine.IsNewConfiguration && seriesInfo.LaunchPickerOnFocus && userCategory?.SelCount == 0;
			}
			return settings;
        }
        #endregion
    }
}
