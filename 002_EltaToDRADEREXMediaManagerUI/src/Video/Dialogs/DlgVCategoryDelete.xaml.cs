/*
 * A modal dialog for choosing one category name from the given list for deletion; Execute returns
 * that name on OK and null otherwise. OK is enabled only for a selection past the first entry that
 * MagicCategoryHelper does not report as magic.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgVCategoryDelete.xaml
    /// </summary>
    public partial class DlgVCategoryDelete: Window
    {
        public DlgVCategoryDelete()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public string Execute(ObservableCollection<string> items)
        {
            this.lstOldName.ItemsSource = items;

            if (this.ShowDialog() == true)
            {
                // OK is enabled only with a selection, so SelectedItem is set whenever the dialog
                // returns true.
                var item = this.lstOldName.SelectedItem.ToString();
                return item;
            }

            return null;
        }

        /* ********************************************************************* Private Methods */

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void lstOldName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = this.lstOldName.SelectedItem?.ToString();
            // Excludes index 0 as well as no selection (-1). For example, selecting the first item
            // keeps OK disabled, and with no selection the item passed on is null.
            this.btnOK.IsEnabled = this.lstOldName.SelectedIndex > 0 &&
                !MagicCategoryHelper.IsMagic(item);
        }
    }
}
