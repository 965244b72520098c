/*
 * A modal expiry-date picker: Execute seeds the picker, shows the dialog and returns the chosen
 * date on OK or null on cancel.
 */
#pragma warning disable 1591

using System;
using System.Windows;
using Alvotor.WPF.SpinButton;
using EltaTo.DRADEREX.MediaManager.Core;


namespace EltaTo.DRADEREX.MediaManager.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgEditExpires.xaml
	/// </summary>
	public partial class DlgEditExpires : Window
	{
		public DlgEditExpires()
		{
			InitializeComponent();
			WindowStartupLocation = this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
		}

		public DateTime? Execute(DateTime expires)
		{
			// DateTime.MinValue means no expiry is set; the picker then starts at the current
			// date.
			if (DateTime.MinValue.Equals(expires))
			{
				dtpExpires.SelectedDate = DateTime.Now;
			}
			else
			{
				dtpExpires.SelectedDate = expires;
			}

			bool? result = ShowDialog();
			if (result == true)
			{
				// SelectedDate is nullable, so OK can also yield null if the picker was cleared.
				return dtpExpires.SelectedDate;
			}

			return null;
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

		#endregion
	}
}
