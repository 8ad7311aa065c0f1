/*
 * Shows a dialog listing categories loaded from the database given as a connection string, lets
 * the user sort them by clicking column headers, and exposes the chosen row through
 * SelectedCategoryInfo. The constructor loads the list synchronously, overlaying the status label
 * until loading succeeds, then sorts it by sequence number. The form and CategoryItemSorter share
 * one SortingState object, so the form updates it and then calls Sort, which makes the sorter read
 * the new column and direction. An optional predicate marks some categories in bold with a
 * checkmark state image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Renlerio.MPC.WinApps.Common.Dialogs;
using Renlerio.Common.Utility;
using Renlerio.MPC.WinApps.Common.Model;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Forms
{
	public partial class CategorySelectorForm : Form
	{
		/// <summary>
		/// List row whose three sub-item texts come from the category; it keeps the source object
		/// so the selection can hand it back.
		/// </summary>
		private sealed class CategoryItem : ListViewItem
		{
			public CategoryItem( GenCategory categoryInfo )
				: base( new string[] { categoryInfo.Id,
									   categoryInfo.Description,
									   categoryInfo.SeqNo.ToString("#0") } )
			{
				CategoryInfo = categoryInfo;
			}

			public GenCategory CategoryInfo { get; }
		}

		[System.Diagnostics.DebuggerDisplay("{DebugString}")]
		private sealed class SortingState
		{
			public int  SortColumn;
			public bool SortAscending;

			/// <summary>
			/// Clicking the sorted column flips the direction, and another column restarts
			/// ascending: from column 2 ascending, clicking 2 gives descending, then clicking 0
			/// gives column 0 ascending.
			/// </summary>
			public void UpdateForColumnClick( int column )
			{
				if (column == SortColumn)
					SortAscending = !SortAscending;
				else
				{
					SortAscending = true;
					SortColumn = column;
				}
			}

			public string DebugString
			{
				get { return $"{SortColumn}: {(SortAscending ? "Ascending" : "Descending")}"; }
			}
		}

		private sealed class CategoryItemSorter : IComparer
		{
			private readonly SortingState _sortingState;
			public CategoryItemSorter( SortingState sortingState ) { _sortingState = sortingState; }

			/// <summary>
			/// Compares two category items, to obtain their sorting order.
			/// </summary>
			public int Compare( object x, object y )
			{
				// The descending order is the negated ascending result, so a null item, which
				// sorts first ascending, sorts last descending.
				int result = getComparison(x as CategoryItem, y as CategoryItem);
				return _sortingState.SortAscending ? result : -result;
			}

			/// <summary>
			/// Compares two category items, to obtain their sorting order.
			/// </summary>
			private int getComparison( CategoryItem x, CategoryItem y )
			{
				if (x == null && y == null)
					return 0;
				else if (x == null)
					return -1;
				else if (y == null)
					return +1;

				GenCategory xInfo = x.CategoryInfo;
				GenCategory yInfo = y.CategoryInfo;

				switch (_sortingState.SortColumn)
				{
					// The ID is compared case-insensitively in the invariant culture, while the
					// description uses the installed UI culture.
					case 0:		return String.Compare(xInfo.Id,          yInfo.Id,          true, System.Globalization.CultureInfo.InvariantCulture);
					case 1:		return String.Compare(xInfo.Description, yInfo.Description, true, System.Globalization.CultureInfo.InstalledUICulture);
					case 2:		return xInfo.SeqNo - yInfo.SeqNo;
					// Any column other than 0, 1 or 2 reports x as smaller.
					default:	return -1;
				}
			}
		}

		private readonly string        _dbConnectionString;
		private readonly SortingState  _sortingState;
		private readonly Font          _boldFont;
		private          string        _initialCategoryId;

		public CategorySelectorForm( string                             dbConnectionString,
									 Func<GenCategory, bool> fnEmphasizeCategory = null )
		{
			_dbConnectionString = dbConnectionString;
			InitializeComponent();

			_boldFont = new Font(Font, FontStyle.Bold);

			// Setup the status bar
			lblRetrieving.Visible = true;
			// The label is brought to the front so that it covers the still-disabled list while
			// loading.
			lblRetrieving.BringToFront();
			lblRetrieving.Text = @"Retrieving categories...";

			// Setup sorting
			_sortingState = new SortingState();
			// The sorter holds this same SortingState instance and reads it on every comparison.
			categoryList.ListViewItemSorter = new CategoryItemSorter(_sortingState);

			// Setup the category list
			categoryList.GridLines = true;
			categoryList.Enabled   = false;

			if (fnEmphasizeCategory != null)
			{
				// The single image sits at index 0, which loadCategories assigns as the state
				// image of each emphasized row.
				ImageList imageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
				imageList.Images.Add("checkmark02", Renlerio.MPC.WinApps.Common.Properties.Resources.iconCheckmark02);
				categoryList.StateImageList = imageList;
			}

			// Setup the buttons and focus
			btnOk.Enabled     = false;
			btnCancel.Enabled = true;

			// On load, retrieve the categories and set the initial sorting
			bool success = fillCategoryList(fnEmphasizeCategory);
			// The error has already been shown; closing is attached to Load so that the form
			// closes as soon as it is displayed.
			if (! success)
			{
				Load += (sender, e) => Close();
			}
			// The initial order is by sequence number, ascending.
			_sortingState.SortColumn    = 2;
			_sortingState.SortAscending = true;
			categoryList.Sort();

			updateColumnSizes();
		}

		public string InitialCategoryId
		{
			get
			{
				return _initialCategoryId;
			}
			set
			{
				// An unchanged value does nothing, and null or empty clears the stored ID without
				// changing the selection; any other ID is kept only if a matching row was found
				// and selected.
				if (StringExt.AreEqual(value, _initialCategoryId))
					return;
				else if (String.IsNullOrEmpty(value))
				{
					_initialCategoryId = null;
					return;
				}

				// Set new category as active
				if (setActiveCategory(value))
					_initialCategoryId = value;
			}
		}

		public GenCategory SelectedCategoryInfo
		{
			// Returns the first selected row's category, or null when nothing is selected.
			get { return (categoryList.SelectedItems.Count > 0) ? ((CategoryItem) categoryList.SelectedItems[0]).CategoryInfo : null; }
		}

		private void categoryList_SelectedIndexChanged( object sender, EventArgs e ) { btnOk.Enabled = (categoryList.SelectedItems.Count > 0); }
		private void categoryList_DoubleClick( object sender, EventArgs e ) { btnOk.PerformClick(); }

		private void categoryList_ColumnClick( object sender, ColumnClickEventArgs e )
		{
			_sortingState.UpdateForColumnClick(e.Column);
			categoryList.Sort();
		}

		private void categoryList_Resize( object sender, EventArgs e ) { updateColumnSizes(); }

		private bool fillCategoryList(Func<GenCategory, bool> fnEmphasizeCategory)
		{
			try
			{
				// Retrieve categories into the list
				Cursor = Cursors.WaitCursor;
				CategoryItem activeCategoryItem = loadCategories(this.InitialCategoryId, fnEmphasizeCategory);
				lblRetrieving.Visible = false;
				lblRetrieving.SendToBack();
				categoryList.Enabled = true;
				categoryList.Focus();

				if (activeCategoryItem != null)
					activeCategoryItem.Selected = true;

			}
			catch ( Exception exc )
			{
				// The cursor is reset before the error box so that the message is not shown under
				// a wait cursor.
				Cursor = Cursors.Default;
				Msg.ShowError(this, exc, "Error Loading Categories");
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}

			return true;
		}

		private bool setActiveCategory( string categoryId )
		{
			bool success = false;
			foreach ( CategoryItem item in categoryList.Items )
			{
				if (StringExt.AreEqual(item.CategoryInfo.Id, categoryId))
				{
					item.Selected = true;
					success = true;
					break;
				}
			}

			return success;
		}

		private CategoryItem loadCategories( string initialCategoryId, Func<GenCategory, bool> fnEmphasizeCategory )
		{
			CategoryItem activeCategoryItem = null;

			categoryList.Items.Clear();
			// The loaded list is also passed to CalcCountCatOptions on the same connection before
			// any rows are built.
			List<GenCategory> catInfos = GenConfigUtil.LoadCategories(_dbConnectionString);
			GenConfigUtil.CalcCountCatOptions(_dbConnectionString, catInfos);

			foreach ( GenCategory catInfo in catInfos )
			{
				CategoryItem item = new CategoryItem(catInfo);

				if (fnEmphasizeCategory != null && fnEmphasizeCategory(catInfo))
				{
					item.Font           = _boldFont;
					item.ForeColor      = SystemColors.HotTrack;
					item.StateImageIndex = 0;
				}

				categoryList.Items.Add(item);

				// If several rows match, the last match becomes the one selected.
				if (StringExt.AreEqual(catInfo.Id, initialCategoryId))
					activeCategoryItem = item;
			}

			return activeCategoryItem;
		}

		private void updateColumnSizes()
		{
			// The 60 pixels are reserved for the sequence column and 11 more for a margin; at a
			// client width of 482 this leaves 411, giving the ID 123 and the description 287 after
			// truncation.
			int availWidth = categoryList.ClientSize.Width
							  - 60
							  - 11;
			categoryList.Columns[0].Width = (int) (availWidth * 0.3);
			categoryList.Columns[1].Width = (int) (availWidth * 0.7);
			categoryList.Columns[2].Width = 60;
		}
	}
}
