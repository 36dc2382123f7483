/*
 * WPF dialog that shows a DataTree's top nodes and lets the user choose a record to draw. Clicking
 * a node's button stores that node's DataRowId and the division-levels text, then closes the
 * window. Callers read DataRecordIdToDraw, DivisionLevels and LevelsToDraw afterwards; -1 and an
 * empty string mean no node was chosen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalraTor.OrgChart.Visio.Data;

namespace RalraTor.OrgChart.Visio.UI
{
	/// <summary>
	/// Interaction logic for DataTreeForm.xaml
	/// </summary>
	internal partial class DataTreeForm : Window
	{
		internal int DataRecordIdToDraw { get; set; }
		internal string DivisionLevels { get; set; }
		internal int LevelsToDraw { get { return (int)slider1.Value; } }
	    private DataTree _dataTree;

	    internal DataTreeForm(DataTree tree)
	    {
		    InitializeComponent();
		    DataRecordIdToDraw = -1;
		    DivisionLevels = String.Empty;

		    _dataTree = tree;

		    treeView1.ItemsSource = _dataTree.TopNodes;
		    treeView1.ItemTemplate = (DataTemplate) Resources["DataTreeItemTemplate"];

		    // Get Localized text from the Resource class
		    slider1.Maximum = tree.TotalLevels;
		    // The default depth is 2 when the tree has more than two levels and 1 otherwise; for
		    // example, TotalLevels 5 gives 2 and TotalLevels 2 gives 1.
		    slider1.Value = (slider1.Maximum > 2 ? 2 : 1);
		    Title = Resource.GetText_DataTreeForm_Title;
		    txtNumberLevels.Text = Resource.GetText_DataTreeForm_LevelsToDraw;
		    lblInfo.Text = Resource.GetText_DataTreeForm_Info;
		    button_expandAll.Content = Resource.GetText_DataTreeForm_ExpandCollapse;
		    lblDivisionLevels.Text = Resource.GetText_DataTreeForm_DivisionLevels;
		    lblDivisionLevelsDescription.Text = Resource.GetText_DataTreeForm_DivisionLevelsDescription;
		    txtDivisionLevels.Text = String.Empty;
	    }

		private void treebutton_Click(object sender, RoutedEventArgs e)
		{
			// Clicks from buttons in the tree bubble up here. Any button closes the dialog, but
			// only one bound to a DataTreeNode records a choice.
			if (e.OriginalSource.GetType() == typeof(Button))
			{
				Button b = e.OriginalSource as Button;
				if (b.DataContext != null)
				{
					if (b.DataContext.GetType() == typeof(DataTreeNode))
					{
						DataTreeNode node = b.DataContext as DataTreeNode;
						DataRecordIdToDraw = node.DataRowId;
						DivisionLevels = txtDivisionLevels.Text;
					}
				}

				this.Close();
			}
		}

		private void button_expandAll_Click(object sender, RoutedEventArgs e)
		{
		    // Each click switches between the ExpandedTree style and the tree view's default
		    // style.
		    var obj = TryFindResource("ExpandedTree");
			if (obj != null)
			{
				Style s = (Style)obj;
				if (s != null)
				{
					if (treeView1.Style != null)
						treeView1.Style = null;
					else
						treeView1.Style = s;
				}
			}
		}
	}
}
