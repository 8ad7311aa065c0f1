using Renlerio.Common;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.Common.Web;
using Renlerio.RegexLib.WebConfig;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;


namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
	public class PickerHandler : ConfigHandlerBase
	{
		#region CONSTANTS

		private const string BaseErrorText = @"<div style=""margin:8px; font-family:Tahoma, Verdana, Arial, sans-serif; color:black;""><span style=""font-size:14px; font-weight:bold; "">{0}</span><br /><span style=""font-size:11px"">{1}</span></div>";

		private const string Type_Option = "option";
		private const string Type_List = "list";
		private const string Type_RuntimeCat = "runtimeCat";
		private const string Type_InputHelper = "inputHelper";
		private const string Type_ModelVariant = "modelVariant";
		private const string Type_OptionQuery = "optionQuery";
		private const string Type_ConfigPicker = "configPicker";

		private const string SourceType_CatId = "catId";
		private const string SourceType_ListId = "listId";
		private const string SourceType_ClientId = "cid";
		private const string SourceType_OptionQuery = "optionQuery";

		private const string QS_Type = "type";
		private const string QS_RowsPerPage = "vr";
		private const string QS_ShowActiveFilter = "vf";
		private const string QS_ShowSelectedOptions = "vso";
		private const string QS_PrefetchPageCount = "vpf";
		private const string QS_StartWithData = "vsd";
		private const string QS_AllowCategoryFilter = "vc";
		private const string QS_AllowSuperCategoryFilter = "vspc";
		private const string QS_AllowSubCategoryFilter = "vsbc";
		private const string QS_Source = "src";
		private const string QS_SourceType = "srcType";
		private const string QS_ClientCategoryID_OLD = "dc";
		private const string QS_PropID_OLD = "pid";
		private const string QS_DefaultActionOnRowClick = "da";
		private const string QS_AllowCountInput = "aci";
		private const string QS_AllowDeselect = "vd";
		private const string QS_AutoSaveOnSelect = "as";
		private const string QS_InitialFilter = "vif";
		private const string QS_InitialQuickFilter = "viqf";
		private const string QS_IsInitialLoad = "fullInit";
		private const string QS_PageIndex = "p";
		private const string QS_SortIndex = "s";
		private const string QS_SortOrder = "so";
		private const string QS_Filter = "f";
		private const string QS_OptionCID = "opt";
		private const string QS_PropCID = "prop";

		// --- End
		#endregion

		#region Handler

		public override void ProcessRequest(HttpContext context)
		{
			try
			{
				HttpResponse res = context.Response;
				HttpRequest req = context.Request;

				// Set enough to these appropriate TO PREVENT COMMON NEW WINDOW PROBLEMS
				res.Buffer = true;
				res.Cache.SetCacheability(HttpCacheability.NoCache);

				if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
					throw new ConfiguratorOfflineException("Picker Handler"); // Tell this to return the offline message

				if ( "GET" == req.HttpMethod)
				{
					processGet(context);
				}
				else
				{
					Log.WriteWarning("Invalid HTTP method to Picker window: " + req.HttpMethod);
				}
			}

			// Handle errors
			catch (Exception exc)
			{
				// Handle any exceptions during processRequest
				Log.WriteException(exc, "Unable to display Picker window.");
			}
		}

		// ---

		private void processGet(HttpContext context)
		{
			HttpResponse res = context.Response;
			HttpRequest req = context.Request;


			PickerCacheBase pickerCache = null;
			string basePickerType = null;

			try
			{
				NameValueCollection qs = req.QueryString;
				// Disable caching
				res.Expires = -1;


				// These are the TYPES that determine the BASE TYPE of Picket
				basePickerType = getPickerType(qs);

				//  This determins if we want to:
				// 1) Complete create a ** NEW  ** cache
				// 2) SEMI RE-INIT the cache
				// 3) Get data for the page only
				PickerCacheInitAction requestAction = getRequestAction(req);


				pickerCache = getPickerCache(requestAction, basePickerType);


				// The settings script is sent both on a full init and whenever the cached state
				// has a usage other than Picker.
				if (requestAction == PickerCacheInitAction.FullInitialization || (pickerCache.State != null && pickerCache.State.Usage != PickerUsage.Picker))
				{
					// If the window is just open to get setting to display searh box info, we sen very lightweight HTML to get those settings
					sendPickerDialogWithNoData(res, qs, basePickerType, pickerCache);
				}
				else
				{
					// Check for DISPLAY PROPERTY QUERY
					string optionCid;
					string propCid;
					// Any request carrying a "prop" value is answered with one resolved property
					// value instead of a page of rows.
					if (isPropertyQuery(qs, out optionCid, out propCid))
					{
						PickerDisplayPropertyValue displayPropValue = resolveDisplayPropertyValue(optionCid, propCid);
						sendJsonDataToClient(res, displayPropValue);
					}
					else
					{
						// 2) GET AND REFILTER DATA
						PickerClientResult pickerRes = getPickerData(qs, pickerCache, requestAction, basePickerType);
						sendJsonDataToClient(res, pickerRes);
					}
				}
			}
			catch (Exception exc)
			{
				Log.WriteException(exc, "Unable to display Picker window.");

				// In case of an error, we need to send some HTML back that shows an error to the user AND DISABLES the OK button
				string disableScript = (basePickerType == Type_ConfigPicker ? string.Format("pickerType = '{0}';", PickerType.ConfigPicker) : "");
				// The error HTML also disables the dialog's OK button on the client. A config
				// picker also gets its picker type set so the client script can recognise it.
				res.Write(getErrorText(basePickerType) + @"<script type=""text/javascript"">disabled=true;" + disableScript +"</script>");
			}
			finally
			{
				(pickerCache as ConfigPickerCache)?.DisposeIntegrator();
				(pickerCache as OptionQueryPickerCache)?.DisposeIntegrator();
			}
		}

		#endregion
		// --- Handler ---

		#region Primary Logic

		// ---------
		// MAIN LOGIC
		private PickerClientResult getPickerData(NameValueCollection queryString, PickerCacheBase cache, PickerCacheInitAction requestAction, string basePickerType)
		{
			// Get SOURCE ID (NOTE: must support legacy ids)
			string source = getSource(queryString, basePickerType);
			int pageIndex = getPageIndex(queryString);

			// A config picker can switch sources without a new dialog. When a non-empty source
			// differs from the cached one, the cache is re-initialised with fresh settings before
			// filter and sort are applied, so the new source is never filtered with the old state.
			if (cache is ConfigPickerCache configCache && !string.IsNullOrEmpty(source) && configCache.Source != source)
			{
				PickerConfigSettings settings = getInitSettings(queryString, basePickerType);
				configCache.ReInit(source, settings);
			}

			// --- Update filter and sort if necessary
			updateCacheState(queryString, basePickerType, cache, requestAction, pageIndex);
			//-- End


			// We need to know the last page that we know stuff about (i.e. we have to load)
			if ( pageIndex == -1 && cache.State.StartWithData )
				pageIndex = 0;


			// Space for result
			PickerClientResult res = new PickerClientResult();
			try
			{
				// ** Assign the data for the client **
				var state = cache.State;
				res.PickerType = state.PickerType.ToStringValue();
				res.Source = state.PickerParameters.Source;
				res.Columns = cache.GetColumnsForClient();
				res.Rows = cache.GetRowsForClient(pageIndex);
				res.InitialValue = cache.InitialValue;
				res.KeyColumnIndex = cache.KeyColumnIndex;
				res.ValueColumnIndex = cache.ValueColumnIndex;

				// ----
				res.Categories = cache.GetCategoriesForClient(res.Rows);

				// ---- Status Bar -----
				res.StatusBar = getStatusBar(cache, pageIndex);
				// Only a fresh data load reports a single result, so a dialog reopen (InitializeWithStatePreserved)
				// does not trigger auto-select again.
				res.SingleResult = (cache.TotalRecordCount == 1) && (requestAction != PickerCacheInitAction.InitializeWithStatePreserved);
				res.ShowActiveFilter = state.ShowActiveFilter;

				// ---
				res.SortColumns = getSortColumns(state);

				res.QuickBarItem = state.QuickFilterItem ?? "All";
				// The quick bar is active when it is on "All" or when its column is the primary
				// sort column. This assumes Sort has at least one entry, because First() throws
				// when it is empty.
				res.QuickBarItemActive = ("All" == res.QuickBarItem) || (state.QuickFilterColumnIndex == state.Sort.First().ColumnIndex);

				res.IsFiltered = state.IsFiltered;

				res.AutoFocusInput = state.AutoFocusInput;


				// ---
				res.KnownProperties = state.PickerParameters.KnownProperties?.ToArray();

				// ---
				res.UseLongDescriptionToolTip = state.UseLongDescriptionTooltip;

				if (state.PickerType == PickerType.ModelVariant && state.IncludeCurrentSelection)
				{
					// Biz array of attribute idents that make up the current selection using replaceable parameters that the calling picker script can use to identify the current picker row like [0], [1], [2], ..etc.
					res.CurrentSelection = getCurrentSelection(state, res.Columns);
				}
			}
			catch (Exception exc)
			{
				Log.WriteException(exc, "Unable to process Picker window postback");
				// Send back error HTML
				res.ErrorMessage = getErrorText(basePickerType);
			}

			// Done Success
			return res;
		}

		private string getCurrentSelection(PickerCacheState state, PickerClientColumn[] clientColumns)
		{
			// ie. 50 ^ BMW ^ 335d ^ Diesel ^ Engine Package
			// Biz some infrastructure
			IUserCategoryOptionInfo ent = UserState.Util.GetEngineDirect().CategoryOptionInfo;

			// Get category
			UserCategory cat = ent.GetCategoryByClientId(state.PickerParameters.Source);

			// Only the first selection of the category is serialized, one formatted value per
			// client column in column order. A column with no matching property gets "&nbsp;", and
			// an empty string is returned when there is no selection.
			Selection selA = cat.Selections.EnumSelections().FirstOrDefault();
			string serializedObject;

			if (selA != null)
			{
				List<string> selectionItems = new List<string>();
				var props = cat.EnumProperties();

				// Iterate THROUGH CLIENT SIDE COLUMN ARRAY
				foreach (var clientColumn in clientColumns)
				{
					// Property ids are compared with column names case-insensitively, and
					// SingleOrDefault throws if two properties match the same column.
					var prop = props.SingleOrDefault(item => item.Id.ToLower() == clientColumn.InternalName.ToLower());

					if (prop != null)
					{
						object val = selA.GetPropValueFormatted(ent.PropSheet, prop.Row);
						selectionItems.Add(val != null ? val.ToString() : null);
					}
					else
						selectionItems.Add("&nbsp;");
				}

				serializedObject = JsonConvert.SerializeObject(selectionItems);
			}
			else
				serializedObject = string.Empty;

			return serializedObject;
		}


		/// <summary>
		/// Base on properites in the queryString, we:
		/// 1) update the state to latest filter and sort
		/// 2) update state of PREFILTRATION if we need TO RESORT
		/// </summary>

		private void updateCacheState(NameValueCollection queryString, string basePickerType, PickerCacheBase cache, PickerCacheInitAction requestAction, int pageIndex)
		{
			// Get PREFILTER & LOOKUP VALUES and assign them
			// ****** NOTE: THIS IS ONLY PERFORMED ONCE AT INIT ***

			if (pageIndex == -1)
			{
				if (cache.State.InitialFilter != null || cache.State.PreFilter != null)
				{
					NameValueCollection values = new NameValueCollection();

					// An explicit initial filter from the query string takes precedence. A
					// prefilter is only computed when there is no initial filter, and it is not
					// unicode-decoded (the last argument is false).
					string appliedFilter = cache.State.InitialFilter ?? cache.State.PreFilter;

					values.Add(QS_Filter, appliedFilter);

					string[] filter;
					string quickFilter;
					bool exactMatch;

					loadFilter(values, cache.Columns.Count, out filter, out quickFilter, out exactMatch, cache.State.InitialFilter != null);

					var sort = getSort(values, cache.Columns.Count, cache.State.Sort);

					cache.UpdateState(filter, quickFilter, sort.ToArray(), exactMatch, true);

					// Wipe these after we have applied them
					cache.State.InitialFilter = null;
					cache.State.PreFilter = null;
				}
			}
			// --- 

			// ** Only preform fitler/sort update every time we request page 0 (This MEANS form is reopened) **
			if (PickerCacheInitAction.InitializeWithStatePreserved == requestAction)
			{
				// *** Update filter
				string[] filter;
				string quickFilter;
				bool exactMatch;

				loadFilter(queryString, cache.Columns.Count, out filter, out quickFilter, out exactMatch, true);

				// *** Update sort
				var sort = getSort(queryString, cache.Columns.Count, cache.State.Sort);
				
				// Apply state BUT don't re-apply base filter
				bool dontUseBaseFilter = false;
				// For an option-query cache with data paging turned off, the base filter is not
				// re-applied.
				if (basePickerType == Type_OptionQuery)
				{
					var optionQueryCache = cache as OptionQueryPickerCache;
					dontUseBaseFilter = optionQueryCache != null && optionQueryCache.DataPagingEnabled == false;
				}


				cache.UpdateState(filter, quickFilter, sort.ToArray(), exactMatch, dontUseBaseFilter);
			}
		}

		private void sendPickerDialogWithNoData(HttpResponse res, NameValueCollection queryString, string basePickerType, PickerCacheBase cache)
		{
			// Assume with html for loading
			res.ContentType = "text/html";

			// Optimize output stream
			HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(), string.Empty);

			// *** INIT CACHE WITH FIRST PAGE OF DATA TO GET DYNAMIC SETTINGS (P=-1)***
			PickerConfigSettings settings = getInitSettings(queryString, basePickerType);

			Dictionary<string, string> dimValues = null;
			
			// Fill and return data
			if (!cache.Init(getSource(queryString, basePickerType), settings, dimValues))
			{
				res.Write(getEmptyLookupText() + @"<script type=""text/javascript"">pickerType='none';disabled=true;</script>");
				return;
			}

			// Set a pre-configured filter if supplied
			cache.State.InitialFilter = getInitialFilter(queryString, cache);

			// Preconfigured filter
			if (string.IsNullOrEmpty(cache.State.InitialFilter))
				cache.State.PreFilter = getPreFilter(queryString, cache, basePickerType);


			bool performDefaultActionOnRowClick = cache.State.PerformDefaultActionOnRowClick;
			SelectionDisplayOrder selectedOptionsDisplay = cache.State.SelectionDisplayOrder;

			
			// Get object to import settings for
			string impEngId = WebCommon.GetQueryStringValue("importEngineId", null);
			string impOptId = WebCommon.GetQueryStringValue("importOptionId", null);
			string impType = WebCommon.GetQueryStringValue("importType", null);


			//---
			StringBuilder sbClient = new StringBuilder();

			// Assign configurator rootpath
			sbClient.Append("EXP_CONFIGDIR='" + WebPath.GetPath(WebPathEntry.Configurator, WebPathType.MapPath) + "'; ");
			sbClient.Append("pickerType='" + cache.State.PickerType.ToStringValue() + "';");

			// --- Selected options pane
			if (SelectionDisplayOrder.SelectionOrderBeforeFiltering == selectedOptionsDisplay) sbClient.Append("selectedOptionOrder=1;");
			if (selectedOptionsDisplay != SelectionDisplayOrder.Hide ) sbClient.Append("showSelectedOptionsPane=true;");

			// --- Default action
			if (performDefaultActionOnRowClick == false) sbClient.Append("performDefaultActionOnRowClick=false;");
			if (cache.State.AutoSelectSingleResult == true) sbClient.Append("autoSelectSingleResult=true;");

			// ---
			if (cache.State.AllowDeselect == true) sbClient.Append("allowDeselect=true;");

			// ---
			if (cache.State.AutoSaveOnSelect == true) sbClient.Append("autoSaveOnSelect=true;");

			// --
			if (cache.State.PickerParameters.AllowMultipleSelection == false) sbClient.Append("singleSelect=true;");
			
			//--- Used to assoc the JS.
			if (string.IsNullOrEmpty(impEngId) == false) sbClient.Append("importEngineId=\"" + HttpUtility.JavaScriptStringEncode(impEngId) + "\";");
			if (string.IsNullOrEmpty(impOptId) == false) sbClient.Append("importOptionId=\"" + HttpUtility.JavaScriptStringEncode(impOptId) + "\";");
			if (string.IsNullOrEmpty(impType) == false) sbClient.Append("importType=\"" + HttpUtility.JavaScriptStringEncode(impType) + "\";");


			//----
			if (basePickerType == Type_ConfigPicker)
			{
				ConfigPickerParameters configPickerParams = cache.State.PickerParameters as ConfigPickerParameters;

				if (configPickerParams != null)
				{
					// Values taken from the query string are JavaScript-encoded before being
					// embedded in the script. The source list is embedded as JSON inside a
					// single-quoted literal.
					sbClient.Append("currentSource = \"" + HttpUtility.JavaScriptStringEncode(configPickerParams.Source) + "\"; sourceList = '" + JsonConvert.SerializeObject(configPickerParams.GetSourcesList()) + "';");
				}
			}

			// --
			if (sbClient.Length > 0)
			{
				writer.Write(@"<script type=""text/javascript"">");
				writer.Write(sbClient.ToString());
				writer.Write("</script>");
			}

			// Flush me matey
			writer.Flush();
			res.Write(((StringWriter)writer.InnerWriter).GetStringBuilder().ToString());
		}

		private static PickerConfigSettings getInitSettings(NameValueCollection queryString, string basePickerType)
		{
			return new PickerConfigSettings
			{
				Usage = PickerUsage.Picker,
				PageSize = getRowsPerPage(queryString),
				ShowActiveFilter = getShowActiveFilter(queryString),
				PrefetchPageCount = getPrefetchPageCount(queryString, basePickerType),
				StartWithData = getStartWithData(queryString, basePickerType),
				AllowDeselect = getAllowDeselect(queryString, basePickerType),
				AutoSaveOnSelect = getAutoSaveOnSelect(queryString, basePickerType),
				AllowCategoryFilter = getAllowCategoryFilter(queryString, basePickerType),
				AllowSuperCategoryFilter = getAllowSuperCategoryFilter(queryString, basePickerType),
				AllowSubCategoryFilter = getAllowSubCategoryFilter(queryString, basePickerType),
				PerformDefaultActionOnRowClick = getPerformDefaultActionOnRowClick(queryString, basePickerType),
				AllowCountInput = getAllowCountInput(queryString, basePickerType),
				MaxCountInput = 100,
				SelectionDisplayOrder = getShowSelectedOptions(queryString, basePickerType) ? SelectionDisplayOrder.FilterOrder : SelectionDisplayOrder.Hide
			};
		}

		private string getPreFilter(NameValueCollection queryString, PickerCacheBase cache, string pickerType)
		{
			string preFilter = null;

			// Assist in OPT and RUNTIME pickers
			string source = WebCommon.GetQueryStringValue(queryString, QS_Source, string.Empty);
			StateInfo stateInfo = new StateInfo(source);

			foreach (var col in cache.Columns.EnumColumns().Where(c => c.ColumnInfo.PreFilter != null))
			{
				string prefilterVal = getPreFilterValue(col.ColumnInfo.PreFilter, stateInfo, pickerType);

				if (string.IsNullOrEmpty(prefilterVal) == false)
				{
					if(preFilter?.Length > 0) preFilter += '\t';
					// The prefilter is built in the same "<columnIndex>:<value>" tab-separated
					// format that loadFilter reads. "QF:All" is appended only when at least one
					// column resolved to a value.
					preFilter += $"{cache.Columns.IndexOf(col)}:{prefilterVal}";

				}
			}

			if (preFilter != null)
			{
				return preFilter + "\tQF:All";
			}

			else
				return null;
		}

		private string getPreFilterValue(string preFilter, StateInfo stateInfo, string pickerType)
		{
			// Field is empty
			if (string.IsNullOrEmpty(preFilter) == true)
				return null;

			//-- Resolve the ModelVariant Picker options by category and property
			PropertyFormulaToken token = PropertyFormulaToken.Parse(preFilter);

			// A prefilter that is not a property reference is used as a literal value.
			if (token.IsValid == false)
				return preFilter;

			// First look at the currently selected option, then (xxxxx.prop) category specified
			if (pickerType == Type_InputHelper || pickerType == Type_List)
			{
				// For list and input-helper pickers, a reference with no category, or one naming
				// the current selection's category, is read from the current selection. Other
				// references fall through to the lookups below.
				if (token.CatId == null || token.CatId == stateInfo.Selection.Category.Id)
				{
					UserProperty prop = stateInfo.Selection.Category.GetProperty(token.PropId);

					if (prop == null)
					{
						Log.WriteWarning("Property specified for prefilter does not exists in the current category.");
						return null;
					}
					else
					{
						var val = stateInfo.Selection.Category.GetPropValue(prop, stateInfo.Selection);
						return val?.ToString();
					}
				}
			}

			//--- Now look at category end prop specified and try o resolve that
			if (token.CatId.AreEqual("MPC"))
			{
				if (stateInfo.UserCategoryOptionInfo != null)
				{
					// A name that is no system property resolves to nothing.
					return Enum.TryParse(token.PropId.ToLowerInvariant(), false, out SystemProperty sysProp)
						? stateInfo.UserCategoryOptionInfo.CompatEngine.Fps.GetSystemProperty(sysProp) : null;
				}
				else
					return null; // Prefilter not resolved
			}
			else
			{
				// Get Category
				UserCategory cat = stateInfo.UserCategoryOptionInfo.GetCategoryById(token.CatId);

				if (cat == null)
				{
					Log.WriteWarning("Category specified for prefilter, [" + token.CatId + "] not found.");
					return null;
				}

				// Get Property
				UserProperty prop = cat.GetProperty(token.PropId);

				if (prop == null)
				{
					Log.WriteWarning("Property specified for prefilter, [" + token.PropId + "], was not found in the specified category [" + token.CatId + "]");
					return null;
				}
				// Get and return value
				else
				{
					var val = cat.GetPropValue(prop, null);
					return val?.ToString();
				}

			}
		}

		private static void sendJsonDataToClient(HttpResponse res, object data)
		{
			res.ContentType = "application/json";
			// The result is written with DataContractJsonSerializer and not Json.NET, so the data
			// contract attributes on the result types decide the JSON shape.
			var serializer = new DataContractJsonSerializer(data.GetType());
			serializer.WriteObject(res.OutputStream, data);
		} // ------------

		private static PickerCacheBase getPickerCache(PickerCacheInitAction requestAction, string pickerType)
		{
			PickerCacheBase pickerCache;

			switch (pickerType)
			{
				case Type_Option:
					pickerCache = UserState.Get(true).GetPickerCache(requestAction, (x) => new OptionPickerCache(x));
					break;
				
				case Type_List:
				case Type_RuntimeCat:
					pickerCache = UserState.Get(true).GetPickerCache(requestAction, (x) => new ListPickerCache(x));
					break;
				
				case Type_InputHelper:
					pickerCache = UserState.Get(true).GetPickerCache(requestAction, (x) => new InputHelperPickerCache(x));
					break;
				
				case Type_ModelVariant:
					pickerCache = UserState.Get(true).GetPickerCache(requestAction, (x) => new ModelVariantPickerCache(x));
					break;
				
				case Type_OptionQuery:
					pickerCache = UserState.Get(true).GetPickerCacheEx(requestAction, (x, y) => new OptionQueryPickerCache(x, y));
					break;
				
				case Type_ConfigPicker:
					pickerCache = UserState.Get(true).GetPickerCacheEx(requestAction, (x, y) => new ConfigPickerCache(x, y));
					break;
				
				default:
					throw new Exception("Invalid picker type designation.");
			}

			return pickerCache;
		} // ----

		private static Renlerio.MPC.Common.Picker.PickerDisplayPropertyValue resolveDisplayPropertyValue(string optionCid, string propCid)
		{
			PickerDisplayPropertyValue pdpv = null;

			try
			{
				// Resolve category
				IUserCategoryOptionInfo ent = UserState.Util.GetEngineDirect().CategoryOptionInfo;
				IPropSheetCalc ps = ent.PropSheet;

				// The property client id is the property's row number in base 36, and that row
				// also identifies the category.
				int propRow = MathUtil.FromBase36(propCid);
				string propId = ps.GetPropId(propRow);

				UserCategory cat = ent.GetCategoryByRow(propRow);

				// Resolve option
				UserOption opt = cat.IsRuntimeCategory ? ent.LoadNextOptionForCategory(cat, null) : ent.LoadOptionByClientId(optionCid);

				if (opt == null)
					throw new OptionNotFoundException("Unable to resolve option for category in picker window: " + cat.Id);

				// Load display property value
				pdpv = initDisplayPropertyValue(opt, propId);

				// Calculated defaults are followed until a plain value is reached. A self
				// reference ('=this') becomes "1", and any reference that cannot be resolved falls
				// back to "1" and stops the loop.
				while (pdpv.IsCalcDefault)
				{
					// Resolve property value reference (either static or dynamic version of the method)
					string refCatId, refPropId;
					bool success;

					// Get refCatId and refPropId from the propRef
					success = tryResolvePropRef(pdpv.Value, out refCatId, out refPropId);

					if (success)
					{
						// Check for reference to self (i.e. '=this' or '=[.prop1]')
						if (refCatId == null || refCatId.AreEqual(opt.Category.Id))
						{
							if (refPropId.AreEqual(propId))
							{
								// Resolve '=this'
								pdpv.Value = "1";
								pdpv.IsCalcDefault = false;
							}
							else
							{
								// Resolve '=[.prop1]'
								PickerDisplayPropertyValue tmp = initDisplayPropertyValue(opt, refPropId);

								if (tmp != null)
								{
									pdpv.Value = tmp.Value;
									pdpv.IsCalcDefault = tmp.IsCalcDefault;
								}
								else
									success = false;
							}
						}
						// Resolve reference to another, not by value, category
						else
						{
							UserCategory refCat = ent.GetCategoryById(refCatId);

							if (refCat != null)
							{
								pdpv.Value = ps.GetPropData(PropData.CalculatedValue, refCat.GetPropertyRowIndex(refPropId)).ToString();
								pdpv.IsCalcDefault = false;
							}
							else
								success = false;
						}
					}

					// If not success, then fall back on a reference of '1'
					if (success == false)
					{
						Log.WriteError(string.Format("Unable to resolve calculated property reference for [{0}].[{1}].[{2}]:  {3}", opt.Category.Id, opt.Id, propId, pdpv.Value));
						pdpv.Value = "1";
						break;
					}
				}
			}
			catch (Exception exc)
			{
				Log.WriteException(exc, "Unable to process Picker window postback");
			}

			return pdpv ?? new PickerDisplayPropertyValue();
		} // ---

		private static PickerDisplayPropertyValue initDisplayPropertyValue(UserOption option, string propId)
		{
			PickerDisplayPropertyValue propValue = null;

			IUserCategory cat = option.Category;

			try
			{
				// Matches property rows for all options, for this option under any model, or for
				// this exact series, model and option. Only the first row read is used, and the
				// query has no ORDER BY.
				using (DataCommand cmd = new DataCommand(@"SELECT ISNULL(op.[Min], '*') + ':' + ISNULL(op.[Max], '*') AS [Range], op.InitValue, op.IsCalcDefault FROM dbo.CT_CatProp cp INNER JOIN dbo.CT_OptionProp op ON cp.PublishSetID = op.PublishSetID AND cp.CatID = op.CatID AND cp.PropID = op.PropID WHERE cp.PublishSetID = @PublishSetID AND cp.CatID = @CatID AND cp.PropID = @PropID AND (  ( op.SeriesID = N'All' AND op.ModelID = N'All' AND op.OptionID = N'All' )     OR ( op.SeriesID = @SeriesID AND op.ModelID = @ModelID AND op.OptionID = @OptionID )     OR ( op.SeriesID = N'All' AND op.ModelID = N'All' AND op.OptionID = @OptionID )     )"))
				{
					cmd.AddParameter("@PublishSetID", DataType.Int).Value = cat.PublishSetId;
					cmd.AddParameter("@SeriesID", DataType.VarChar, 15).Value = ((SeriesIdentifier)cat.Model).SeriesId;
					cmd.AddParameter("@ModelID", DataType.VarChar, 15).Value = ((ModelIdentifier)cat.Model).ModelId;
					cmd.AddParameter("@CatID", DataType.VarChar, 30).Value = cat.Id;
					cmd.AddParameter("@OptionID", DataType.VarChar, 30).Value = option.Id;
					cmd.AddParameter("@PropID", DataType.VarChar, 100).Value = propId;


					using (var da = Data.GetDataReader(cmd))
					{
						if (da.Read())
						{
							propValue = new PickerDisplayPropertyValue();

							// Missing bounds come back as "*" because of ISNULL, giving a range
							// string such as "*:10".
							NumericRange<double> range = NumericRange<double>.Parse(da.GetString(0));

							if (range != null)
							{
								if(range.HasPropertyLookup)
									cat.UpdateRangeConstraints(range, null);
								
								propValue.Min = range.Min;
								propValue.Max = range.Max;
							}
							else
							{
								propValue.Min = null;
								propValue.Max = null;
							}

							if (!da.IsDBNull(1))
								propValue.Value = da.GetString(1);

							if (!da.IsDBNull(2))
								propValue.IsCalcDefault = da.GetBoolean(2);
						}
					}
				}
			}
			catch (Exception exc)
			{
				Log.WriteException(exc, "Unable to load property settings for Picker (" + cat.Id + "." + propId + ").");
			}

			return propValue ?? new PickerDisplayPropertyValue();
		} // ---

		private static bool tryResolvePropRef(string propRef, out string categoryId, out string propertyId)
		{
			// CATID is optional in the reference pattern. When it is absent, the reference points
			// at the current option's own category.
			Match match = new RegProperty().Match(propRef);


			if (match.Success)
			{
				categoryId = match.Groups["CATID"].Success ? match.Groups["CATID"].Value : null;
				propertyId = match.Groups["PROPID"].Value;

				return true;
			}
			else
			{
				categoryId = null;
				propertyId = null;

				return false;
			}
		} // ---

		#endregion
		// --- Primary Logic ---

		#region HTML Helpers

		// ---------------
		private static string getErrorText(string pickerType)
		{
			//  Get messages
			StringCacheEntry strings = StringCache.GetStrings();

			switch (pickerType)
			{
				case Type_List:
					return getErrorText(strings["ERROR_FAIL_LISTPICKER"], strings["ERROR_ADMIN_ASSIST"]);

				case Type_InputHelper:
					return getErrorText(strings["ERROR_FAIL_INPUTHELPER"], strings["ERROR_ADMIN_ASSIST"]);

				case Type_ModelVariant:
					return getErrorText(strings["ERROR_FAIL_VARIANTPICKER"], strings["ERROR_ADMIN_ASSIST"]);
				
				case Type_ConfigPicker:
					return getErrorText(strings["ERROR_FAIL_CONFIGPICKER"], strings["ERROR_ADMIN_ASSIST"]);

				default:
					return getErrorText(strings["ERROR_FAIL_OPTPICKER"], strings["ERROR_ADMIN_ASSIST"]);
			}
		} // ---

		private static string getEmptyLookupText()
		{
			//  Tried emebeding image in response BUT IE prevents this for security reasons
			StringCacheEntry strings = StringCache.GetStrings();

			return getErrorText(strings["ERROR_EMPTY_PICKER"], strings["PK_EMPTY_DESC"]);
		}

		private static string getErrorText(string title, string message)
		{
			return string.Format(BaseErrorText, title, message);
		} // ---

		#endregion
		// --- HTML Helpers ---

		#region Request & Source Analysis

		// -----
		/// <summary>
		/// This determines what PickerCacheInitAction to be performed. 
		/// InitFull = We have to establish a new picker session
		/// Init0    = Our session may or may not be expired BUT only need to resend page 0
		/// Init1    = Our session is still valid and need more pages for caching. This does NOT require a filter.
		/// </summary>
		private static PickerCacheInitAction getRequestAction(HttpRequest req)
		{
			NameValueCollection queryString = req.QueryString;

			bool fnIsExplicitPageRequest()
			{
				// An explicit page request carries only the page index plus one other key. Any
				// extra parameter turns the request into InitRemote, which re-applies filter and
				// sort.
				return (qs(queryString, QS_PageIndex) != null && queryString.Keys.Count == 2);
			}

			bool fnIsPropValueRequest()
			{
				return (qs(queryString, QS_OptionCID) != null && qs(queryString, QS_PropCID) != null);
			}

			// If we don't know anything about the cache, we need to gather all data
			if (WebCommon.GetQueryStringValueBool(queryString, QS_IsInitialLoad, false))
				return PickerCacheInitAction.FullInitialization;
			// If we only know the cache EXISTS, we can just get the first page of data
			else
				return (fnIsExplicitPageRequest() || fnIsPropValueRequest()) ? PickerCacheInitAction.GetExisting : PickerCacheInitAction.InitializeWithStatePreserved;
		} // ---

		private static string qs(NameValueCollection qs, string key)
		{
			string val = WebCommon.GetQueryStringValue(qs, key, null);
			return (!string.IsNullOrEmpty(val)) ? val : null;
		}

		// --- We still need to support the two old values: STRANGE but true.
		private static string getSourceUsingSrcType(NameValueCollection queryString)
		{
			string srcType = WebCommon.GetQueryStringValue(queryString, QS_SourceType, string.Empty);

			if (srcType.IsEqualTo(SourceType_CatId))
			{
				string catId = WebCommon.GetQueryStringValue(queryString, QS_Source, string.Empty);
				IUserCategoryOptionInfo engine = UserState.Util.GetEngineDirect().CategoryOptionInfo;
				string cid = engine.GetCategoryById(catId)?.ClientId;

				return cid;
			}
			else if (srcType.IsEqualTo(SourceType_ClientId))
			{
				string cliId = WebCommon.GetQueryStringValue(queryString, QS_Source, string.Empty);
				return (string.IsNullOrEmpty(cliId)) ? null : cliId;
			}
			else if (srcType.IsEqualTo(SourceType_ListId))
			{
				string lstId = WebCommon.GetQueryStringValue(queryString, QS_Source, string.Empty);
				return (string.IsNullOrEmpty(lstId)) ? null : lstId;
			}
			else if (srcType.IsEqualTo(SourceType_OptionQuery))
			{
				string cliId = WebCommon.GetQueryStringValue(queryString, QS_Source, string.Empty);
				return (string.IsNullOrEmpty(cliId)) ? null : cliId;
			}
			else
				return null;
		}

		private static string getSourceUsingSrc(NameValueCollection queryString)
		{
			return qs(queryString, QS_Source);
		}

		private static string getSourceUsingType(NameValueCollection queryString, string pickerType)
		{
			switch (pickerType)
			{
				case Type_Option:
				case Type_RuntimeCat:
					return qs(queryString, QS_ClientCategoryID_OLD);

				case Type_List:
					return qs(queryString, QS_PropID_OLD);

				default:
					return null;
			}
		}

		// --------
		private static string getSource(NameValueCollection queryString, string pickerType)
		{
			string source =
				getSourceUsingSrcType(queryString) ??
				getSourceUsingSrc(queryString) ??
				getSourceUsingType(queryString, pickerType) ?? string.Empty; // ***** NOTE: EMPTY is used to prevent CRASH

			return source;
		}

		#endregion
		// --- Request & Source Analysis ---

		#region Filter

		/// <summary>
		/// Read filter from picker
		/// </summary>
		private static void loadFilter(NameValueCollection queryString, int columnCount, out string[] activeFilter, out string quickFilter, out bool exactMatch, bool isActiveFilterUnicode)
		{
			// Setup our formatting for the filter object
			activeFilter = new string[columnCount];
			quickFilter = null;
			exactMatch = false;

			// Read the filter value ** This should be 'null' if nothing passed fromclient
			string filterVal = WebCommon.GetQueryStringValue(queryString, QS_Filter, null);


			if (filterVal != null)
			{
				string[] filterKeys = filterVal.Split('\t');

				foreach (string key in filterKeys)
				{

					try
					{
						if (key == "XM")
						{
							exactMatch = true;
						}
						else
						{
							// Each tab-separated token is either "XM" for exact match,
							// "QF:<value>" for the quick filter, or "<columnIndex>:<value>". A
							// token with no colon, a non-numeric column or an out-of-range index
							// throws inside the try and is skipped, so one bad token does not
							// discard the rest.
							int i = key.IndexOf(':');
							string col = key.Substring(0, i);
							string val = key.Substring(i + 1);

							// Assign quick fliter
							if ("QF" == col)
							{
								quickFilter = val;
							}
							// Assign column filter
							else
							{
								int colIndex = int.Parse(col);
								// Filter values typed in the client arrive unicode-encoded and are
								// decoded here. A prefilter built on the server is passed with
								// isActiveFilterUnicode set to false and stays as it is.
								activeFilter[colIndex] = (isActiveFilterUnicode) ? val.FromUnicodeEncodedString() : val;
							}
						}
					}
					catch (Exception) { }
				}
			}
		}
		#endregion
		// --- Filter ---

		#region Filter & Sort Logic

		private static PickerClientSortColumn[] getSortColumns(PickerCacheState state)
		{
			return state.Sort.Select(s => new PickerClientSortColumn()
			{
				ColumnIndex = s.ColumnIndex,
				SortOrder = s.Order == 0 ? "A" : "D"
			}).ToArray();
		}
		#endregion
		// --- Filter & Sort Logic ---

		#region Status Bar

		private static void updateMaxRecordCount(PickerCacheBase cache)
		{
			// update the status bar
			if (cache.TotalPageCount == -1)
			{
				// We know nothing about our total row count, so we will just accept the total row count we know about so far
				int knownRowCount = cache.MaxKnownPageIndex * cache.PageSize;

				if (knownRowCount > cache.State.MaxRecordCount)
					cache.State.MaxRecordCount = knownRowCount;
			}
			else
			{
				// We received a catch on the total row count while loading the last page
				cache.State.MaxRecordCount = cache.TotalRecordCount;
				// Once the last page has been loaded and the total is known, the status bar
				// switches from the "unknown" text to the exact count.
				cache.State.IsMaxRecordCountKnown = true;
			}
		}

		private static string getStatusBar(PickerCacheBase cache, int pageIndex)
		{
			// A page index of -1 is the settings-only initial load, which has no page to describe.
			// An empty page returns an empty string before updateMaxRecordCount runs, so the known
			// record count stays unchanged.
			if (pageIndex == -1 || cache.GetRowCount(pageIndex) == 0)
			{
				return string.Empty;
			}

			updateMaxRecordCount(cache);

			string navbar = getNavBarHtml(cache, pageIndex);
			string xOfY = getPageXofYText(cache, pageIndex);
			string filtered = (cache.State.IsFiltered) ? " [" + StringCache.GetStrings()["PK_FILTERED"] + "]" : string.Empty;
			string itmXY = getItemsXtoYText(cache, pageIndex);

			return "<div class=xTbBtns>" + navbar + "</div><div class=xTbText>" + xOfY + " &nbsp;" + itmXY + " &nbsp;" + filtered + "</div>";
		}

		private static string getNavBarHtml(PickerCacheBase cache, int pageIndex)
		{
			int totalPageCount = cache.TotalPageCount;
			int maxPageIndex = cache.MaxKnownPageIndex;

			// With only one known page (index 0), no navigation bar is rendered at all.
			if (maxPageIndex == 0) return null;

			//--
			StringCacheEntry strings = StringCache.GetStrings();
			string imgDir = WebPath.GetPath(WebUserPathEntry.Images, WebPathType.MapPath);

			//---

			StringBuilder html = new StringBuilder();

			// NEXT
			if (pageIndex == totalPageCount - 1)
			{
				html.AppendFormat("<a id='btnNext' onclick='return false;'><img src='{0}/btnNextDisabled.png' /></a>", imgDir);
			}
			else
			{
				html.AppendFormat("<a id='btnNext' onclick='return navTo({0});' title='{2}'><img src='{1}/btnNext.png' /></a>",
					pageIndex + 1, imgDir, strings["PK_TT_NAVNEXT"]);
			}

			// PAGE FORWARD
			for (int i = pageIndex + 3; i > pageIndex; i--)
			{
				if (i <= maxPageIndex)
				{
					html.AppendFormat("<a id='btnPage{1}' onclick='return navTo({0});' title='{2} {1}'><span>{1}</span></a>",
						i, i + 1, strings["PK_TT_NAVPAGE"]);
				}
			}

			// CURRENT
			html.AppendFormat("<a id='btnPage{0}' class='xSel' onclick='return false;' title='{1} {0}'><span>{0}</span></a>",
				pageIndex + 1, strings["PK_TT_NAVPAGE"]);

			// PAGE BACK
			for (int i = pageIndex - 1; i > pageIndex - 4; i--)
			{
				if (i >= 0)
				{
					html.AppendFormat("<a id='btnPage{1}' onclick='return navTo({0});' title='{2} {1}'><span>{1}</span></a>",
						i, i + 1, strings["PK_TT_NAVPAGE"]);
				}
			}

			// PREV & FIRST
			if (pageIndex < 1)
			{
				html.AppendFormat("<a id='btnPrev' onclick='return false;'><img src='{0}/btnPrevDisabled.png' /></a>", imgDir);
				html.AppendFormat("<a id='btnFirst' onclick='return false;'><img src='{0}/btnFirstDisabled.png' /></a>", imgDir);
			}
			else
			{
				html.AppendFormat("<a id='btnPrev' onclick='return navTo({0});' title='{2}'><img src='{1}/btnPrev.png' /></a>", pageIndex - 1, imgDir, strings["PK_TT_NAVPREV"]);
				html.AppendFormat("<a id='btnFirst' onclick='return navTo(0);' title='{1}'><img src='{0}/btnFirst.png' /></a>", imgDir, strings["PK_TT_NAVFIRST"]);
			}

			return html.ToString();
		}

		private static string getPageXofYText(PickerCacheBase cache, int pageIndex)
		{
			int totalPageCount = cache.TotalPageCount;

			if (-1 == totalPageCount)
			{
				string fmtUnk = StringCache.GetStrings()["PK_PAGES_UNK"];
				// Page numbers shown to the user are 1-based, while pageIndex is 0-based.
				return string.Format(fmtUnk, pageIndex + 1);
			}
			else
			{
				string fmt = StringCache.GetStrings()["PK_PAGES"];
				return string.Format(fmt, pageIndex + 1, totalPageCount);
			}
		}

		private static string getItemsXtoYText(PickerCacheBase cache, int pageIndex)
		{
			int pageSize = cache.PageSize;

			// Use row count for status bar to ensure we are counting only the rows that will be usable to the user
			int rowStart = (pageIndex * pageSize);
			string calc = (cache.State.IsMaxRecordCountKnown) ? StringCache.GetStrings()["PK_ITEMS"] : StringCache.GetStrings()["PK_ITEMS_UNK"];
			string fmt = "( " + calc + " )";

			// Turns 0-based row offsets into 1-based item numbers. Page 2 with a page size of 50
			// and 20 rows shows items 101 to 120.
			string s = string.Format(fmt, rowStart + 1, rowStart + cache.GetRowCount(pageIndex), cache.State.MaxRecordCount);
			return s;
		}
		#endregion

		#region Query Handlers

		private static bool isPropertyQuery(NameValueCollection queryString, out string optionCid, out string propCid)
		{
			optionCid = WebCommon.GetQueryStringValue(queryString, QS_OptionCID, null);
			propCid = WebCommon.GetQueryStringValue(queryString, QS_PropCID, null);

			return (propCid != null);
		}

		private static int getRowsPerPage(NameValueCollection queryString)
		{
			// Rows per page default to 50 and are limited to 1 through 1000.
			return Renlerio.Common.Web.WebCommon.GetQueryStringValueInt(queryString, QS_RowsPerPage, 50, 1, 1000);
		}

		private static int getPageIndex(NameValueCollection queryString)
		{
			// A missing page index means page 0, and -1 is the only negative value allowed.
			return WebCommon.GetQueryStringValueInt(queryString, QS_PageIndex, 0, -1, int.MaxValue);
		}

		private static bool getShowActiveFilter(NameValueCollection queryString)
		{
			return Renlerio.Common.Web.WebCommon.GetQueryStringValueBool(queryString, QS_ShowActiveFilter, true);
		}

		private static bool getAllowDeselect(NameValueCollection queryString, string pickerType)
		{
			// Option and runtime category pickers always allow deselection and never auto-save,
			// whatever the query string says.
			if (Type_Option == pickerType || Type_RuntimeCat == pickerType)
				return true;

			return Renlerio.Common.Web.WebCommon.GetQueryStringValueBool(queryString, QS_AllowDeselect, false);
		}

		private static bool getAutoSaveOnSelect(NameValueCollection queryString, string pickerType)
		{
			if (Type_Option == pickerType || Type_RuntimeCat == pickerType)
				return false;

			return Renlerio.Common.Web.WebCommon.GetQueryStringValueBool(queryString, QS_AutoSaveOnSelect, false);
		}

		private static int getPrefetchPageCount(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_RuntimeCat == pickerType)
				return 0;

			// List and runtime category pickers never prefetch. Other pickers prefetch 8 pages by
			// default, limited to 4 through 10.
			return Renlerio.Common.Web.WebCommon.GetQueryStringValueInt(queryString, QS_PrefetchPageCount, 8, 4, 10);
		}


		/// <summary>
		/// Find picker type from query string
		/// </summary>
		private static string getPickerType(NameValueCollection queryString)
		{
			string srcType = WebCommon.GetQueryStringValue(queryString, QS_SourceType, null);

			// ** THIS must be the first type we lookup so that we do not result to the 'type=' query string token
			if (srcType != null)
			{
				// --- List
				if (srcType.IsEqualTo(SourceType_ListId))
				{
					return Type_List;
				}
				// --- Option
				else if (srcType.IsEqualTo(SourceType_CatId))
				{
					IUserCategoryOptionInfo ent = UserState.Util.GetEngineDirect().CategoryOptionInfo;
					string catId = WebCommon.GetQueryStringValue(queryString, QS_Source, null);
					bool isRuntimeCategory = ent.GetCategoryById(catId)?.IsRuntimeCategory ?? false;

					if (!isRuntimeCategory)
						return Type_Option;
					else
						return Type_RuntimeCat;
				}
				// --- Option
				else if (srcType.IsEqualTo(SourceType_ClientId))
				{
					IUserCategoryOptionInfo ucoi = UserState.Util.GetEngineDirect().CategoryOptionInfo;
					string cids = WebCommon.GetQueryStringValue(queryString, QS_Source, null);

					// Only True if we have a non-empty list of CIDS and at least one of them is a Runtime category
					bool isRuntimeCategory =
						!string.IsNullOrEmpty(cids) &&
						cids.Split(',').Any(x => ucoi.GetCategoryByClientId(x)?.IsRuntimeCategory ?? false); // GetUserCategoryByClientId will be NULL if unknown in c/x that's why we have that '?.'

					if (!isRuntimeCategory)
						return Type_Option;
					else
						return Type_RuntimeCat;
				}
				// --- Option Query
				else if (srcType.IsEqualTo(SourceType_OptionQuery))
				{
					return Type_OptionQuery;
				}
			}

			string type = WebCommon.GetQueryStringValue(queryString, QS_Type, null);

			if (type.IsEqualTo(Type_Option))
				return Type_Option;
			else if (type.IsEqualTo(Type_List))
				return Type_List;
			else if (type.IsEqualTo(Type_RuntimeCat))
				return Type_RuntimeCat;
			else if (type.IsEqualTo(Type_InputHelper))
				return Type_InputHelper;
			else if (type.IsEqualTo(Type_ModelVariant))
				return Type_ModelVariant;
			else if (type.IsEqualTo(Type_OptionQuery))
				return Type_OptionQuery;
			else if (type.IsEqualTo(Type_ConfigPicker))
				return Type_ConfigPicker;
			else
				return null;
		}

		private static IEnumerable<PickerSort> getSort(NameValueCollection queryString, int maxColumnIndex, IEnumerable<PickerSort> defaultSorts)
		{
			string sort = WebCommon.GetQueryStringValue(queryString, QS_SortIndex, null);
			string order = WebCommon.GetQueryStringValue(queryString, QS_SortOrder, null);

			int[] indexes = null;
			PickerSort.SortOrder[] orders = null;

			if (sort != null && order != null)
			{
				// Column indexes that are unparseable or outside 0..maxColumnIndex are dropped,
				// and orders other than "A" or "D" are dropped. Dropping entries can make the two
				// lists different lengths.
				indexes = sort.Split(',').Select(x =>
				{
					int temp;

					return (int.TryParse(x, out temp)) ? temp : -1;
				}).Where(x => (x >= 0 && x <= maxColumnIndex)).ToArray();

				orders = order.Split(',').Where(x => ("A" == x || "D" == x)).Select(x => ("D" == x) ? PickerSort.SortOrder.Descending : PickerSort.SortOrder.Ascending).ToArray();
			}


			// Ensure equal arrays
			if (indexes == null || indexes.Length != orders.Length)
			{
				// use default values
				foreach (PickerSort sortData in defaultSorts)
				{
					// The default sorts are copied into new PickerSort objects rather than yielded
					// as they are. getSort is lazy, so callers call ToArray before UpdateState
					// changes the state's sort.
					yield return new PickerSort(sortData.ColumnIndex, sortData.Order);
				}
			}
			else // use given values
			{
				for (int i = 0; i < indexes.Length; i++)
				{
					yield return new PickerSort(indexes[i], orders[i]);
				}
			}
		} // ----

		/// <summary>
		/// Used to specify apre-filter &lt;token&gt;&lt;value&gt;
		/// </summary>
		/// <param name="queryString"></param>
		/// <returns></returns>
		private static string getInitialFilter(NameValueCollection queryString, PickerCacheBase cache)
		{
			string result = null;

			string prefilterTokens = WebCommon.GetQueryStringValue(queryString, QS_InitialFilter, null); // EG: CatName:some value

			if (string.IsNullOrEmpty(prefilterTokens) == false)
			{
				foreach (string token in prefilterTokens.Split('\t'))
				{
					// <Column Internal Name> -> #
					int i = token.IndexOf(':');
					string col = token.Substring(0, i);
					string val = token.Substring(i + 1);

					// Iterate through all columns in cache
					for (int j = 0; j < cache.Columns.Count; j++)
					{
						// If we have a column index that matches, assign value 
						if (col.IsEqualTo(cache.Columns[j].InternalName))
						{
							// Column names from the initial filter are mapped to column indexes.
							// Unknown names are silently dropped, and a token without a colon
							// throws because IndexOf returns -1.
							result += $"{((result?.Length ?? 0) > 0 ? "\t" : string.Empty)}{j}:{val}";
							break;
						}
					}
				}
			}

			// Add quick filter on ALL if we have an initial filter
			if (string.IsNullOrEmpty(result) == false)
			{
				string quickFilter = WebCommon.GetQueryStringValue(queryString, QS_InitialQuickFilter, "All");
				// The quick filter defaults to "All" and is only appended when at least one column
				// matched.
				result += $"\tQF:{quickFilter}";
			}

			return result;
		}


		private static bool getShowSelectedOptions(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return false;

			return WebCommon.GetQueryStringValueBool(queryString, QS_ShowSelectedOptions, true);
		}

		private static bool getStartWithData(NameValueCollection queryString, string pickerType)
		{
			// These picker types always start with data and ignore vsd.
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType || Type_ConfigPicker == pickerType)
				return true;

			return WebCommon.GetQueryStringValueBool(queryString, QS_StartWithData, true);
		}

		private static bool getAllowCategoryFilter(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return false;

			return WebCommon.GetQueryStringValueBool(queryString, QS_AllowCategoryFilter, true);
		}

		private static bool getAllowSuperCategoryFilter(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return false;

			return WebCommon.GetQueryStringValueBool(queryString, QS_AllowSuperCategoryFilter, true);
		}

		private static bool getAllowSubCategoryFilter(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return false;

			return WebCommon.GetQueryStringValueBool(queryString, QS_AllowSubCategoryFilter, true);
		}

		private static bool getPerformDefaultActionOnRowClick(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return true;

			return WebCommon.GetQueryStringValueBool(queryString, QS_DefaultActionOnRowClick, true);
		}

		private static bool getAllowCountInput(NameValueCollection queryString, string pickerType)
		{
			if (Type_List == pickerType || Type_InputHelper == pickerType || Type_ModelVariant == pickerType)
				return false;
			
			return WebCommon.GetQueryStringValueBool(queryString, QS_AllowCountInput, false);
		}

		#endregion
		// --- Query Handlers ---

		#region Inner Classes

		// ---
		private class StateInfo
		{
			private IUserCategoryOptionInfo _userCatOptInfo;
			private Selection _selection;
			readonly string _sourceSelectionId;

			/// <summary>
			/// Both properties are resolved lazily on first use, so a prefilter that never needs
			/// the engine or the selection never loads them.
			/// </summary>
			public IUserCategoryOptionInfo UserCategoryOptionInfo { get { return _userCatOptInfo ?? (_userCatOptInfo = getCategoryOptionInfo()); } }

			public Selection Selection { get { return _selection ?? (_selection = getSelection()); } }

			/// <summary>
			/// We need the Selection name
			/// </summary>
			public StateInfo(string sourceSelectionId)
			{
				_sourceSelectionId = sourceSelectionId;
			}

			// ---

			private IUserCategoryOptionInfo getCategoryOptionInfo()
			{
				UserState state = UserState.Get(false);
				CompatEngineGraph graph = state.CompatEngineGraph;
				CompatEngine engine = graph.CompatEngine;

				return engine.CategoryOptionInfo;
			}

			private Selection getSelection()
			{
				// Takes the last 7 characters of the source as the selection client id, so the
				// source must be at least 7 characters long or Substring throws. With "abc1234567"
				// the id is "1234567".
				string screenId = _sourceSelectionId.Substring(_sourceSelectionId.Length - 7, 7);

				return UserCategoryOptionInfo.GetSelectionByClientId(screenId);
			}
		}
		#endregion
		// --- Inner Classes ---
	} // PickerHandler
} // ---
