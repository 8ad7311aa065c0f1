namespace Renlerio.Common.DataAccess
{
	public enum TestRenlerioDatabaseResult
	{
		/// <summary>
		/// Success is 3, not 0, so the zero value is a connection failure.
		/// </summary>
		UnableToConnectToServer = 0,
		UnableToConnectToDatabase = 1,
		NotAnRenlerioDatabase = 2,
		Success = 3,
		/// <summary> Same as <see cref="Success"/>. </summary>
		ValidDatabase = Success,
		/// <summary> Same as <see cref="NotAnRenlerioDatabase"/>. </summary>
		InvalidDatabase = NotAnRenlerioDatabase
	}
}
