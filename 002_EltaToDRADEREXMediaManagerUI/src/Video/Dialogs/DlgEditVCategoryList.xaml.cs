/*
 * Modal dialog that edits a program's ordered list of category names. Execute copies the names
 * into an observable string list bound to the list box, offers source as suggestions in the
 * editable combo box, and on OK rebuilds the categories numbered from 1 in list order. Adding
 * rejects blank text and case-insensitive duplicates. AllowManage decides when Add and Remove are
 * enabled, and Remove also skips magic categories, so they always stay. Move up, move down and
 * remove work on several selected rows, through both buttons and the context menu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Alvotor.WPF.SpinButton;

using EltaTo.Media.Generic;


namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVCategoryList.xaml
    /// </summary>
    public partial class DlgEditVCategoryList : System.Windows.Window
    {
        #region Members

        /// <summary>
        /// The list box is bound straight to this list, so indexes in lstItems.Items match indexes
        /// here, which the move and remove loops depend on.
        /// </summary>
        private ObservableCollection<string> _items = new ObservableCollection<string>();

        #endregion

        #region Initialization

        public DlgEditVCategoryList()
        {
            InitializeComponent();

            // arrange
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            lstItems.ItemsSource = _items;
            // The context menu enables all three items whenever anything is selected, with no
            // AllowManage check; the remove handler still skips magic names.
            popup.Opened += (sender, e) =>
            {
                puUp.IsEnabled = (lstItems.SelectedItems.Count > 0);
                puDown.IsEnabled = (lstItems.SelectedItems.Count > 0);
                puRemove.IsEnabled = (lstItems.SelectedItems.Count > 0);
            };
            puUp.Click += (sender, e) => { btnUp_Click(sender, e); };
            puDown.Click += (sender, e) => { btnDown_Click(sender, e); };
            puRemove.Click += (sender, e) => { btnRemove_Click(sender, e); };

            // Attaches the spin library's arrow behaviour to the up and down buttons, with their
            // directions.
            ArrowButtonFunctionality btn1 = new ArrowButtonFunctionality(btnUp, SpinDirection.Increase);
            ArrowButtonFunctionality btn2 = new ArrowButtonFunctionality(btnDown, SpinDirection.Decrease);
        }

        #endregion

        #region Event Handlers

        #region Up/Down

        // add item
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // get value
            string value = txtItem.Text;
            // Whitespace-only text is ignored without a message; the handler itself does not
            // reject "[none]" or magic names, and only Add's enabled state keeps them out.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            // check for duplicates
            if (_items.Contains(value, StringComparer.CurrentCultureIgnoreCase))
            {
                MessageBox.Show("Duplicate categories are not allowed.", "Unable to Add", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // add
            _items.Add(value);
        }

        // remove items
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // loop through all items (backwards)
            for (int i = lstItems.Items.Count - 1; i >= 0; --i)
            {
                // get item name
                string name = lstItems.Items[i] as string;

                // found match?
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]))
                {
                    // not allowed to remove this?
                    if (MagicCategoryHelper.IsMagic(name))
                    {
                        // A selected magic name is passed over, so a mixed selection removes only
                        // the others; the loop runs backwards so RemoveAt(i) keeps unvisited
                        // indexes valid.
                        continue;
                    }

                    // remove
                    _items.RemoveAt(i);
                }
            }
        }

        // up
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // loop through all items (skipping top item)
            for (int i = 1; i < lstItems.Items.Count; ++i)
            {
                // found match?
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]) && !lstItems.SelectedItems.Contains(lstItems.Items[i - 1]))
                {
                    // Runs top-down, so each selected row moves up one place. For [A,B,C] with B
                    // and C selected, the steps are [B,A,C] and then [B,C,A]. Index 0 has no place
                    // above it, so it is never moved, nor is a selected row directly below it.
                    _items.Move(i, i - 1);
                }
            }
        }

        // down
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // loop through all items (skipping bottom item)
            for (int i = lstItems.Items.Count - 2; i >= 0; --i)
            {
                // found match?
                if (lstItems.SelectedItems.Contains(lstItems.Items[i]) && !lstItems.SelectedItems.Contains(lstItems.Items[i + 1]))
                {
                    // Runs bottom-up for the same reason. For [A,B,C] with A and B selected, the
                    // steps are [A,C,B] and then [C,A,B]. The last row has no place below it, so
                    // it is never moved, nor is a selected row directly above it.
                    _items.Move(i, i + 1);
                }
            }
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion

        #region Execute

        public List<CategoryInSomething> Execute(List<CategoryInSomething> items, ObservableCollection<string> source)
        {
            // copy items to internal list
            if (items != null)
            {
                foreach (CategoryInSomething item in items)
                {
                    // Only each category's Name is kept, and a null list starts the dialog empty.
                    _items.Add(item.Name);
                }
            }

            // set comboBox
            txtItem.ItemsSource = source;

            // return results
            if (this.ShowDialog() == true)
            {
                // create list
                List<CategoryInSomething> list = new List<CategoryInSomething>();

                // add items
                int index = 1;
                foreach (string item in _items)
                {
                    // Numbers are reassigned from 1 in the current order, so three names come back
                    // as 1, 2 and 3 whatever their incoming numbers were.
                    list.Add(new CategoryInSomething(index++, item));
                }

                // return list
                return list;
            }
            return null;
        }

        #endregion

        #region Support

        // allowed to update item?
        private bool AllowManage(string name)
        {
            // bad args?
            if (string.IsNullOrWhiteSpace(name))
            {
                // Blank names can never be added or removed.
                return false;
            }

            // cannot be "[none]"
            if (name.Equals("[none]"))
            {
                // Equals is an exact, case-sensitive match here, so only the exact text "[none]"
                // is refused and "[None]" gets past this check.
                return false;
            }

            // magic cannot be managed
            if (MagicCategoryHelper.IsMagic(name))
            {
                return false;
            }

            // allow
            return true;
        }

        #endregion

        private void txtItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // get value
            string value = "";
            try
            {
                // With nothing selected, SelectedIndex is -1 and the indexer throws; the empty
                // catch leaves value as "", so Add is disabled.
                value = txtItem.Items[txtItem.SelectedIndex].ToString();
            }
            catch { }

            // update UI state
            btnAdd.IsEnabled = AllowManage(value);
        }

        /// <summary>
        /// Typed text is checked after each key, since typing into the editable combo box does not
        /// change its selection.
        /// </summary>
        private void txtItem_KeyUp(object sender, KeyEventArgs e)
        {
            // update UI state
            btnAdd.IsEnabled = AllowManage(txtItem.Text);
        }

        private void lstItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // item(s) selected?
            btnUp.IsEnabled = (lstItems.SelectedItems.Count > 0);
            // Moving only needs a selection; the loops themselves leave the edge rows in place.
            btnDown.IsEnabled = (lstItems.SelectedItems.Count > 0);

            // single item?
            if (lstItems.SelectedItems.Count == 1)
            {
                // can update this category?
                string value = lstItems.SelectedItem.ToString();

                // update UI state
                btnRemove.IsEnabled = AllowManage(value);
            }
            else
            {
                // update UI state
                btnRemove.IsEnabled = (lstItems.SelectedItems.Count > 0);
            }
        }
    }
}
