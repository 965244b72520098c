/*
 * Shows a modal window for editing a video's season. A text box holds values from 0 to 99.99 with
 * two decimals, three pairs of spin buttons step it, and all of them are enabled only while TV
 * series is checked. Execute sets up the window, shows it, and returns the value on OK or null
 * otherwise.
 */
using System.Windows;
using System.Windows.Data;
using Alvotor.WPF.SpinButton;
using Alvotor.WPF.SpinTextBox;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVSeason.xaml
    /// </summary>
    public partial class DlgEditSeason : Window
    {
        /// <summary>
        /// The text box and all six spin buttons share this instance, so every step obeys the same
        /// limits, and Execute reads the result from it.
        /// </summary>
        readonly DoubleTextBoxFunctionality spinValue;

        public DlgEditSeason()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            spinValue = new DoubleTextBoxFunctionality(txtValue)
                            {DecimalPlaces = 2, IncrementValue = 1, MinValue = 0, MaxValue = 99.99};
            // The pairs step by 1, 0.1 and 0.01, so 2.00 goes to 2.10 with the middle up button.
            new SpinButtonFunctionality(btnUp, SpinDirection.Increase, spinValue);
            new SpinButtonFunctionality(btnDown, SpinDirection.Decrease, spinValue);
            new SpinButtonFunctionality(btnUpTens, SpinDirection.Increase, spinValue) {Increment = 0.1};
            new SpinButtonFunctionality(btnDownTens, SpinDirection.Decrease, spinValue) {Increment = 0.1};
            new SpinButtonFunctionality(btnUpHundreds, SpinDirection.Increase, spinValue) {Increment = 0.01};
            new SpinButtonFunctionality(btnDownHundreds, SpinDirection.Decrease, spinValue) {Increment = 0.01};

            // One binding to optTV.IsChecked drives IsEnabled on every value control, so choosing
            // Movie greys them all out.
            Binding binding = new Binding("IsChecked") { Source = optTV };
            txtValue.SetBinding(IsEnabledProperty, binding);
            btnUp.SetBinding(IsEnabledProperty, binding);
            btnDown.SetBinding(IsEnabledProperty, binding);
            btnUpTens.SetBinding(IsEnabledProperty, binding);
            btnDownTens.SetBinding(IsEnabledProperty, binding);
            btnUpHundreds.SetBinding(IsEnabledProperty, binding);
            btnDownHundreds.SetBinding(IsEnabledProperty, binding);
        }

        /// <summary>
        /// A season of 0 checks Movie and any other value checks TV series.
        /// </summary>
        public double? Execute(double season)
        {
            optMovie.IsChecked = season == 0;
            optTV.IsChecked = season != 0;
            spinValue.Value = season;
            if (ShowDialog() == true)
                return optMovie.IsChecked == true ? 0 : spinValue.Value;
            else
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
    }
}
