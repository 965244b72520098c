/*
 * Asks the user for an existing genre and a new name, returning them as a Result on OK or null on
 * cancel. Both change handlers apply one rule: OK is enabled only while a row past the first is
 * selected and the new name is not blank.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    public partial class DlgVGenreRename
    {
        /// <summary>
        /// Read-only to callers. NewName holds the text exactly as typed, untrimmed.
        /// </summary>
        public class Result
        {
            public string OldName   { get; private set; }
            public string NewName   { get; private set; }

            public Result(string oldName, string newName)
            {
                OldName = oldName;
                NewName = newName;
            }
        }

        public DlgVGenreRename()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public Result Execute(ObservableCollection<string> items)
        {
            lstOldName.ItemsSource = items;

            // SelectedItem is expected to be set here, because OK is enabled only with a row
            // selected at index 1 or later.
            if (ShowDialog() ?? false)
                return new Result(lstOldName.SelectedItem.ToString(), txtNewName.Text);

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
            // SelectedIndex > 0 rules out both no selection (-1) and the first row, so the first
            // row can never be renamed here.
            btnOK.IsEnabled = (lstOldName.SelectedIndex > 0) && !string.IsNullOrWhiteSpace(txtNewName.Text);
        }

        /// <summary>
        /// Rechecks on each edit, so clearing the text disables OK again.
        /// </summary>
        private void txtNewName_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnOK.IsEnabled = (lstOldName.SelectedIndex > 0) && !string.IsNullOrWhiteSpace(txtNewName.Text);
        }
        #endregion
    }
}
