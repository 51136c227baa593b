/*
 * Dialog listing a report's nodes that returns whether the user confirmed; a node's checkbox sets
 * whether its direct child items are enabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Reporting {
	/// <summary>
	/// Interaction logic for wAdjustStructure.xaml
	/// </summary>
	public partial class wAdjustStructure : Window {
		public wAdjustStructure() {
			InitializeComponent();
		}

		/// <summary>
		/// ShowDialog gives null or false when closed without the button, so GetValueOrDefault
		/// yields false.
		/// </summary>
		public static bool Execute(BaseReport aReport) =>
			new wAdjustStructure() { DataContext = aReport.Nodes }.ShowDialog().GetValueOrDefault();

		private void button_Click(object sender,RoutedEventArgs e) => DialogResult = true;

		private void treeView_SelectedItemChanged(object sender,RoutedPropertyChangedEventArgs<object> e) {
		}

		private void CheckBox_Checked(object sender,RoutedEventArgs e) {
			TreeViewItem item = (VisualTreeHelper.GetParent(sender as CheckBox) as ContentPresenter).TemplatedParent as TreeViewItem;

			foreach(object i in item.Items) {
				// Containers not yet generated, as under a collapsed node, come back null and are
				// skipped.
				var lChild = item.ItemContainerGenerator.ContainerFromItem(i) as TreeViewItem;
				if(lChild != null)
					lChild.IsEnabled = (sender as CheckBox).IsChecked.GetValueOrDefault();
			}
		}

		public TreeViewItem GetItem(object aObject) {
			return null;
		}
	}
}
