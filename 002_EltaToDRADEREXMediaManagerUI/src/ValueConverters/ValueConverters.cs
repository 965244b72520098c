/*
 * Two one-way converters turn bound values into display text: one turns a ParticipantKind into its
 * pretty string, and the other turns an int star rating into text. Both return an empty string for
 * null or for a value of another type, so the bound field shows blank instead of failing. Neither
 * can convert back.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;

namespace EltaTo.DRADEREX.MediaManager.UI.ValueConverters
{
    internal class ParticipantKindToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // empty converts to empty string
            if (value == null)
            {
                return "";
            }

            // not a participant?
            if (!(value is EltaTo.Media.Generic.ParticipantKind))
            {
                return "";
            }

            // get participant
            EltaTo.Media.Generic.ParticipantKind kind = (EltaTo.Media.Generic.ParticipantKind)value;

            // return a pretty string
            return EltaTo.Media.Generic.ParticipantKindHelper.ToPrettyString(kind);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so any binding that uses this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }

    public class StarRatingToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // empty converts to empty string
            if (value == null)
            {
                return "";
            }

            // not an int?
            if (!(value is int))
            {
                return "";
            }

            // get value
            int rating = (int)value;

            // zero is 'not rated'
            if (rating == 0)
            {
                // Only zero gets the special text; any other int, negative ones included, shows as
                // its plain number, so 4 shows as "4".
                return "Not Rated";
            }

            // return rating
            return rating.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so any binding that uses this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
