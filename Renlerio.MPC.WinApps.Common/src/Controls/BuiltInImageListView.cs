using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Controls
{
	/// <summary>
	/// Lists the application's built-in images of one purpose: the files matching ImageFileSpec in the
	/// ImagePurpose subfolder of the folder given to InitFileList. Each is stored by name as
	/// ":Purpose:name" (such as ":ToolbarLink:forward"), not by its path.
	/// </summary>
	public class BuiltInImageListView : ListView
	{
		[DefaultValue("*.png")]
		public string ImageFileSpec { get; set; } = "*.png";

		[DefaultValue(ImagePurpose.ToolbarLink)]
		public ImagePurpose ImagePurpose { get; set; }

		/// <summary>
		/// Fills the list from dir/ImagePurpose; a missing folder gives an empty list.
		/// </summary>
		public void InitFileList(string dir)
		{
			BeginUpdate();
			try
			{
				Items.Clear();
				string folder = dir == null ? null : Path.Combine(dir, ImagePurpose.ToString());
				if (folder == null || !Directory.Exists(folder))
					return;

				foreach (string file in Directory.GetFiles(folder, ImageFileSpec).OrderBy(f => f, System.StringComparer.OrdinalIgnoreCase))
				{
					var item = new Item(ImagePurpose, file);
					if (SmallImageList != null)
					{
						using (var img = Image.FromFile(file))
							SmallImageList.Images.Add(item.StorageName, new Bitmap(img, SmallImageList.ImageSize));
						item.ImageKey = item.StorageName;
					}
					Items.Add(item);
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		public Item GetSelectedItem()
		{
			return Items.Cast<Item>().FirstOrDefault(i => i.Selected);
		}

		/// <summary>
		/// Selects the item of the given storage name (case-insensitive); returns false when it is not listed.
		/// </summary>
		public bool SelectFile(string storageName)
		{
			foreach (Item item in Items)
			{
				if (string.Equals(item.StorageName, storageName, System.StringComparison.OrdinalIgnoreCase))
				{
					item.Selected = true;
					item.EnsureVisible();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One built-in image.
		/// </summary>
		public class Item : ListViewItem
		{
			public Item(ImagePurpose purpose, string filePath)
				: base(Path.GetFileNameWithoutExtension(filePath))
			{
				FilePath = filePath;
				StorageName = ":" + purpose + ":" + Path.GetFileNameWithoutExtension(filePath);
			}

			public string FilePath { get; }
			public string StorageName { get; }
			public string Description => "Built-in image \"" + Text + "\"";
		}
	}
}
