/*
 * Lets the user pick one participant in a drop-down and returns that Participant on OK, or null
 * when the window is cancelled or closed.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgVParticipantDelete.xaml
    /// </summary>
    public partial class DlgVParticipantDelete : Window
    {
        public DlgVParticipantDelete()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The returned object is the element of items that was selected, so the caller can find it
        /// in its own collection.
        /// </summary>
        public Participant Execute(ObservableCollection<Participant> items)
        {
            lstOldName.ItemsSource = items;
            if (ShowDialog() == true)
                return (Participant)lstOldName.SelectedItem;
            return null;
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
        /// OK starts disabled in the XAML and is enabled only from this handler.
        /// </summary>
        private void lstOldName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = lstOldName.SelectedIndex > 0;
        }
    }
}
