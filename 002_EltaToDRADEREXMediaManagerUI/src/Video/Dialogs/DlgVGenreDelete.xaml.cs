/*
 * Asks the user to pick one genre from a list and returns its text on OK, or null on cancel. OK is
 * enabled only while a row other than the first is selected.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    public partial class DlgVGenreDelete
    {
        public DlgVGenreDelete()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public string Execute(ObservableCollection<string> items)
        {
            lstOldName.ItemsSource = items;

            // This relies on OK having been enabled by lstOldName_SelectionChanged, which needs a
            // selected row, so SelectedItem is set here.
            if (ShowDialog() ?? false)
                return lstOldName.SelectedItem.ToString();

            return null;
        }

        #region Event Handlers
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void lstOldName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The test excludes both no selection (-1) and the first row (0).
            btnOK.IsEnabled = (lstOldName.SelectedIndex > 0);
        }
        #endregion
    }
}
