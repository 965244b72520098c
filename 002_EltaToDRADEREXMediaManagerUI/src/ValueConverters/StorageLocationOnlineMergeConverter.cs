/*
 * Builds a storage location's status text from two bound values, a bool Online flag and then an
 * error string. Example: [false, "disk gone"] gives "Offline (disk gone)" and [false, null] gives
 * "Offline". A wrong count or a non-bool flag gives empty text.
 */
using System;
using System.Linq;
using System.Windows.Data;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	/// <summary>
	/// Merges Online and LastKnownError of a storage location into its status text.
	/// </summary>
	public class StorageLocationOnlineMergeConverter : IMultiValueConverter
	{
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (values == null || values.Count() != 2 || !(values[0] is bool)) {
				return "";
			}
			if ((bool)values[0]) {
				return "Online";
			}
			string error = values[1] as string;
			if (String.IsNullOrWhiteSpace( error )) {
				return "Offline";
			}
			return "Offline (" + error + ")";
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
