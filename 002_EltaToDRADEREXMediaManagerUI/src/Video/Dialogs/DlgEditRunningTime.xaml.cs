/*
 * Shows a modal dialog for editing a whole-number running time, with a spin text box set to the
 * range 0 to 999. The constructor ties the up and down buttons to spinValue. Execute fills it with
 * the current value and returns the edited value on OK, or null on cancel.
 */
using System.Windows;
using System.Windows.Controls;
using Alvotor.WPF.SpinButton;
using Alvotor.WPF.SpinTextBox;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    public partial class DlgEditRunningTime
    {
        private DoubleTextBoxFunctionality spinValue;

        public DlgEditRunningTime()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            spinValue = new DoubleTextBoxFunctionality(txtRunningTime)
                {
                    DecimalPlaces = 0,
                    IncrementValue = 1,
                    MinValue = 0,
                    MaxValue = 999,
                };
            // The spin button objects are not kept in any field. Each one is handed spinValue and
            // steps it in its own direction.
            new SpinButtonFunctionality(btnUp, SpinDirection.Increase, spinValue);
            new SpinButtonFunctionality(btnDown, SpinDirection.Decrease, spinValue);
        }

        public int? Execute(int runningTime)
        {
            spinValue.Value = runningTime;
            // ShowDialog returns bool?, and a null result counts as a cancel.
            if (ShowDialog() ?? false)
            {
                var val = spinValue.Value;
                // A null Value comes back as null, the same as a cancel, so a caller cannot tell
                // the two apart.
                return val.HasValue ? (int)val.Value : (int?)null;
            }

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
        #endregion
    }
}
