/*
 * Loads compiled list script files into the ASP.NET cache and answers list lookups for a publish
 * set from it. Each file gets two cache entries: lists keyed by name, and a lookup keyed by
 * script-encoded name or dependency value. Both entries depend on the file, and their removal
 * callback drops the path from _cachedLists, so the next Initialize reloads it. Every lookup maps
 * a publish set to a file name, builds the key and reads the entry; if the entry is absent it
 * calls Initialize and reads once more. The static dictionaries are shared and guarded by
 * _syncObj.
 */
using Renlerio.Common.Configuration;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.Integration;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using Settings = Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Cache which manages in-memory caches of the lists JavaScript file content.
	/// </summary>
	public static class CompatEngineCache
	{
		/// <summary>
		/// Prefix of every cache key; removeListCallback strips exactly this length to recover the
		/// file path.
		/// </summary>
		const string ListCacheKeyRoot = "EXP_ListCache:";

		/// <summary>
		/// Guards the four static collections below, which are shared by all requests.
		/// </summary>
		static readonly object _syncObj = new object();
		/// <summary>
		/// Per-culture list file paths, rebuilt by GetCachedListFileNames after a newer publish.
		/// </summary>
		static readonly Dictionary<CultureInfo, string[]> _cachedListFileNames = new Dictionary<CultureInfo, string[]>();
		/// <summary>
		/// Time each culture's file list was last built, compared with the last publish date.
		/// </summary>
		static readonly Dictionary<CultureInfo, DateTime> _lastFileNamesCacheDates = new Dictionary<CultureInfo, DateTime>();
		/// <summary>
		/// Entries are only ever added, so the first file name resolved for a publish set is kept
		/// for the life of the process.
		/// </summary>
		static readonly Dictionary<int, string> _cachedListFileNameByPubSet = new Dictionary<int, string>();
		/// <summary>
		/// Paths whose cache entries are believed present. Case-insensitive because paths recovered
		/// from lowercased cache keys must still match the paths added here.
		/// </summary>
		static readonly HashSet<string> _cachedLists = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Re/loads the lists script files into cache.
		/// </summary>
		public static void Initialize(Cache cacheSource = null)
		{
			using (new DiagTiming(new DiagLog(), "Initializing lists"))
			{
				// Read before taking the lock; the call takes _syncObj itself.
				var cachedListFileNames = GetCachedListFileNames();

				lock (_syncObj)
				{
					foreach (var cachedListFileName in cachedListFileNames)
					{
						// A missing file is also dropped from the loaded set, so it will be
						// retried if it reappears.
						if (!File.Exists(cachedListFileName))
						{
							_cachedLists.Remove(cachedListFileName);
							Log.Write($"Lists JavaScript file not found: {cachedListFileName}");
							continue;
						}

						if (_cachedLists.Contains(cachedListFileName))
						{
							continue;
						}

						// A failed load leaves the path out of _cachedLists, so a later Initialize
						// tries it again.
						bool loaded = loadListData(cacheSource ?? HttpRuntime.Cache, cachedListFileName);

						if (loaded)
							if (!_cachedLists.Contains(cachedListFileName))
								_cachedLists.Add(cachedListFileName);
					}
				}
			}
		}

		/// <summary>
		/// Returns false after logging any failure, including one from building the lookup. In that
		/// case the lists entry may already be in the cache without its lookup entry.
		/// </summary>
		static bool loadListData(Cache cache, string scriptFilePath)
		{
			bool loaded;

			try
			{
				var lists = ListCompiler.ReadCompiledLists(scriptFilePath)
					.ToCaseInsensitiveDictionary(li => li.Name, li => li);

				cache.Insert(
					getListCacheKey(scriptFilePath),
					lists,
					new CacheDependency(scriptFilePath),
					Cache.NoAbsoluteExpiration,
					Cache.NoSlidingExpiration,
					CacheItemPriority.Normal,
					removeListCallback
				);

				// The lookup entry depends on the same file and uses the same callback, so its
				// removal also clears the path from _cachedLists.
				var listLookup = generateListLookup(lists.Select(kvp => kvp.Value));

				cache.Insert(
					getListLookupCacheKey(scriptFilePath),
					listLookup,
					new CacheDependency(scriptFilePath),
					Cache.NoAbsoluteExpiration,
					Cache.NoSlidingExpiration,
					CacheItemPriority.Normal,
					removeListCallback
				);

				loaded = true;
			}
			catch (Exception er)
			{
				Log.WriteException(er, "Unable to refresh list data for cache.");
				loaded = false;
			}

			return loaded;
		}

		/// <summary>
		/// Merges every list's own content with all of its dependency contents into one flat map
		/// keyed by script-encoded names. This lets GetListByScriptEncodedName find either kind
		/// with a single lookup.
		/// </summary>
		static CaseInsensitiveDictionary<ListInfo.ListContent> generateListLookup(IEnumerable<ListInfo> lists)
		{
			var listLookup = new CaseInsensitiveDictionary<ListInfo.ListContent>();

			foreach (var list in lists)
			{
				if (list.HasContent)
					listLookup.Add(list.ScriptEncodedName, list.Content);

				if (list.HasDependencies)
				{
					foreach (var depListContent in list.EnumDependencies())
						listLookup.Add(depListContent.ScriptEncodedDependencyValue, depListContent);
				}
			}

			return listLookup;
		}

		/// <summary>
		/// Example: key "EXP_ListCache:x.js:LOOKUP" drops the prefix to "x.js:LOOKUP", then the
		/// suffix to "x.js". The path is the lowercased form stored in the key.
		/// </summary>
		static void removeListCallback(string key, object value, CacheItemRemovedReason reason)
		{
			string scriptFilePath = key.Substring(ListCacheKeyRoot.Length);
			if (scriptFilePath.EndsWith(":LOOKUP", StringComparison.Ordinal))
				scriptFilePath = scriptFilePath.Substring(0, scriptFilePath.Length - ":LOOKUP".Length);

			lock (_syncObj)
			{
				_cachedLists.Remove(scriptFilePath);
			}
		}

		/// <summary>
		/// Gets the file path(s) of the most recent generated client lists file(s).
		/// </summary>
		/// <returns></returns>
		public static string[] GetCachedListFileNames()
		{
			var cachedCultureInfo = LocalizationHelper.GetLanguageCulture(PublishSetIdentifier.Unspecified, out _, null);

			lock (_syncObj)
			{
				_cachedListFileNames.TryGetValue(cachedCultureInfo, out string[] cachedListFileNames);
				// An absent date reads as DateTime.MinValue, so any publish date compares as
				// newer.
				_lastFileNamesCacheDates.TryGetValue(cachedCultureInfo, out DateTime lastCacheDate);
				// The file list is rebuilt after any publish newer than this culture's last rebuild.
				if (cachedListFileNames == null || GlobalState.LastPublishDate > lastCacheDate)
				{
					//New or out-of-date
					string sitePath = WebPath.GetPath(WebPathEntry.SiteScriptsFolder, WebPathType.Physical);

					cachedListFileNames = ListCompiler.GetListFiles(cachedCultureInfo, sitePath)
						.ToArray();

					_cachedListFileNames[cachedCultureInfo] = cachedListFileNames;
					// Local time is stored and compared with GlobalState.LastPublishDate on the
					// next call.
					_lastFileNamesCacheDates[cachedCultureInfo] = DateTime.Now;
				}

				return cachedListFileNames;
			}
		}

		static string getCachedListFileName(int publishSetId)
		{
			lock (_syncObj)
			{
				if (!_cachedListFileNameByPubSet.TryGetValue(publishSetId, out string cachedListFileName))
				{
					cachedListFileName = ListCompiler.GetListFile(publishSetId);
					_cachedListFileNameByPubSet.Add(publishSetId, cachedListFileName);
				}
				return cachedListFileName;
			}
		}

		static string getListCacheKey(string scriptFilePath)
		{
			return ListCacheKeyRoot + scriptFilePath.ToLowerInvariant();
		}
		static string getListLookupCacheKey(string scriptFilePath)
		{
			return getListCacheKey(scriptFilePath) + ":LOOKUP";
		}

		internal static bool IsInDependentList(int publishSetId, string listId, string value)
		{
			// Null or empty ids return false without touching the cache.
			if (string.IsNullOrEmpty(listId))
				return false;

			var list = GetListByScriptEncodedName(publishSetId, listId);

			// A list that cannot be found counts as not containing the value.
			return list != null && list.HasValue(value);
		}

		internal static bool IsInDependentListFamily(int publishSetId, string depListFamilyName, string value, Cache cacheSource = null)
		{
			if (string.IsNullOrEmpty(depListFamilyName))
				return false;

			var cachedListFileName = getCachedListFileName(publishSetId);

			string cacheKey = getListLookupCacheKey(cachedListFileName);

			var content = getListWorkerByDepListFamily(cacheKey, depListFamilyName, cacheSource ?? HttpRuntime.Cache);

			// True if any content in the named family holds the value; null entries are skipped.
			return content != null && content.Any(c => c != null && c.HasValue(value));
		}

		/// <summary>
		/// Checks run in this order: no user list or unknown list gives empty, then retain-previous
		/// returns value unchanged, then a missing or empty dependency gives empty. After that, a
		/// matching item is returned, otherwise empty under select-no-item, otherwise the first
		/// item. Example: with items [A, B], an unmatched value and no flags set, the result is A.
		/// </summary>
		internal static string CheckListValue(int publishSetId, UserList userList, string dependencyValue, string value)
		{
			if (userList == null)
				return string.Empty;

			var list = GetListByName(publishSetId, userList.Id);

			if (list == null)
				return string.Empty;

			//Behavior of Retain Previous Value overrides all.
			if (userList.BehaviorRetainPrevPropVal)
			{
				return value;
			}

			//obtain list items for the specified dependency
			if (!list.TryGetDependency(dependencyValue, out ListInfo.ListContent currentDependentList) || currentDependentList.Count == 0)
				return string.Empty;

			//obtain existing item value
			string selectedValue = currentDependentList.HasValue(value, out int foundIndex) ? currentDependentList[foundIndex] : null;

			if (userList.BehaviorSelectNoItem)
				return selectedValue ?? string.Empty;

			//return existing value or first item as default
			return selectedValue ?? currentDependentList[0];
		}

		/// <summary>
		/// Unlike the overload above, userList must not be null here. If the value is not in the
		/// list, the result is empty under select-no-item, otherwise the first list value, or empty
		/// when there is none.
		/// </summary>
		internal static string CheckListValue(RuntimeListCacheItem cacheItem, string value, UserList userList)
		{
			//Behavior of Retain Previous Value overrides all.
			if (userList.BehaviorRetainPrevPropVal)
			{
				return value;
			}

			var isInList = cacheItem.IsValueInList(value);

			//Preference Select No Item? 
			if (userList.BehaviorSelectNoItem)
				return isInList ? value : string.Empty;

			//return existing value or first item as default
			return isInList ? value : cacheItem.FirstListValue ?? string.Empty;
		}

		internal static ListInfo GetListByName(int publishSetId, string listId, Cache cacheSource = null)
		{
			string listFileName = getCachedListFileName(publishSetId);

			string cacheKey = getListCacheKey(listFileName);

			try
			{
				return getListWorker<ListInfo>(cacheKey, listId, cacheSource ?? HttpRuntime.Cache);
			}
			catch (Exception er)
			{
				// Diagnostics level above zero also logs the script file and cache key.
				Log.WriteException(er, Settings.ExpSettings.Diagnostics.Level > 0
					? $"Unable to retrieve list: {listId ?? "[NULL]"}\r\nValue: {(listId == null ? "[NULL]" : ListCompiler.GetDependencyNameFromHtmlListName(listId))}\r\nPublishSet ID: {publishSetId}\r\nScript File: {listFileName ?? "[NULL]"}\r\nCache Key: {cacheKey ?? "[NULL]"}"
					: $"Unable to retrieve list: {listId ?? "[NULL]"}\r\nValue: {(listId == null ? "[NULL]" : ListCompiler.GetDependencyNameFromHtmlListName(listId))}\r\nPublishSet ID: {publishSetId}");

				return null;
			}
		}

		internal static ListInfo.ListContent GetListByScriptEncodedName(int publishSetId, string scriptEncodedName, Cache cacheSource = null)
		{
			string listFileName = getCachedListFileName(publishSetId);

			string cacheKey = getListLookupCacheKey(listFileName);

			try
			{
				return getListWorker<ListInfo.ListContent>(cacheKey, scriptEncodedName, cacheSource ?? HttpRuntime.Cache);
			}
			catch (Exception er)
			{
				Log.WriteException(er, Settings.ExpSettings.Diagnostics.Level > 0
					? $"Error retrieving list: {scriptEncodedName}\r\nValue: {(scriptEncodedName == null ? "[NULL]" : ListCompiler.GetDependencyNameFromHtmlListName(scriptEncodedName))}\r\nPublishSet ID: {publishSetId}\r\nScript File: {listFileName ?? "[NULL]"}\r\nCache Key: {cacheKey ?? "[NULL]"}"
					: $"Error retrieving list: {scriptEncodedName}\r\nValue: {(scriptEncodedName == null ? "[NULL]" : ListCompiler.GetDependencyNameFromHtmlListName(scriptEncodedName))}\r\nPublishSet ID: {publishSetId}");

				return null;
			}
		}

		/// <summary>
		/// A missing key logs at diagnostics level 1 and returns default(T), which TryGetValue
		/// leaves in list.
		/// </summary>
		static T getListWorker<T>(string cacheKey, string listKey, Cache cacheSource)
		{
			var lists = getListFromCache<T>(cacheKey, cacheSource);
			if (lists == null)
				return default(T);

			if (!lists.TryGetValue(listKey, out T list))
			{
				Log.WriteDiagIf(1, () => $"Unable to retrieve list: {listKey}\r\nValue: {ListCompiler.GetDependencyNameFromHtmlListName(listKey)}");
			}

			return list;
		}

		static IEnumerable<ListInfo.ListContent> getListWorkerByDepListFamily(string cacheKey, string depListFamilyName, Cache cacheSource)
		{
			var lists = getListFromCache<ListInfo.ListContent>(cacheKey, cacheSource);

			// Scans every lookup value and keeps the contents whose owning list name matches the
			// family.
			return lists == null ? Enumerable.Empty<ListInfo.ListContent>() : lists.Values.Where(v => v.List.Name.AreEqual(depListFamilyName));
		}

		static CaseInsensitiveDictionary<T> getListFromCache<T>(string cacheKey, Cache cacheSource)
		{
			// A missing entry, or one of another type, both give null here.
			var lists = cacheSource[cacheKey] as CaseInsensitiveDictionary<T>;

			if (lists == null)
			{
				// Reloads every file not marked as loaded. If loading fails again, the second read
				// stays null and callers get default or empty results.
				Initialize();

				lists = cacheSource[cacheKey] as CaseInsensitiveDictionary<T>;
			}

			return lists;
		}
	}

}
