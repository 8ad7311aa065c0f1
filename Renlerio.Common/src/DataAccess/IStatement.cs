namespace Renlerio.Common.DataAccess
{
	/// <summary>
	/// Describes a statement that can be built into its text form.
	/// </summary>
	public interface IStatement
	{
		/// <summary>
		/// Returns the whole statement as one string; the interface carries nothing else.
		/// </summary>
		string Build();
	}
}
