/*
 * Asks the user to pick an existing category and type a new name for it, returning both as a
 * Result on OK and null on cancel. OK is enabled only while three things hold: a row other than
 * the first is selected, the new name is not blank, and MagicCategoryHelper does not report the
 * selected category as magic. Both change handlers recompute this same rule.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    public partial class DlgVCategoryRename
    {
        /// <summary>
        /// A pair of the chosen category and its typed replacement, read-only to callers.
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

        public DlgVCategoryRename()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public Result Execute(ObservableCollection<string> items)
        {
            lstOldName.ItemsSource = items;

            // This relies on OK being enabled only with a row selected, so SelectedItem is set.
            // NewName is taken as typed, without trimming.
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
            // old_item is null when nothing is selected. SelectedIndex > 0 already rules out both
            // no selection (-1) and the first row.
            string old_item = lstOldName.SelectedItem != null ? lstOldName.SelectedItem.ToString() : null;
            btnOK.IsEnabled = (lstOldName.SelectedIndex > 0) && !string.IsNullOrWhiteSpace(txtNewName.Text)
                && !MagicCategoryHelper.IsMagic(old_item);
        }

        private void txtNewName_TextChanged(object sender, TextChangedEventArgs e)
        {
            string old_item = lstOldName.SelectedItem != null ? lstOldName.SelectedItem.ToString() : null;
            btnOK.IsEnabled = (lstOldName.SelectedIndex > 0) && !string.IsNullOrWhiteSpace(txtNewName.Text)
                && !MagicCategoryHelper.IsMagic(old_item);
        }
        #endregion
    }
}
