namespace Renlerio.MPC.Common.FormulaParsing.Visitors
{
	/// <summary>
	/// Represents the result of a visit.
	/// </summary>
	public sealed class VisitorResult<T> : VisitorResultBase
	{
		/// <summary>
		/// Gets the visitation result value.
		/// </summary>
		public T Value { get { return (T)this.ObjectValue; } }

		/// <summary>
		/// Internal, so only this assembly can create results.
		/// </summary>
		internal VisitorResult( T value ) : base(value)
		{
		}

		internal VisitorResult( VisitorResultBase otherResult ) : base(otherResult)
		{
		}
	}
}
