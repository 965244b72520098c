using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using EltaTo.DRADEREX.MediaManager.Core;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	/// <summary>
	/// Turns an ArtMD5 into the cached cover art image of the given size (0,0 = full size), through
	/// ManagerCore.GetVideoCoverArt. Null while the cache has no file; the lists raise ArtMD5 changed
	/// again when the art arrives.
	/// </summary>
	public class ArtMD5ToUriConverter : IValueConverter
	{
		private readonly int _height;
		private readonly int _width;

		public ArtMD5ToUriConverter( int height, int width ) {
			_height = height;
			_width = width;
		}

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			string md5 = value as string;
			if (String.IsNullOrEmpty( md5 )) {
				return null;
			}
			try {
				FileInfo file = ManagerCore.GetInstance().GetVideoCoverArt( md5, _height, _width );
				if (file == null || !file.Exists) {
					return null;
				}
				// OnLoad reads the whole file, so the cache file is not kept open
				BitmapImage image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.UriSource = new Uri( file.FullName );
				image.EndInit();
				return image;
			}
			catch {
				return null;
			}
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
