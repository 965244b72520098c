/*
 * Multi-binding converter that turns an original audience rating and an optional override into
 * display text. values[0] is the original and values[1] the override.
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
	public class AudienceRatingMergeConverter : IMultiValueConverter
	{
		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) {
			if (values == null) {
				return "";
			}
			// A missing or non-AudienceRating first value leaves NotRated, and the override then
			// falls back to the original, so an empty array shows NotRated for both.
			AudienceRating origRating = AudienceRating.NotRated;
			AudienceRating overrideRating = origRating;
			if (values.Count() > 0 && values[0] is AudienceRating) {
				origRating = (AudienceRating)values[0];
				overrideRating = origRating;
			}
			if (values.Count() > 1 && values[1] is AudienceRating) {
				overrideRating = (AudienceRating)values[1];
			}
			return AudienceRatingHelper.ToPrettyString( origRating, overrideRating );
		}

		/// <summary>
		/// Only display is supported; converting back always throws.
		/// </summary>
		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture ) {
			throw new NotSupportedException();
		}
	}

}
