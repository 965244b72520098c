/*
 * Converts MoviesInSeriesPresentation values to and from text and integers, using Unknown as the
 * fallback.
 */
using System;
using Alvotor.Utilities.Extensions;

namespace EltaTo.Media.Video
{
  public static class MoviesInSeriesPresentationHelper
  {
    // ============================================
    // Parse
    public static MoviesInSeriesPresentation Parse(String presentation)
    {
      // Unmatched text is handled by the TryParse extension with Unknown as the default and true
      // as the last flag.
      return presentation.TryParse<MoviesInSeriesPresentation>(MoviesInSeriesPresentation.Unknown, true);
    }
    public static MoviesInSeriesPresentation Parse(int presentation)
    {
      // Integers not declared in the enum become Unknown.
      if (Enum.IsDefined(typeof(MoviesInSeriesPresentation), presentation))
        return (MoviesInSeriesPresentation)presentation;
      else
        return MoviesInSeriesPresentation.Unknown;
    }

    // ============================================
    // ToInt
    public static int ToInteger(MoviesInSeriesPresentation presentation)
    {
      return (int)presentation;
    }

    // ============================================
    // ToString
    public static new String ToString(MoviesInSeriesPresentation presentation)
    {
      // Enum.GetName returns null for an undeclared value.
      string value = Enum.GetName(typeof(MoviesInSeriesPresentation), presentation);
      return value;
    }
  }
}
