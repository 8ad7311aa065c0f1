using Renlerio.Common.Configuration;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Compiler;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.IO;
using System.Net;

namespace Renlerio.MPC.Common.StateManagement
{
	/// <summary>
	/// Initializes the series cache and primes the keep-alive handler.
	/// </summary>
	public static class SeriesPreCacheHelper
	{
		private static volatile bool _initialized;

		/// <summary>
		/// Initializes the series cache once; there is no way to reset it.
		/// </summary>
		public async static void Initialize()
		{
			// The flag is only checked and set without a lock, so two threads arriving together
			// can both get past this test before either sets it.
			if (_initialized)
				return;   // Prevent overlapping initializations when multiple App instances/threads arrive.

			_initialized = true;

			Log.WriteDiagIf(1, () => "Renlerio application initializing series cache.");

			// This call is not awaited, so initialization carries on to the keep-alive ping
			// without waiting for the cache to finish loading.
			MasterCache.InitializePropSheetCacheAsync();

			if (SeriesCacheSettings.IsKeepAliveEnabled)
			{
				string keepAliveUrl = $"{SeriesCacheSettings.KeepAliveUrl.TrimSlash()}/configurator/handlers/KeepAlive.ashx";

				try
				{
					var req = (HttpWebRequest)WebRequest.Create(keepAliveUrl);

					if (SeriesCacheSettings.HasKeepAliveCredentials)
						req.Credentials = SeriesCacheSettings.GetKeepAliveCredentials();

					// The response is never read or disposed; the request only serves to make the
					// keep-alive handler run once.
					await req.GetResponseAsync();
				}
				catch (Exception er)
				{
					Log.WriteException(er, "Error initializing the KeepAlive handler.\r\n" + keepAliveUrl);
				}
			}
		}
	}
}
