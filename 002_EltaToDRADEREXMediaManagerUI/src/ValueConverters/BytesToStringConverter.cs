/*
 * Formats a ulong byte count as text in TB, GB, MB or KB with three decimals, or as plain bytes;
 * any other value, including null, becomes an empty string.
 */
using System;
using System.Windows.Data;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	public class BytesToStringConverter : IValueConverter
	{
		private bool _accurate = true;
		public bool Accurate
		{
			get { return _accurate; }
			set { _accurate = value; }
		}

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (value == null) {
				return "";
			}
			if (value is ulong) {
				ulong size = (ulong)value;
				ulong factor = 1024;
				// Accurate selects binary steps of 1024, and false selects decimal steps of 1000.
				if (!Accurate) {
					factor = 1000;
				}
				ulong TB = factor * factor * factor * factor;
				// Each test is strictly greater, so 1024 bytes in binary mode prints as 1024
				// bytes, while 1536 prints as 1.500 KB.
				if (size > TB) {
					return String.Format( "{0:0.000} TB", (double)size / (double)TB );
				}
				ulong GB = factor * factor * factor;
				if (size > GB) {
					return String.Format( "{0:0.000} GB", (double)size / (double)GB );
				}
				ulong MB = factor * factor;
				if (size > MB) {
					return String.Format( "{0:0.000} MB", (double)size / (double)MB );
				}
				ulong KB = factor;
				if (size > KB) {
					return String.Format( "{0:0.000} KB", (double)size / (double)KB );
				}
				return size.ToString() + " bytes";
			}
			return "";
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
