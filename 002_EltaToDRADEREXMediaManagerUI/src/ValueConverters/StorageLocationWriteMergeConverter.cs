/*
 * Multi-binding converter that lists which media kinds a storage location accepts for writing,
 * from three flags given in audio, image, video order.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	public class StorageLocationWriteMergeConverter : IMultiValueConverter
	{
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (values == null) {
				return "";
			}
			// Any count other than three, or a value that is not a bool and fails its cast, gives
			// an empty string.
			if (values.Count() != 3) {
				return "";
			}
			try {
				bool writeAudio = (bool)values[0];
				bool writeImage = (bool)values[1];
				bool writeVideo = (bool)values[2];
				StringBuilder sb = new StringBuilder();
				if (writeAudio) {
					sb.Append( "Audio" );
				}
				if (writeImage) {
					// A separator is added only after earlier text: audio false, image true, video
					// true gives Image / Video, and all false gives an empty string.
					if (sb.Length > 0) {
						sb.Append( " / " );
					}
					sb.Append( "Image" );
				}
				if (writeVideo) {
					if (sb.Length > 0) {
						sb.Append( " / " );
					}
					sb.Append( "Video" );
				}
				return sb.ToString();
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
