using System.Diagnostics;

namespace Renlerio.TableDesigner.Support.Util
{
	/// <summary>
	/// Represents an output parameter name and its specified alias as stored in a QueryAction.
	/// </summary>
	[DebuggerDisplay("{Name} as {Alias}")]
	public sealed class SavedOutputParamInfo
	{
		/// <summary>
		/// The name of the parameter.
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// The alias of the parameter.
		/// </summary>
		public string Alias { get; private set; }

		/// <summary>
		/// Caonstucts a new instance of this class with the specified parameter name and its alias.
		/// </summary>
		public SavedOutputParamInfo(string name, string alias)
		{
			// No null checks; either value may be null.
			Name = name;
			Alias = alias;
		}
	}
}
