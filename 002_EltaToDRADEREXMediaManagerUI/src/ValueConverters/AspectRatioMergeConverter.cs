/*
 * Multi-binding converter that turns an original aspect ratio and an optional override into a
 * short display string. values[0] is the original and values[1] the override. A missing or
 * non-AspectRatio entry leaves Unknown for the original, and the original for the override.
 */
using System;
using System.Linq;
using System.Windows.Data;


using EltaTo.DRADEREX.ClientTools.Resources;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;


using EltaTo.Media.Generic;


namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
	public class AspectRatioMergeConverter : IMultiValueConverter
	{
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			// Null input gives an empty string, and ConvertBack throws, so the binding is one-way
			// only.
			if (values == null) {
				return "";
			}
			AspectRatio origRatio = AspectRatio.Unknown;
			AspectRatio overrideRatio = origRatio;
			if (values.Count() > 0 && values[0] is AspectRatio) {
				origRatio = (AspectRatio)values[0];
				overrideRatio = origRatio;
			}
			if (values.Count() > 1 && values[1] is AspectRatio) {
				overrideRatio = (AspectRatio)values[1];
			}
			return AspectRatioHelper.ToShortString( origRatio, overrideRatio );
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
