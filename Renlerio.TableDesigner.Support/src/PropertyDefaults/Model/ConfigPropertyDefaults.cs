using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.PriceList;

namespace Renlerio.TableDesigner.Support.PropertyDefaults.Model
{
	/// <summary>
	/// Property Defaults table
	/// </summary>
	public class ConfigPropertyDefaults : IEditableTable, ITreeViewTable
	{
		/// <summary>
		/// Five spaces, added in front of the name for display only; Id keeps the bare name.
		/// </summary>
		private const string _nameLeftPadding = "     ";

		private string Name { get; set; }

		/// <summary>Creates new instance.</summary>
		public ConfigPropertyDefaults(string name)
		{
			Name = name;
		}
		/// <summary>The table name.</summary>
		public string Id
		{
			get { return Name; }
		}

		/// <summary>It's allways false for property defaults.</summary>
		public bool IsPriceList
		{
			get { return false; }
		}

		/// <summary>The table name, padded on the left.</summary>
		public string TableDisplayName
		{
			// For name "Defaults" this gives "     Defaults".
			get { return _nameLeftPadding + this.Name; }
		}
	}
}
