using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// An Execution Plan which describes an atomic operation for a 'multipart' ChatterRestClient request.
	/// <para>
	/// https://www.w3.org/Protocols/rfc1341/7_2_Multipart.html
	/// https://stackoverflow.com/questions/49626970/multipart-batch-requests-with-net-framework
	/// </para>
	/// <para>
	/// The MultipartExecutionPlan does not execute requests, it serves as a container of the required request/response data
	/// for a single multipart operation.
	/// </para>
	/// <para>
	/// The generated request will be a POST to the provided FluentUri appended to the RestClient api uri.
	/// </para>
	/// </summary>
	public abstract class MultipartExecutionPlanBase : ExecutionPlan
	{
		/// <summary>
		/// Each child plan is matched to a response part by position, so the order of this sequence
		/// must stay the same between building the request and reading the response.
		/// </summary>
		public IEnumerable<ExecutionPlanBase> Plans;
		protected string MessageId;

		#region Execution State

		/// <summary>
		/// Setting HasExecuted on the batch sets it on every child too, so awaiting a child's
		/// Completion only becomes legal once the batch has been marked executed.
		/// </summary>
		private bool _hasExecuted;
		internal override bool HasExecuted
		{
			get => this._hasExecuted;
			set
			{
				foreach (var plan in Plans) 
					plan.HasExecuted = value;

				this._hasExecuted = value;
			}
		}

		#endregion

		protected MultipartExecutionPlanBase(FluentUri query, string multipartMessageId, IEnumerable<ExecutionPlanBase> plans) : base(HttpMethod.Post, query)
		{
			this.Plans = plans ?? throw new ArgumentNullException(nameof(plans));

			// The message id is passed as the multipart boundary, so it must not appear anywhere
			// inside the encoded child requests.
			this.MessageId = multipartMessageId ??
							 throw new ArgumentNullException(nameof(multipartMessageId));

			// A batch is only accepted when the outer reply is 200, because the other acceptable
			// codes carry no multipart body to split back into child responses.
			this.ExpectedCodes = Defaults.ContentLadenHttpResponseCodes;
		}

		#region Multipart Convert

		/// <summary>
		/// Internal method used by the WebApiClient, we just intercept a TransformRequestEvent here
		/// to convert this Plan to a 'multipart' mime message.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="rootApiUri"></param>
		/// <returns></returns>
		public override HttpRequestMessage TransformRequest(HttpRequestMessage request, Uri rootApiUri)
		{
			// The request content is replaced by the multipart body, so any payload passed to the
			// batch plan itself is discarded.
			request.Content = this.BuildBatchRequests(rootApiUri);
			return request;
		}

		/// <summary>
		/// Abort all contained requests
		/// </summary>
		/// <param name="exception"></param>
		public override void Abort(Exception exception) { foreach (var plan in Plans) plan.Abort(exception); }

		public override async Task HandleResponseAsync(HttpResponseMessage response)
		{
			// The inner responses are dispatched before the batch's own completion is set, so the
			// batch settles only after every child has been handed its part.
			var multipart = await response.Content.ReadAsMultipartAsync();
			await this.ExtractResponses(multipart, this.Plans);

			await base.HandleResponseAsync(response);
		}

		protected MultipartContent BuildBatchRequests(Uri apiUri)
		{
			var multipart = new MultipartContent(Constants.MultipartSubtype, this.MessageId);
			foreach (var plan in this.Plans)
			{
				// Child failures are recorded through the child's own Abort and are not rethrown,
				// so one failing part does not stop the rest of the batch from being handled.
				plan.QuietResponseExceptions = true;

				HttpContent content;
				// A nested batch is inlined as its own multipart body rather than being wrapped as
				// an application/http part.
				if (plan is MultipartExecutionPlanBase multiplan)
				{
					Log.WriteDiagIf(PlanStallLogLevel, $"{nameof(MultipartExecutionPlan)} identified nested multipart message. Recursively building.");

					content = multiplan.BuildBatchRequests(apiUri);
				}
				else
				{
					var request = plan.BuildInternal(apiUri);
					// Each part is written as an HTTP/1.1 message because HttpMessageContent
					// serialises the request line using this version.
					request.Version = new System.Version(1, 1);

					Log.WriteDiagIf(PlanStallLogLevel, $@"{nameof(MultipartExecutionPlan)} converting request to content: {request}");
					content = new HttpMessageContent(request);

					content.Headers.Add(Constants.MultipartHeaderContentTransferEncoding, Constants.BinaryContentTransferEncoding);
					// The Content-ID carries the child's CorrelationId, which lets the parts be
					// told apart in diagnostics. Responses are still matched by position, not by
					// this id.
					content.Headers.Add(Constants.MultipartHeaderContentId, plan.CorrelationId.ToString());

					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(Constants.HttpContentType);
				}

				multipart.Add(content);
			}

			return multipart;
		}

		/// <summary>
		/// Using the HttpMultipartContentExtensions.ReadAsMultipartAsync extension method as an entry point,
		/// this method is a recursive descent into the batch's response tree.
		/// 
		/// When given an 'mixed' response as distinguished by the Multipart content type, this method passes the single message into an 
		/// ExtractResponse, at which point we recursively call this method against the MultipartMemoryStreamProvider returned from the
		/// ReadAsMultipartAsync method.
		/// 
		/// If we encounter a request that is not identified as nested we use the already available HttpMessageContentExtensions to convert
		/// the response to an HttpResponse and pass it back to the request's HandleResponse method.
		/// 
		/// Any Exceptions thrown concurrently will be added to the AggregateResponse's Exception collection and can be handled
		/// via ExceptionHandling.
		/// </summary>
		/// <param name="multipart"></param>
		/// <param name="plans"></param>
		/// <returns></returns>
		private async Task ExtractResponses(MultipartMemoryStreamProvider multipart, IEnumerable<ExecutionPlanBase> plans)
		{
			// Part i of the response is paired with plan i. If the response holds fewer parts than
			// there are plans, the index lookup throws. Extra parts are ignored.
			var planCount = plans.Count();
			for (var planIndex = 0; planIndex < planCount; ++planIndex)
			{
				var plan = plans.ElementAt(planIndex);
				var content = multipart.Contents[planIndex];

				if(content.Headers.ContentType.MediaType == Constants.MultipartType)
				{
					if (plan is MultipartExecutionPlanBase batchPlan)
					{
						var innerContent = await content.ReadAsMultipartAsync();
						await this.ExtractResponses(innerContent, batchPlan.Plans);
					}
					else
						throw new ArrayTypeMismatchException($"{nameof(MultipartExecutionPlan)} Encountered multipart response uncorrelated with batch.");
				}
				else if(content.Headers.ContentType.MediaType == Constants.HttpContentType)
				{
					// The msgtype=response parameter is required by
					// ReadAsHttpResponseMessageAsync, which rejects application/http content that
					// lacks it.
					content.Headers.ContentType.Parameters.Add(Defaults.HttpMultipartContentHeader);

					var innerResponse = content.ReadAsHttpResponseMessageAsync();
					// This task is not awaited, so an exception thrown by the child is not
					// observed here and the loop moves on without waiting for it.
					var handledResponse = plan.HandleResponseInternalAsync(await innerResponse);
				}
				else
					throw new ArgumentOutOfRangeException($"{nameof(MultipartExecutionPlan)} Encountered unhandled response type: " + content.Headers.ContentType.MediaType);
			}
		}

		#endregion
	}
}
