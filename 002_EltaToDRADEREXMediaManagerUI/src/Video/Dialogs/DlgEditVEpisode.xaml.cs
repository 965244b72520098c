/*
 * Modal dialog that edits an episode number as a decimal. The text box is wrapped in a spin object
 * limited to two decimals from 0.00 to 99.99. Three pairs of repeat buttons all drive that one
 * spin object, in steps of the whole number, 0.1 and 0.01. Execute writes the starting value into
 * the spin object and returns its value on OK, or null otherwise. The spin object must already
 * exist when Execute runs, so it is built in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Alvotor.WPF.SpinButton;
using Alvotor.WPF.SpinTextBox;

using EltaTo.Media.Generic;


namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVEpisode.xaml
    /// </summary>
    public partial class DlgEditEpisode : System.Windows.Window
    {
        #region Members

        // spin control
        private DoubleTextBoxFunctionality spinValue = null;

        #endregion

        #region Initialization

        public DlgEditEpisode()
        {
            InitializeComponent();

            // arrange
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // init spin control
            spinValue = new DoubleTextBoxFunctionality(txtValue);
            // Two decimals match the finest step, the 0.01 step of the last button pair.
            spinValue.DecimalPlaces = 2;
            spinValue.IncrementValue = 1;
            spinValue.MinValue = 0.00;
            spinValue.MaxValue = 99.99;

            // add range 'spin' logic
            SpinButtonFunctionality sp1 = new SpinButtonFunctionality(btnUp, SpinDirection.Increase, spinValue);
            // Every pair is bound to the same spinValue, so all six buttons change one number,
            // e.g. 4.25 goes to 4.35 on the middle up arrow and to 4.26 on the right one.
            SpinButtonFunctionality sp2 = new SpinButtonFunctionality(btnDown, SpinDirection.Decrease, spinValue);

            // add fractional 'spin' logic
            SpinButtonFunctionality sp3 = new SpinButtonFunctionality(btnUpTens, SpinDirection.Increase, spinValue);
            sp3.Increment = 0.1;
            SpinButtonFunctionality sp4 = new SpinButtonFunctionality(btnDownTens, SpinDirection.Decrease, spinValue);
            sp4.Increment = 0.1;

            // add fractional 'spin' logic
            SpinButtonFunctionality sp5 = new SpinButtonFunctionality(btnUpHundreds, SpinDirection.Increase, spinValue);
            sp5.Increment = 0.01;
            SpinButtonFunctionality sp6 = new SpinButtonFunctionality(btnDownHundreds, SpinDirection.Decrease, spinValue);
            sp6.Increment = 0.01;
        }

        #endregion

        #region Execute

        /// <summary>
        /// The nullable return tells Cancel apart from a real episode of 0.
        /// </summary>
        public double? Execute(double episode)
        {
            // set episode
            this.spinValue.Value = episode;

            // return results
            if (this.ShowDialog() == true)
            {
                return spinValue.Value;
            }

            return null;
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        #endregion
    }
}
