using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// 
	/// <para>
	/// Generic implementation of a plan as described by the ExecutionPlan
	/// </para>
	/// <para>
	/// The ExecutionPlan depends on a completion step to resovle the response into a representation of the expected return type.
	/// </para>
	/// <para>
	/// This operation will be handled as JSON since that is the current payload encoding of the underlying Chatter Api.
	/// If we were to change the format we could change the resolution here.
	/// </para>
	/// </summary>
	/// <typeparam name="TResult"></typeparam>
	public class ExecutionPlan<TResult> : ExecutionPlanBase
	{
		/// <summary>
		/// Converts the raw response from the http chatter client into the type expected by this TCS:
		/// https://msdn.microsoft.com/en-us/magazine/mt837356.aspx?utm_source=dotnetcode.info&amp;utm_medium=referral#id0900098
		/// </summary>
		public Task<TResult> Completion
		{
			get
			{
				// This guard has the same role as in ExecutionPlan: awaiting before execution
				// would block forever on a TCS that nobody sets.
				if (!this.HasExecuted)
					throw new InvalidOperationException("Cannot await an ExecutionPlan before it has been executed.  Deadlock scenario averted.");

				return this.PlanCompletion.Task;
			}
		}

		/// <summary>
		/// Null filled Tcs that comprises the task of a request.
		/// We use the generic task as an opportunity to perform the http-> json resolution in this method
		/// but the http response message may prove valuable to the caller.
		/// </summary>
		protected TaskCompletionSource<TResult> PlanCompletion = new TaskCompletionSource<TResult>();

		/// <summary>
		/// Whether the expected result is a string, in which case the response content is passed through without JSON deserialization.
		/// </summary>
		private static readonly bool _isStringType = typeof(TResult) == typeof(string);

		/// <summary>
		/// Construct a plan.  The null-filled TCS in conjunction with the generic type will serve as the plans completion.
		/// It is generally bad practice to throw exceptions or span threads from a constructor, but it can be useful to middleware layers. 
		/// </summary>
		/// <param name="method">The Rest method verb declaration.  GET, POST, PATCH, DELETE, etc.</param>
		/// <param name="query">The uri that will be appended to our WebApi uri.</param>
		/// <param name="payload">Optional.  HttpContent that is explicitly factored into the inner request object.</param>
		public ExecutionPlan(HttpMethod method, FluentUri query, HttpContent payload = null)
			: base(method, query, payload)
		{
		}

		/// <summary>
		/// Construct a plan.  The null-filled TCS in conjunction with the generic type will serve as the plans completion.
		/// It is generally bad practice to throw exceptions or span threads from a constructor, but it can be useful to middleware layers. 
		/// </summary>
		/// <param name="method">The Rest method verb declaration.  GET, POST, PATCH, DELETE, etc.</param>
		/// <param name="query">The uri that will be appended to our WebApi uri.</param>
		/// <param name="payload">Optional.  Object is JSON serialized, or string directly streamed.</param>
		/// <param name="payloadType">In the event that payload is a string, declare the content type in the Http request.</param>
		public ExecutionPlan(HttpMethod method, FluentUri query, object payload, string payloadType = Constants.JsonContentType)
			: base(method, query, payload, payloadType)
		{
		}

		/// <summary>
		/// Abort keeps the first outcome, so an Abort after a result has already been set does not
		/// change it.
		/// </summary>
		public override void Abort(Exception exception) => PlanCompletion.TrySetException(exception);

		/// <summary>
		/// Transforms the HttpResponse into the expected return type of the TCS.
		/// If the request did not explicity declare this execution plan as returning a string, the deserialization
		/// will be a JSON Object -> Type operation.  Empty content resolves to the default value.
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		public override async Task HandleResponseAsync(HttpResponseMessage response)
		{
			TaskCompletionSource<string> stringCompletion = null;
			string content = null;
			if (response.Content != null)
				content = await response.Content.ReadAsStringAsync();

			// The cast lets a string body bypass JSON. Without it, plain text such as ok would
			// fail to deserialize, because it is not a JSON string literal.
			if (ExecutionPlan<TResult>._isStringType && (stringCompletion = this.PlanCompletion as TaskCompletionSource<string>) != null)
				stringCompletion.TrySetResult(content);
			else
				this.PlanCompletion.TrySetResult(string.IsNullOrEmpty(content) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(content));
		}
	}
}
