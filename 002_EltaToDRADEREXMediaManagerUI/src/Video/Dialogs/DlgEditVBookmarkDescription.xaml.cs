/*
 * Modal dialog that edits one bookmark's description. Execute puts the given text into the text
 * box, shows the dialog and returns the edited text on OK, or null on Cancel or on closing the
 * window. The buttons only set DialogResult, which closes the window and sets what ShowDialog
 * returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVBookmarkDescription.xaml
    /// </summary>
    public partial class DlgEditVBookmarkDescription : System.Windows.Window
    {
        #region Initialization

        public DlgEditVBookmarkDescription()
        {
            InitializeComponent();

            // arrange
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;    
        }

        #endregion

        #region Execute

        public string Execute(string description)
        {
            // set description
            this.txtDescription.Text = description;

            // return results
            if (this.ShowDialog() == true)
            {
                // On OK an emptied text box comes back as an empty string, not null, so callers
                // must handle both.
                return txtDescription.Text;
            }
            return null;
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion
    }
}
