using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Renlerio.Common.Utility;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// A Rest Client Request method.
	/// This class is designed to be inherited by an ExecutionPlan&lt;&gt; or an ExecutionPlan,
	/// the generic and non-generic implementations of the TCS pattern via which we can resolve returns.
	/// While ExecutionPlanBase is meant to be inherited, it is also the internal representation of
	/// response payloads that we don't have the expected honor of typing.
	/// </summary>
	public abstract class ExecutionPlanBase
	{
		/// <summary>
		/// This is the verbosity threshold for diagnostic logging; messages are written only when
		/// the configured level is at least 3.
		/// </summary>
		internal const int PlanStallLogLevel = 3;

		public readonly HttpMethod Method;
		/// <summary>
		/// When set, a failed response still aborts the plan, but the exception is not rethrown to
		/// the caller. Batches set this on every child.
		/// </summary>
		internal bool QuietResponseExceptions; // A final catch methodology in lieu of try-catching the statement.

		// Maintains attachment settings that will be used to build the final http request.
		private readonly FluentUri _query;
		private readonly object _payload;
		private readonly string _payloadType;

		#region Invokation Contracts

		/// <summary>
		/// Method that is invoked by the encompassing WebApiClient when requests are allowed to execute.
		/// Used to construct our abstract query and parameters into a formed uri, used under the hood of the http library.
		/// We expect that TransformRequest will not ms much with the request object we pass into it.
		/// Instead we expect the proper source to be formed into the query object at declaration.
		/// 
		/// This method could be useful for appending more headers to the requests an event from the ApiClient
		/// that does not contain the knowledge context concern and is not documented as tightly as a delegate.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="rootApiUri"></param>
		/// <returns></returns>
		public virtual HttpRequestMessage TransformRequest(HttpRequestMessage request, Uri rootApiUri) => request;

		/// <summary>
		/// <para>
		/// Method that is invoked by the encompassing WebApiClient when a response is received.
		/// Used as the exit point to transform the responsea into a meaningful type and signal completion of the request..
		/// </para>
		/// <para>
		/// The WebApiClient will pass any transmission errors into the Abort method.
		/// </para>
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		public abstract Task HandleResponseAsync(HttpResponseMessage response);

		/// <summary>
		/// <para>
		/// Conditionally invoked via HandleResponseAsync when transmission errors have occirred.
		/// </para>
		/// <para>
		/// The ExecutionPlans implementation of this method propegates exceptions to any awaiters of its execution Completion Task.
		/// </para>
		/// </summary>
		/// <param name="exception"></param>
		public abstract void Abort(Exception exception);
		#endregion

		/// <summary>
		/// This overload forwards a null payload type, so HttpContent payloads keep their own
		/// headers instead of getting a JSON content type.
		/// </summary>
		protected ExecutionPlanBase(HttpMethod method, FluentUri query, HttpContent payload = null)
			: this(method, query, payload, null)
		{
		}

		internal virtual bool HasExecuted { get; set; }

		public long CorrelationId { get; } = WebApiClient.NextCorrelationId;

		public HashSet<(string, string)> Headers { get; } = new HashSet<(string, string)>();

		/// <summary>
		/// A 304 counts as success by default, so the generic plan may then deserialize an empty
		/// body to default(TResult).
		/// </summary>
		public IEnumerable<HttpStatusCode> ExpectedCodes = Defaults.AcceptableHttpResponseCodes;

		protected ExecutionPlanBase(HttpMethod method, FluentUri query, object payload, string payloadType = Constants.JsonContentType)
		{
			Method = method ?? throw new ArgumentNullException(nameof(method));

			_query = query ?? throw new ArgumentNullException("query");
			_payload = payload;
			_payloadType = payloadType;

			// A body is refused for GET, DELETE, OPTIONS and HEAD. Passing an empty string still
			// counts as a payload and is rejected too.
			if (_payload != null && (Method == HttpMethod.Get || Method == HttpMethod.Delete || Method == HttpMethod.Options || Method == HttpMethod.Head))
				throw new InvalidOperationException("Content cannot be passed along with the selected method: " + Method);
		}

		internal Uri Destination(Uri apiUri) => _query.Build(apiUri);

		internal bool IsExpectedResponse(HttpResponseMessage response) => this.ExpectedCodes.Contains(response.StatusCode);
		/// <summary>
		/// TransformRequest runs after the headers and content are set, so an override sees, and
		/// can replace, the fully built request.
		/// </summary>
		internal HttpRequestMessage BuildInternal(Uri apiUri)
		{
			// Build the inner http request that will represent our operation, internal to the ClientChatterClient.
			var request = this.CreateRequest(apiUri, _payload, _payloadType);

			// Defer to the user(super of this class) to modify the request prior to execution. 
			request = TransformRequest(request, apiUri);
			return request;
		}

		#region Validation

		/// <summary>
		/// <para>
		/// Internal method, wrapped by the HandleResponseAsync method since MultipartExecutionPlans may need to handle responses for multiple
		/// inner requests.
		/// </para>
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		internal async Task ValidateResponseAsync(HttpResponseMessage response)
		{
			Log.WriteDiagIf(PlanStallLogLevel, $"{nameof(WebApiClient)} received response for {this.CorrelationId}");
			Log.WriteDiagIf(PlanStallLogLevel, $"{nameof(ExecutionPlan)}({this.CorrelationId}) Received response: {response}");

			try
			{
				if (!this.IsExpectedResponse(response))
				{
					// The body is read into the exception message so that server error details
					// reach whoever awaits the plan.
					var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();
					throw new HttpStatusException(response.StatusCode, $"Unexpected response: ({response.StatusCode}) {content}");
				}
			}
			catch (Exception ex)
			{
				Log.WriteDiagExceptionIf(PlanStallLogLevel, ex, () => $"{nameof(ExecutionPlan)}({this.CorrelationId}) Response handling failed.");

				throw;
			}
		}

		/// <summary>
		/// Both validation failures and handler failures end in Abort, which fails the Completion
		/// task before any rethrow happens.
		/// </summary>
		internal async Task HandleResponseInternalAsync(HttpResponseMessage response)
		{
			try
			{
				await this.ValidateResponseAsync(response);
				await HandleResponseAsync(response);
			}
			catch (Exception ex)
			{
				Abort(ex);
				if (!this.QuietResponseExceptions)
					throw;
			}
		}
		#endregion
		#region Request Builder

		private HttpRequestMessage CreateRequest(Uri apiUri, object payload, string payloadType)
		{
			Log.WriteDiagIf(PlanStallLogLevel, $"{nameof(ExecutionPlan)}({this.CorrelationId}) Building HTTP request.");
			var destination = this.Destination(apiUri);

			var request = new HttpRequestMessage(this.Method, destination);
			// Adding a header that is not a request header, such as Content-Type, throws from
			// HttpRequestHeaders.Add.
			foreach (var (name, value) in this.Headers ?? Enumerable.Empty<(string, string)>())
				request.Headers.Add(name, value);

			HttpContent content;
			switch (payload)
			{
				case null: return request;
				case HttpContent httpContent:
					request.Content = httpContent;
					return request;
				default:
					// A string payload is sent as it is, without JSON serialization. For example,
					// the string "a" goes out as a, not as the quoted "\"a\"".
					var jsonContent = payload is string str ? str : JsonConvert.SerializeObject(payload);
					Log.WriteDiagIf(PlanStallLogLevel, $"{nameof(ExecutionPlan)}({this.CorrelationId}) Built content: {jsonContent}");

					content = new StringContent(jsonContent, Encoding.UTF8, payloadType);
					break;
			}

			request.Content = content;
			return request;
		}

		#endregion
	}
}
