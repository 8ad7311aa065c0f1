/*
 * A batch plan that refuses to hold another MultipartExecutionPlan among its direct inner plans.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// A MultipartExecutionPlanBase that does not reference other nested MultipartPlans.
	/// </summary>
	public sealed class MultipartExecutionPlan : MultipartExecutionPlanBase
	{
		public MultipartExecutionPlan(
			FluentUri query, string multipartMessageId, IEnumerable<ExecutionPlanBase> plans) 
			: base(query, multipartMessageId, plans)
		{
			// Runs after the base constructor has already rejected a null plans sequence and
			// stored it in Plans.
			if (this.Plans.Where(plan => plan is MultipartExecutionPlan).Any())
				throw new System.ArgumentException("The batch must not contain a nested batch.");
		}
	}
}
