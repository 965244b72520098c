/*
 * An expiry editor with an on/off checkbox. Execute returns the picked date when checked,
 * DateTime.MinValue when unchecked, and null on cancel, so callers can tell "no expiry" apart from
 * "cancelled".
 */
#pragma warning disable 1591

using System;
using System.Windows;
using System.Windows.Data;
using Alvotor.WPF.SpinButton;
using EltaTo.DRADEREX.MediaManager.Core;


namespace EltaTo.DRADEREX.MediaManager.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for DlgEditExpiresEx.xaml
	/// </summary>
	public partial class DlgEditExpiresEx : Window
	{
		public DlgEditExpiresEx()
		{
			InitializeComponent();
			WindowStartupLocation = this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

			// Binding the picker's IsEnabled to the checkbox's IsChecked greys it out while expiry
			// is off, with no event handler needed.
			Binding binding = new Binding("IsChecked");
			binding.Source = cbxExpires;
			dtpExpires.SetBinding(UIElement.IsEnabledProperty, binding);
		}

		public DateTime? Execute(DateTime expires)
		{
			if (DateTime.MinValue.Equals(expires))
			{
				cbxExpires.IsChecked = false;
				// The picker still gets today's date so it holds a value if the box is later
				// checked.
				dtpExpires.SelectedDate = DateTime.Now;
			}
			else
			{
				cbxExpires.IsChecked = true;
				dtpExpires.SelectedDate = expires;
			}

			bool? result = ShowDialog();
			if (result == true)
			{
				if (cbxExpires.IsChecked == true)
				{
					return dtpExpires.SelectedDate;
				}
				// MinValue is the same "no expiry" marker that Execute accepts as input.
				return DateTime.MinValue;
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
