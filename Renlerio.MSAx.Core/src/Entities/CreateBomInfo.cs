/*
 * Carries the item id, description, record id and config line number needed to create a BOM, plus
 * a CreateAndOverwrite flag.
 */
namespace Renlerio.MSAx.Core.Entities
{
	public class CreateBomInfo
	{
		private string _itemId = null;
		private string _itemDescription = null;
		private string _rid = null;
		private string _configLineNo = null;

		/// <summary>
		/// CreateAndOverwrite keeps the bool default of false here. The parameterised constructor
		/// defaults it to true.
		/// </summary>
		public CreateBomInfo()
		{
		}

		public CreateBomInfo(string itemId, string itemDescription, string rid, string configLineNo, bool createAndOverwrite = true)
		{
			_itemId = itemId;
			_itemDescription = itemDescription;
			_rid = rid;
			_configLineNo = configLineNo;
			CreateAndOverwrite = createAndOverwrite;
		}

		public string ItemId { get { return _itemId; } set { _itemId = value; } }
		public string ItemDescription { get { return _itemDescription; } set { _itemDescription = value; } }
		public string Rid { get { return _rid; } set { _rid = value; } }
		public string ConfigLineNo { get { return _configLineNo; } set { _configLineNo = value; } }
		public bool CreateAndOverwrite { get; set; }
	}
}
