/*
 * Serves the undo history diagnostics panel through two static session-enabled web methods:
 * GetHistoryList returns one page of the current user's undo entries with paging totals, and
 * ClearHistory empties that history. Both read the history from the user state's CompatEngineGraph
 * and first check that the Undo panel is available.
 */
using Renlerio.Common.Configuration.Settings;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.StateManagement.Undo;
using Renlerio.MPC.WebComponents.Configurator.Handlers;
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using WebSettings = Renlerio.Common.Configuration.Settings.DiagnosticsSettings.WebSettings;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
	public class UndoHistory : ConfigPageBase
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			checkPanelAvailability();
		}

		private static void checkPanelAvailability()
		{
			DiagPanelHelper.ValidatePanelAvailability(HttpContext.Current.Response, ExpSettings.Diagnostics.Web.Panels.Undo, true);
		}

		[WebMethod(EnableSession = true)]
		public static object GetHistoryList(int pageSize, int pageIndex)
		{
			checkPanelAvailability();

			try
			{
				var panelSettings = ExpSettings.Diagnostics.Web.Panels.Undo;
				// A pageSize of zero or less falls back to the page size stored in the Undo panel
				// settings.
				if (pageSize <= 0)
					pageSize = panelSettings.PageSize;

				var undoHistory = getUndoHistory(pageSize, pageIndex, out int totalRecordCount, out int lastPage);
				// Rounds up so a partial last page counts; HasMoreRecords is false on the last
				// page.
				int totalPageCount = (int) Math.Ceiling((double)totalRecordCount / pageSize);
				panelSettings.PageIndex = pageIndex;

				return new
				{
					propsPanel_TargetInstancePage = pageIndex,
					propsPanel_RecordsPerPage = pageSize,
					propsPanel_HasMoreRecords = (pageIndex < (totalPageCount - 1)),
					propsPanel_TotalRecordCount = totalRecordCount,
					propsPanel_TotalPageCount = totalPageCount,
					data = undoHistory,
				};
			}
			catch (Exception ex)
			{
				Renlerio.Common.Utility.Log.WriteException(ex, "An unexpected error occurred in GetHistoryList().");
				throw new Exception("Unable to retrieve the undo history.", ex);
			}
		}

		[WebMethod(EnableSession = true)]
		public static object ClearHistory()
		{
			checkPanelAvailability();
			// A failure to clear is reported as an error object with a message instead of an
			// exception.
			bool success = tryClearHistory();
			if (success)
				return new { error = false };
			return getErrorResult("Unable to clear undo history.");
		}

		private static bool tryClearHistory()
		{
			bool success = true;
			try
			{
				var userState = UserState.Get(requireUserState: false);
				var undoHistory = userState.CompatEngineGraph.UndoHistory;
				undoHistory.Clear();
			}
			catch (Exception)
			{
				success = false;
			}
			return success;
		}

		private static object getUndoHistory(int pageSize, int pageIndex, out int totalRecordCount, out int lastPageIndex)
		{
			var entries = new System.Collections.Generic.List<object>(pageSize);
			var userState = UserState.Get(requireUserState: false);
			var undoHistory = userState.CompatEngineGraph.UndoHistory;

			// The ordinal is the entry's absolute position in the whole history: pageIndex 2 with
			// pageSize 10 numbers the entries 20 to 29.
			int firstRecordIdx = (pageIndex * pageSize);
			int recordIdx = firstRecordIdx;
			foreach (IHistoryEntry entry in undoHistory.EnumEntries()
				.Skip(firstRecordIdx)
				.Take(pageSize))
			{
				entries.Add(new
				{
					ordinal = recordIdx++,
					timestamp = entry.Timestamp.ToString(),
					description = entry.Description,
				});
			}

			// The total is the full history count, not the size of the returned page.
			totalRecordCount = undoHistory.Count;
			lastPageIndex = (totalRecordCount / pageSize) - 1;
			return entries;
		}

		private static object getErrorResult(string message)
		{
			var errObj = (object)new
			{
				error = true,
				message = message,
			};
			return errObj;
		}
	}
}
