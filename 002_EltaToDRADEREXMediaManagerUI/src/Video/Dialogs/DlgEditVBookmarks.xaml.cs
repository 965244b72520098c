/*
 * Modal dialog that edits a video's bookmark set: a start bookmark shown as text, and an ordered
 * list shown in a list view. Execute copies the bookmarks into an observable list bound to the
 * view, and on OK returns a new set built from the current start and the list's current order.
 * Edit and Remove are reached both by buttons and by the context menu and share one handler each.
 * Edit needs exactly one selected row, and Remove needs at least one. Clear All empties both the
 * start and the list and closes the dialog as accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using EltaTo.Media.Video.Bookmarks;

using EltaTo.DRADEREX.MediaManager.UI.Tools;


namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVBookmarks.xaml
    /// </summary>
    public partial class DlgEditVBookmarks : System.Windows.Window
    {
        #region Members 

        /// <summary>
        /// Written only through Start, so the start text block always matches this field.
        /// </summary>
        private VBookmark _start = null;
        /// <summary>
        /// Holds the caller's own VBookmark objects rather than copies, so a description edit
        /// changes those objects in place; Execute fills it once per dialog instance.
        /// </summary>
        private ObservableCollection<VBookmark> _items = new ObservableCollection<VBookmark>();
        
        #endregion

        #region Initialization

        public DlgEditVBookmarks()
        {
            InitializeComponent();

            // arrange
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // set items
            lvItems.ItemsSource = _items;
            // Both buttons route to the context menu handlers, so the two routes behave the same.
            btnEdit.Click += (sender, e) => { puEdit_Click(sender, e); };
            btnRemove.Click += (sender, e) => { puRemove_Click(sender, e); };
            
            // get columns

            // title
            GridViewColumn col = ListViewTool.GetColumn(lvItems, "Title");
            // A null result means no column was found under that name, and that column is simply
            // left unbound.
            if (col != null)
            {
                col.DisplayMemberBinding = new System.Windows.Data.Binding("Title");
            }

            // location
            col = ListViewTool.GetColumn(lvItems, "Location");
            if (col != null)
            {
                col.DisplayMemberBinding = new System.Windows.Data.Binding("Location");
            }

            // description
            col = ListViewTool.GetColumn(lvItems, "Description");
            if (col != null)
            {
                col.DisplayMemberBinding = new System.Windows.Data.Binding("Description");
            }
        }

        #endregion

        #region Execute

        public VBookmarkSet Execute(VBookmarkSet items)
        {
            // bad args?
            if (items == null)
            {
                // A null set returns null at once, without showing the dialog.
                return null;
            }

            // get start
            this.Start = items.Start;

            // copy items to internal list
            foreach (VBookmark item in items.List)
            {
                _items.Add(item);
            }

            // set items
            lvItems.ItemsSource = _items;

            // return results
            if (this.ShowDialog() == true)
            {
                // create new set
                VBookmarkSet set = new VBookmarkSet();
                
                // set start
                set.Start = this.Start;

                // set data
                foreach (VBookmark item in _items)
                {
                    set.Add(item);
                }

                // return set
                return set;
            }
            return null;
        }

        #endregion

        #region Start

        /// <summary>
        /// The private setter writes the start text block each time, e.g. Title "Intro" with
        /// Location 90 shows "Intro - 90", and null shows a prompt.
        /// </summary>
        public VBookmark Start
        {
            get
            {
                return _start;
            }
            private set
            {
                _start = value;

                if (_start == null)
                {
                    txtStart.Text = "Please set a start bookmark";
                }
                else
                {
                    txtStart.Text = _start.Title + " - " + _start.Location;
                }
            }
        }

        #endregion

        #region Event Handlers

        private void popup_Opened(object sender, RoutedEventArgs e)
        {
            // Menu items follow the same rule as the buttons: Edit needs exactly one selected row
            // and Remove needs one or more.
            this.puEdit.IsEnabled = (lvItems.SelectedItems.Count == 1);
            this.puRemove.IsEnabled = (lvItems.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Returns a bookmark only when exactly one row is selected; none, several, or a row that
        /// isn't a VBookmark all give null.
        /// </summary>
        private VBookmark GetSelectedParticipant()
        {
            // bad args?
            if (lvItems == null)
            {
                return null;
            }

            // none or multiple selected?
            if (lvItems.SelectedItems == null || lvItems.SelectedItems.Count != 1)
            {
                return null;
            }

            // selected row is a participant?
            return lvItems.SelectedItem as VBookmark;
        }

        private void puEdit_Click(object sender, RoutedEventArgs e)
        {
            // get selected item
            VBookmark item = lvItems.SelectedItem as VBookmark;
            if (item == null)
            {
                return;
            }

            // update description
            string description = new DlgEditVBookmarkDescription() { Owner = this }.Execute(item.Description);
            // A null or empty result counts as no change, so Cancel leaves the description alone,
            // and so does clearing the text on OK.
            if (!string.IsNullOrEmpty(description))
            {
                // set new description
                item.Description = description;

                // update UI row
                int index = _items.IndexOf(item);
                // Removing the object and inserting it again at the same index makes the list view
                // rebuild that row, so the new Description shows.
                _items.RemoveAt(index);
                _items.Insert(index, item);
            }
        }

        private void puRemove_Click(object sender, RoutedEventArgs e)
        {
            // loop through all items
            for (int i = lvItems.Items.Count - 1; i >= 0; --i)
            {
                // found matching item?
                if (lvItems.SelectedItems.Contains(lvItems.Items[i]))
                {
                    _items.RemoveAt(i);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("You are about to remove ALL bookmarks from this program.");
            sb.Append("\r\n");
            sb.Append("This includes the \"Start of Program\" bookmark.");
            sb.Append("\r\n");
            sb.Append("\r\n");
            sb.Append("Do you want to proceed?");

            // Any answer but Yes returns and leaves the start and the list untouched.
            if (MessageBox.Show(sb.ToString(), "Delete ALL Bookmarks", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            // remove all
            this.Start = null;
            _items.Clear();

            // dlg close
            this.DialogResult = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void lvItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Kept in step with the context menu: Edit needs exactly one selected row and Remove
            // needs one or more.
            this.btnEdit.IsEnabled = (lvItems.SelectedItems.Count == 1);
            this.btnRemove.IsEnabled = (lvItems.SelectedItems.Count > 0);
        }

        #endregion
    }
}
