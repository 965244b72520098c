/*
 * A modal editor for a ReleaseDate built from a spinner-backed year box and month and day lists.
 * Execute seeds the controls, shows the dialog and builds a ReleaseDate from them on OK. The
 * selection handlers rebuild that value on each month or day change and enable OK only when it is
 * valid. List indexes are stored as the month and day values directly, and month index 0 forces
 * day to 0 and disables the day list.
 */
#pragma warning disable 1591

using System.Windows;
using Alvotor.WPF.SpinButton;
using Alvotor.WPF.SpinTextBox;
using EltaTo.DRADEREX.MediaManager.Core;
using System.Windows.Controls;
using EltaTo.Media.Generic;


namespace EltaTo.DRADEREX.MediaManager.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgEditReleaseDate.xaml
	/// </summary>
	public partial class DlgEditReleaseDate : Window
	{
		public DlgEditReleaseDate()
		{
			InitializeComponent();
			WindowStartupLocation = this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

			// The year box accepts whole numbers from 0 to 9999, stepped by 1 with the up and down
			// buttons.
			spinYear = new DoubleTextBoxFunctionality(txtYear);
			spinYear.DecimalPlaces = 0;
			spinYear.IncrementValue = 1;
			spinYear.MinValue = 0;
			spinYear.MaxValue = 9999;
			new SpinButtonFunctionality(btnYearUp, SpinDirection.Increase, spinYear);
			new SpinButtonFunctionality(btnYearDown, SpinDirection.Decrease, spinYear);
		}


		private DoubleTextBoxFunctionality spinYear;

		public ReleaseDate Execute(ReleaseDate releaseDate)
		{
			if (releaseDate != null)
			{
				// Month and Day map straight to list indexes, so Month 3 selects the fourth list
				// entry.
				spinYear.Value = (double)releaseDate.Year;
				lstMonth.SelectedIndex = releaseDate.Month;
				lstDay.SelectedIndex = releaseDate.Day;
			}

			bool? result = ShowDialog();
			if (result == true)
			{
				return GetReleaseDate();
			}

			return null;
		}


		private ReleaseDate GetReleaseDate()
		{
			// Null when the year box holds no value; GetReleaseDate then returns null, and Execute
			// returns null even after OK.
			double? year = spinYear.Value;
			if (year == null)
			{
				return null;
			}
			return new ReleaseDate((int)year.Value, (int)lstMonth.SelectedIndex, (int)lstDay.SelectedIndex);
		}

		#region event handlers
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void lstMonth_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// With month at index 0 the day is reset to 0 and locked.
			lstDay.IsEnabled = lstMonth.SelectedIndex > 0;
			if (lstDay.IsEnabled == false)
			{
				lstDay.SelectedIndex = 0;
			}
			ReleaseDate releaseDate = GetReleaseDate();
			// OK stays disabled while the built date is missing or fails IsValid.
			btnOK.IsEnabled = releaseDate != null && releaseDate.IsValid();
		}

		private void lstDay_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ReleaseDate releaseDate = GetReleaseDate();
			btnOK.IsEnabled = releaseDate != null && releaseDate.IsValid();
		}

		#endregion
	}
}
