using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// <para>
	/// An opaque plan that the ClientChatterClient will autoamtically execute as a single non-reusable operation.
	/// </para>
	/// <para>
	/// Under the hood, ExecutionPlans are the internal representation of all requests being performed via the WebApiClient, including MultipartExecutionPlans.
	/// MultipartExecutionPlans are internally expressed as recursive ExecutionPlans via HttpContent.
	/// </para>
	/// <para>
	/// Contains a Completion task that will resolve when the operation has resolved via status code.
	/// Status code validation is primed by a collection of ExpectedCodes which by default 
	/// exmample a number of codes in the low two hundreds.  ExecutionPlans will Abort gracefully on an unexpected response code,
	/// causing the completion task to be set to the excpetion thrown.
	/// </para>
	/// <para>
	/// The Completion returned by an ExecutionPlanBase will contain the http response, without attempts to simplify the task resolution
	/// to a lower-level helper object as we can already expose what is needed to the caller:
	/// https://msdn.microsoft.com/en-us/magazine/mt837356.aspx?utm_source=dotnetcode.info&amp;utm_medium=referral#id0900098
	/// </para>
	/// </summary>
	public class ExecutionPlan : ExecutionPlanBase
	{
		public Task Completion
		{
			get
			{
				// Before execution the TCS can never complete, so awaiting it then would hang
				// forever. Throwing early turns that hang into an error.
				if (!this.HasExecuted)
					throw new InvalidOperationException("Cannot await an ExecutionPlan before it has been executed.  Deadlock scenario averted.");

				return this.PlanCompletion.Task;
			}
		}
		
		/// <summary>
		/// Synchronization object.
		/// </summary>
		protected TaskCompletionSource<bool> PlanCompletion = new TaskCompletionSource<bool>();

		/// <summary>
		/// Construct a plan
		/// </summary>
		/// <param name="method">The Rest method verb declaration.  GET, POST, PATCH, DELETE, etc.</param>
		/// <param name="query">The uri that will be appended to our WebApi uri.</param>
		/// <param name="payload">Optional.  HttpContent that is explicitly factored into the inner request object.</param>
		public ExecutionPlan(HttpMethod method,  FluentUri query, HttpContent payload = null)
			: base(method,  query, payload)
		{
		}

		/// <summary>
		/// Construct a plan.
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
		/// Transmission errors, conditions in this case, surface here.
		/// In general, the system will go through method to expression in terms of TCS.  
		/// Our abstract base class is internally Task.  The Plan inherits that behavior and expresses it as TCS.
		/// Like its generic counterpart, it is debatable whether signaling failure via TCS is actually beneficial to act on.
		/// That is to say, should we expect the retry side of the operations to be able to engage downstream exceptions which we expose here.
		/// </summary>
		/// <param name="exception"></param>
		public override void Abort(Exception exception) => PlanCompletion.TrySetException(exception);

		/// <summary>
		/// The response body is never read here. Only the fact that an expected status code arrived
		/// is signalled, with the value true.
		/// </summary>
		public override Task HandleResponseAsync(HttpResponseMessage response)
		{
			PlanCompletion.TrySetResult(true);
			return this.PlanCompletion.Task;
		}
	}
}
