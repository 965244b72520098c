/*
 * Loads icon images by resource id and caches them in a static dictionary, so repeated requests
 * for one id return the same BitmapImage; the window icon is one fixed id fetched this way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

using EltaTo.DRADEREX.ClientTools.Resources;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;


namespace EltaTo.DRADEREX.MediaManager.UI.Tools
{
	public static class ResourceTool
	{
		public static BitmapImage GetIcon( String id ) {
			String key = id;
			if (images.ContainsKey( key )) {
				return images[key];
			}
			try {
				BitmapImage image = new BitmapImage( EltaTo.DRADEREX.ClientTools.Resources.ResourceTool.GetURI( key ) );
				images.Add( key, image );
				return image;
			}
			catch (Exception e) {
				// A failed load is logged and not cached, so null is returned and the next call
				// for that id tries again.
				Console.WriteLine( "Unable to load Icon (" + e.Message + ")" );
			}
			return null;
		}
		public static BitmapImage GetWindowIcon() {
			return GetIcon( IconIDs.ICON_32_FUSION_1 );
		}

		private static Dictionary<String,BitmapImage> images = new Dictionary<string,BitmapImage>();
	}
}
