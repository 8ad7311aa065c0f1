using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Exceptions;
using Renlerio.Salesforce.Core.Models;

namespace Renlerio.Salesforce.Core
{
	/// <summary>
	/// The Salesforce REST transport over <see cref="HttpClient"/> and Newtonsoft.Json. It keeps
	/// the bearer token of one sign-in; every call is synchronous and throws
	/// <see cref="SalesforceException"/> on an error answer.
	/// </summary>
	public partial class HttpHelper
	{
		private HttpClient _client;
		private String _accessToken;

		public HttpHelper(Encoding encoding)
		{
			Encoding = encoding;
		}

		/// <summary>The encoding of request bodies; UTF-8 when not set.</summary>
		public Encoding Encoding { get; set; }

		/// <summary>Writes every response, indented, to the trace listeners.</summary>
		public Boolean PrettyPrintResponses { get; set; }

		/// <summary>Credentials for a web proxy between here and Salesforce; read when the first request is sent.</summary>
		public ICredentials ProxyCredentials { get; set; }

		public Boolean IsAuthenticated()
		{
			return !String.IsNullOrEmpty(_accessToken);
		}

		/// <summary>
		/// Posts an OAuth token request (e.g. the username-password flow) and keeps the token.
		/// An answer without token or instance URL gives <see cref="TokenResponse.Empty"/>.
		/// </summary>
		public TokenResponse RequestToken(String tokenUrl, IDictionary<String, String> form)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, tokenUrl) { Content = new FormUrlEncodedContent(form) };
			var token = JsonConvert.DeserializeObject<TokenResponse>(send(request, false));
			return keepToken(token);
		}

		/// <summary>
		/// Signs in with an access token obtained elsewhere: the OAuth userinfo endpoint gives the
		/// identity URL and the org's REST URL, from which the instance URL is taken.
		/// </summary>
		public TokenResponse UseAccessToken(String userInfoUrl, String accessToken)
		{
			var request = new HttpRequestMessage(HttpMethod.Get, userInfoUrl);
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var userInfo = JObject.Parse(send(request, false));
			var restUrl = (String)userInfo["urls"]?["rest"];
			return keepToken(new TokenResponse
			{
				access_token = accessToken,
				id = (String)userInfo["sub"],
				instance_url = restUrl == null ? null : new Uri(restUrl).GetLeftPart(UriPartial.Authority)
			});
		}

		private TokenResponse keepToken(TokenResponse token)
		{
			if (token == null || String.IsNullOrEmpty(token.access_token) || String.IsNullOrEmpty(token.instance_url))
			{
				_accessToken = null;
				return TokenResponse.Empty;
			}
			_accessToken = token.access_token;
			return token;
		}

		public SalesforceQueryResult GetSoqlResultSet(String queryUrl, String soql)
		{
			return getAllPages(queryUrl, queryUrl + "?q=" + Uri.EscapeDataString(soql));
		}

		public SalesforceQueryResult GetSoslResultSet(String searchUrl, String sosl)
		{
			var answer = JToken.Parse(get(searchUrl + "?q=" + Uri.EscapeDataString(sosl)));
			// Older API versions answer with a bare array, newer ones with {"searchRecords": […]}.
			var records = (answer as JArray ?? answer["searchRecords"] as JArray ?? new JArray())
				.OfType<JObject>().Select(SalesforceEntityJsonConverter.FromJObject).ToArray();
			return new SalesforceQueryResult { records = records, totalSize = records.Length, done = true };
		}

		public SalesforceEntity GetEntity(String url)
		{
			return JsonConvert.DeserializeObject<SalesforceEntity>(get(url));
		}

		/// <summary>
		/// Reads a list of records: a relationship (a query result, all pages) or an SObject's
		/// basic information (its recent items).
		/// </summary>
		public SalesforceEntity[] GetEntities(String url)
		{
			var answer = JObject.Parse(get(url));
			if (answer["records"] != null)
			{
				return getAllPages(url, answer).records;
			}
			return (answer["recentItems"] as JArray ?? new JArray()).OfType<JObject>().Select(SalesforceEntityJsonConverter.FromJObject).ToArray();
		}

		public String Create(String url, SalesforceEntity entity)
		{
			var result = JsonConvert.DeserializeObject<SalesforceSaveResult>(send(jsonRequest(HttpMethod.Post, url, entity), true));
			if (result == null || !result.success)
			{
				var error = result?.errors?.FirstOrDefault();
				throw new SalesforceException(error?.message ?? "Salesforce did not create the " + entity.Name + " record.", HttpStatusCode.OK, error?.errorCode);
			}
			entity.Id = result.id;
			return result.id;
		}

		public void Update(String url, SalesforceEntity entity)
		{
			send(jsonRequest(new HttpMethod("PATCH"), url, entity), true);
		}

		public void Delete(String url)
		{
			send(new HttpRequestMessage(HttpMethod.Delete, url), true);
		}

		public SalesforceEntityMetadata GetEntityMetadata(String url)
		{
			return JsonConvert.DeserializeObject<SalesforceEntityMetadata>(get(url));
		}

		public SalesforceEntityMetadataSet GetEntityMetadataSet(String url)
		{
			return JsonConvert.DeserializeObject<SalesforceEntityMetadataSet>(get(url));
		}

		public SalesforceUserInfo GetUserInfo(String url)
		{
			return JsonConvert.DeserializeObject<SalesforceUserInfo>(get(url));
		}

		private SalesforceQueryResult getAllPages(String baseUrl, String firstPageUrl)
		{
			return getAllPages(baseUrl, JObject.Parse(get(firstPageUrl)));
		}

		private SalesforceQueryResult getAllPages(String baseUrl, JObject firstPage)
		{
			var result = firstPage.ToObject<SalesforceQueryResult>();
			var records = new List<SalesforceEntity>(result.records ?? new SalesforceEntity[0]);
			while (!result.done && !String.IsNullOrEmpty(result.nextRecordsUrl))
			{
				result = JsonConvert.DeserializeObject<SalesforceQueryResult>(get(new Uri(new Uri(baseUrl), result.nextRecordsUrl).AbsoluteUri));
				records.AddRange(result.records ?? new SalesforceEntity[0]);
			}
			return new SalesforceQueryResult { totalSize = result.totalSize, done = true, records = records.ToArray() };
		}

		private HttpRequestMessage jsonRequest(HttpMethod method, String url, SalesforceEntity entity)
		{
			return new HttpRequestMessage(method, url)
			{
				Content = new StringContent(JsonConvert.SerializeObject(entity), Encoding ?? Encoding.UTF8, "application/json")
			};
		}

		private String get(String url)
		{
			return send(new HttpRequestMessage(HttpMethod.Get, url), true);
		}

		private String send(HttpRequestMessage request, Boolean authorize)
		{
			if (authorize)
			{
				if (!IsAuthenticated()) throw new SalesforceException("Not signed in to Salesforce.", HttpStatusCode.Unauthorized, "INVALID_SESSION_ID");
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
			}
			request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			using (request)
			using (var response = client().SendAsync(request).GetAwaiter().GetResult())
			{
				var body = response.Content == null ? "" : response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (PrettyPrintResponses && body.Length > 0)
				{
					Trace.WriteLine(request.Method + " " + request.RequestUri + Environment.NewLine + JToken.Parse(body).ToString(Formatting.Indented), "Salesforce");
				}
				if (!response.IsSuccessStatusCode)
				{
					throw error(response.StatusCode, body);
				}
				return body;
			}
		}

		private HttpClient client()
		{
			if (_client == null)
			{
				var handler = new HttpClientHandler();
				if (ProxyCredentials != null) handler.DefaultProxyCredentials = ProxyCredentials;
				_client = new HttpClient(handler);
			}
			return _client;
		}

		private static SalesforceException error(HttpStatusCode status, String body)
		{
			String message = null, code = null;
			try
			{
				var answer = JToken.Parse(body);
				if (answer is JArray)
				{
					var first = answer.First?.ToObject<SalesforceError>();
					message = first?.message;
					code = first?.errorCode;
				}
				else
				{
					var oauth = answer.ToObject<OAuthError>();
					message = oauth.error_description;
					code = oauth.error;
				}
			}
			catch (JsonException)
			{
				message = body;
			}
			return new SalesforceException(String.IsNullOrEmpty(message) ? "Salesforce answered " + (Int32)status + " " + status + "." : message, status, code);
		}
	}
}
