/*
 * Multi-binding converter that shows a storage location's free space, with values[0] as its online
 * flag and values[1] as its free byte count. An offline location shows N/A. An online one is
 * scaled to TB, GB, MB or KB with three decimals, with Accurate choosing steps of 1024 or 1000.
 */
using System;
using System.Linq;
using System.Windows.Data;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	public class StorageLocationAvailableMergeConverter : IMultiValueConverter
	{
		private bool _accurate = true;
		public bool Accurate
		{
			get { return _accurate; }
			set { _accurate = value; }
		}
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (values == null) {
				return "";
			}
			// Exactly two values are required; any other count gives an empty string.
			if (values.Count() != 2) {
				return "";
			}
			try {
				bool online = (bool)values[0];
				// A value of another type, such as an unset binding value, fails these casts, and
				// the catch returns an empty string.
				ulong available = (ulong)values[1];
				if (!online) {
					return "N/A";
				}
				ulong factor = 1024;
				if (!Accurate) {
					factor = 1000;
				}
				ulong TB = factor * factor * factor * factor;
				if (available > TB) {
					return String.Format( "{0:0.000} TB", (double)available / (double)TB );
				}
				ulong GB = factor * factor * factor;
				if (available > GB) {
					return String.Format( "{0:0.000} GB", (double)available / (double)GB );
				}
				ulong MB = factor * factor;
				if (available > MB) {
					return String.Format( "{0:0.000} MB", (double)available / (double)MB );
				}
				ulong KB = factor;
				if (available > KB) {
					return String.Format( "{0:0.000} KB", (double)available / (double)KB );
				}
				return available.ToString() + " bytes";
			}
			catch {
				return "";
			}
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
