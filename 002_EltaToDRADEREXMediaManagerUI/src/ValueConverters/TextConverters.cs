/*
 * One-way converters from bound values to list text: dates, expiry (null for never, so the
 * binding's TargetNullValue shows), multi-line text on one line, 3D and yes/no flags.
 */
using System;
using System.Windows.Data;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	/// <summary>
	/// DateTime as in the edit dialogs; DateTime.MinValue is "Never".
	/// </summary>
	public class DateTimeToStringConverter : IValueConverter
	{
		/// <summary>
		/// Anything that is not a DateTime, null included, shows as empty text. No format provider
		/// is passed, so the slashes in the format become the current culture's date separator.
		/// </summary>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (!(value is DateTime)) {
				return "";
			}
			DateTime date = (DateTime)value;
			if (date == DateTime.MinValue) {
				return "Never";
			}
			return date.ToString( "yyyy/MM/dd HH:mm:ss" );
		}

		/// <summary>
		/// All the converters here are one-way; a two-way binding that writes back throws
		/// NotSupportedException.
		/// </summary>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Expiry date; null when it never expires (DateTime.MinValue).
	/// </summary>
	public class ExpiresToStringConverter : IValueConverter
	{
		/// <summary>
		/// The time of day is dropped. A non-DateTime also yields null, so it shows the same as an
		/// expiry that never comes. Example: 2015-03-09 14:00 gives 2015/03/09 under a culture
		/// whose date separator is a slash.
		/// </summary>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (!(value is DateTime) || (DateTime)value == DateTime.MinValue) {
				return null;
			}
			return ((DateTime)value).ToString( "yyyy/MM/dd" );
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

	public class MultiLineToSingleLineConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			string text = value as string;
			if (text == null) {
				return "";
			}
			// CRLF is replaced first so a Windows line break becomes one space, not two: "a\r\nb"
			// gives "a b". A lone \n or \r then becomes one space each.
			return text.Replace( "\r\n", " " ).Replace( '\n', ' ' ).Replace( '\r', ' ' );
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

	public class ThreeDConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			// Only a boxed true shows "3D"; false, null and other types give empty text.
			return (value is bool && (bool)value) ? "3D" : "";
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

	public class BoolToStringConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			// A non-bool value, null included, gives empty text rather than "No".
			if (!(value is bool)) {
				return "";
			}
			return (bool)value ? "Yes" : "No";
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
