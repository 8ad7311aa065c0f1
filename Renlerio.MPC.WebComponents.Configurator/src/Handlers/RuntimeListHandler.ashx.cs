/*
 * Answers GET requests with the values of one runtime list as JSON, looked up by the listId query
 * value for the user's current publish set. The values come from ListInfo together with the list's
 * runtime cache item, and the rows of a two-dimensional result are cut down to their first column.
 * Failures are logged instead of being returned to the client.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Web;

using Renlerio.Common.Configuration;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Utility;
using Renlerio.Common.Web;
using Renlerio.MPC.Common.Exceptions;
using Renlerio.MPC.Common.Picker;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.WebComponents.Configurator.Diag;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
	public class RuntimeListHandler : ConfigHandlerBase
	{
		const String QS_ListId = "listId";

		public override void ProcessRequest(HttpContext context)
		{
			try
			{
				HttpResponse response = context.Response;
				HttpRequest request   = context.Request;

				response.Buffer = true;
				response.Cache.SetCacheability(HttpCacheability.NoCache);

				// Offline mode throws so that the catch below logs it like any other failure, and
				// the client gets no body.
				if (ExpSettings.Site.OperatingMode == SiteOperatingMode.Off)
				{
					throw new ConfiguratorOfflineException("Runtime List Handler");
				}

				if ("GET" == request.HttpMethod)
				{
					processGet(context);
				}
				else
				{
					// Other methods only get a warning in the log and an empty response.
					Log.WriteWarning("Invalid HTTP method to " +
					                 "Runtime List Handler: " + 
						              request.HttpMethod);
				}
			}
			catch (Exception e)
			{
				Log.WriteException(e, "Unable to invoke Runtime List Handler.");
			}
		}

		private void processGet(HttpContext context)
		{
			var response = context.Response;
			var request  = context.Request;

			try
			{
				// An Expires value of -1 marks the response as already expired, alongside the
				// NoCache setting made earlier.
				response.Expires = -1;

				NameValueCollection queryString = request.QueryString;

				string listId = WebCommon.GetQueryStringValue(queryString, QS_ListId, null);

				// Without a listId nothing is written.
				if (!string.IsNullOrEmpty(listId))
				{
					var userState = UserState.Util.GetEngine();
					var result    = getRuntimeListData(userState.PublishSetId, listId);

					sendJsonDataToClient(response, result);
				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "Unable to invoke Runtime List Handler.");
			}
		}

		private RuntimeListResult getRuntimeListData(int publishSetId, string listId)
		{
			var listValues = getRuntimeListValues(publishSetId, listId);
			// A null from the lookup becomes an empty array, so the serialized ListValues is an
			// array rather than null.
			var result     = new RuntimeListResult
			{
				ListValues = listValues ?? new string[0]
			};

			return result;
		}

		private string[] getRuntimeListValues(int publishSetId, string listId)
		{
			var listInfo       = ListInfo.Direct(publishSetId, listId);
			var localListName  = listInfo.ScriptEncodedName;
			var propSheetCalc  = UserState.Util.GetPropSheet();

			var localRuntimeCacheItem = propSheetCalc.FindRuntimeCacheItemForList(listId);

			string[] result = null;

			// The cache item found for the list is passed as a one-item list, together with the
			// list's script-encoded name.
			var values = ListInfo.ReadListContents(localListName, null, new List<RuntimeListCacheItem> { localRuntimeCacheItem });

			if (values != null)
			{
				var lst = values as string[];

				if (lst != null)
				{
					result = lst;
				}
				else
				{
					// Anything that is neither a string array nor a jagged string array makes this
					// cast throw, and processGet logs the exception. Example: rows
					// [["a","x"],["b","y"]] give ["a","b"].
					var twoDimArray = (string[][])values;

					result = twoDimArray.Select(row => row[0]).ToArray();
				}
			}

			return result;
		}

		private static void sendJsonDataToClient(HttpResponse res, object data)
		{
			res.ContentType = "application/json";

			// The serializer is built for the object's runtime type, so that type decides the JSON
			// shape.
			var serializer = new DataContractJsonSerializer(data.GetType());

			serializer.WriteObject(res.OutputStream, data);
		}
	}
}
