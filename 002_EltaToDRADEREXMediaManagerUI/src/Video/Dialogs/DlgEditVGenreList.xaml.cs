/*
 * Lets the user build and reorder a list of genre names in a modal dialog. Execute copies the
 * names of the given genres into _items, which backs lstItems, and offers source as suggestions in
 * txtItem. The add, remove, up and down handlers edit _items in place, and the context menu reuses
 * the same handlers. On OK the names are rebuilt into GenreInSomething objects numbered in list
 * order; on cancel null is returned. Buttons and menu items are enabled from the current selection
 * and text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alvotor.WPF.SpinButton;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    public partial class DlgEditVGenreList
    {
        /// <summary>
        /// Holds the names shown in lstItems. Its index order is the display order and, on OK, sets
        /// each genre's number.
        /// </summary>
        private readonly ObservableCollection<string> _items = new ObservableCollection<string>();

        public DlgEditVGenreList()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            lstItems.ItemsSource = _items;

            // Context menu
            popup.Opened += (sender, e) =>
                {
                    // Menu items are rechecked each time the popup opens, so they are enabled only
                    // while at least one row is selected.
                    puUp.IsEnabled = (lstItems.SelectedItems.Count > 0);
                    puDown.IsEnabled = (lstItems.SelectedItems.Count > 0);
                    puRemove.IsEnabled = (lstItems.SelectedItems.Count > 0);
                };

            puUp.Click += (sender, e) => btnUp_Click(sender, e);
            puDown.Click += (sender, e) => btnDown_Click(sender, e);
            puRemove.Click += (sender, e) => btnRemove_Click(sender, e);

            new ArrowButtonFunctionality(btnUp, SpinDirection.Increase);
            new ArrowButtonFunctionality(btnDown, SpinDirection.Decrease);
        }

        public List<GenreInSomething> Execute(List<GenreInSomething> items, ObservableCollection<string> source)
        {
            // A null list starts the dialog empty. Incoming names skip the duplicate check that
            // btnAdd_Click applies.
            if (items != null)
                foreach (var item in items)
                    _items.Add(item.Name);

            txtItem.ItemsSource = source;

            if (ShowDialog() ?? false)
            {
                var newItems = new List<GenreInSomething>();

                // Only the names survive from the input, and numbering restarts at 1. For example,
                // [Drama, Comedy] becomes (1, Drama), (2, Comedy).
                int i = 1;
                foreach (var item in _items)
                    newItems.Add(new GenreInSomething(i++, item));

                return newItems;
            }

            return null;
        }

        #region Event Handlers
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Verifier s"il n'est pas deja dans la liste
            string item = txtItem.Text;
            if (string.IsNullOrWhiteSpace(item)) return;
            // The comparison ignores case in the current culture, so with Drama already listed,
            // typing drama is rejected.
            if (_items.Contains(item, System.StringComparer.CurrentCultureIgnoreCase))
            {
                MessageBox.Show("Duplicate genres are not allowed.", "Unable to Add", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            // The text is added as typed; the blank check does not trim surrounding spaces.
            _items.Add(item);
        }

        /// <summary>
        /// Removes every selected row, walking from the end so each RemoveAt leaves the indexes
        /// still to visit unchanged. Indexes into lstItems.Items match _items because the list is
        /// bound to it.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // Le faire a l'envers
            for (int i = lstItems.Items.Count - 1; i >= 0; i--)
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]))
                    _items.RemoveAt(i);
        }

        /// <summary>
        /// Moves each selected row up one place, scanning from the top. A selected row whose upper
        /// neighbour is also selected stays put, so blocks keep their order. For example, with
        /// A,B,C and B,C selected: B moves to 0 (B,A,C), then C moves above A, giving B,C,A.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Le premier index ne bougera pas
            for (int i = 1; i < lstItems.Items.Count; i++)
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]) && !lstItems.SelectedItems.Contains(lstItems.Items[i - 1]))
                    _items.Move(i, i - 1);
        }

        /// <summary>
        /// Mirrors btnUp_Click, scanning from the bottom so a row just moved down is not visited
        /// again.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // Le dernier index ne bougera pas
            for (int i = lstItems.Items.Count - 2; i >= 0; i--)
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]) && !lstItems.SelectedItems.Contains(lstItems.Items[i + 1]))
                    _items.Move(i, i + 1);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// A pick at index 0 does not enable Add by itself, but the text check still enables it
        /// whenever the box shows non-blank text.
        /// </summary>
        private void txtItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enable or disable the  add button
            btnAdd.IsEnabled = (txtItem.SelectedIndex > 0) || (!string.IsNullOrWhiteSpace(txtItem.Text));
        }

        /// <summary>
        /// Runs the same check on each key release, so typing or clearing text updates Add.
        /// </summary>
        private void txtItem_KeyUp(object sender, KeyEventArgs e)
        {
            // Enable or disable the  add button
            btnAdd.IsEnabled = (txtItem.SelectedIndex > 0) || (!string.IsNullOrWhiteSpace(txtItem.Text));
        }

        /// <summary>
        /// Uses the same rule as the popup in the constructor, so the buttons and the menu agree
        /// for a given selection.
        /// </summary>
        private void lstItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enable or disable the move buttons
            btnUp.IsEnabled = (lstItems.SelectedItems.Count > 0);
            btnDown.IsEnabled = (lstItems.SelectedItems.Count > 0);
            btnRemove.IsEnabled = (lstItems.SelectedItems.Count > 0);
        }
        #endregion
    }
}
