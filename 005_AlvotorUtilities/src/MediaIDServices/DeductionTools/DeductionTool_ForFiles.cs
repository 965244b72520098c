using System;
using System.Text.RegularExpressions;
using Alvotor.Utilities.Extensions;

namespace Alvotor.Utilities.MediaIDServices.DeductionTools
{
  /// <summary>
  /// This class is responsible for deducing and finding data based on file names.
  /// </summary>
  public static class DeductionTool_ForFiles
  {
    /// <summary>
    /// Removed common separator in file names like concats, dots, and underscores.
    /// </summary>
    /// <param name="rawTitle"></param>
    private static string CleanTitle(string rawTitle)
    {
      // I only want one space between words.
      string cleanedTitle = Regex.Replace(rawTitle.Replace(".", " ").Replace("_", " "), @"\s+", " ");
      cleanedTitle = cleanedTitle.Trim();
      return cleanedTitle;
    }
    /// <summary>
    /// Deduces title, year, and maybe TV information from a media file name.
    /// For example: "Movie Name (2012)[540p]" -- year, or
    /// For example "TV Show [s01e02]" -- season, episode 
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="deducedTitle"></param>
    /// <param name="deducedMovieYear"></param>
    /// <param name="deducedIsTV"></param>
    /// <param name="deducedTVSeason"></param>
    /// <param name="deducedTVEpisode_First"></param>
    /// <param name="deducedTVEpisode_Last"></param>
    public static void Deduce_FromFileName(string fileName, out string deducedTitle, out bool deducedIsTV, out int deducedMovieYear, out int deducedTVSeason, out int deducedTVEpisode_First, out int deducedTVEpisode_Last)
    {
      deducedTitle             = "";
      deducedIsTV              = false;
      deducedMovieYear         = 0;
      deducedTVSeason          = 0;
      deducedTVEpisode_First   = 0;
      deducedTVEpisode_Last    = 0;
      if (fileName.IsNullOrReallyEmpty())
      {
        return;
      }
      // Handle movie information
      string regexMovieYearText = @"\((?<year>\d{4})\)";
      // Handle TV information
      string regexTVSeasonText    = @"[sS](?<season>\d{1,2})";
      string regexTVEpisodeText   = @"[eE](?<episode_first>\d{1,3})(\-(?<episode_last>\d{1,3}))?";
      //
      var regexTV = new Regex(regexTVSeasonText + regexTVEpisodeText, RegexOptions.None);
      Match matchTV = regexTV.Match(fileName);
      if (matchTV.Success)
      {
        deducedTitle             = CleanTitle(fileName.Substring(0, matchTV.Index));
        deducedIsTV              = true;
        deducedTVSeason          = regexTV.Match(fileName).Result("${season}").ToIntDef(0);
        deducedTVEpisode_First   = regexTV.Match(fileName).Result("${episode_first}").ToIntDef(0);
        deducedTVEpisode_Last    = regexTV.Match(fileName).Result("${episode_last}").ToIntDef(0);
        if (deducedTVEpisode_Last <= 0)
        {
          deducedTVEpisode_Last = deducedTVEpisode_First;
        }
        return;
      }
      var regexMovie = new Regex(regexMovieYearText, RegexOptions.None);
      Match matchMovie = regexMovie.Match(fileName);
      if (matchMovie.Success)
      {
        deducedTitle             = CleanTitle(fileName.Substring(0, matchMovie.Index));
        deducedIsTV              = false;
        deducedMovieYear         = Convert.ToInt32(matchMovie.Groups[1].Value);
        return;
      }
      deducedTitle = CleanTitle(fileName);
      deducedIsTV  = false;
    }
  }
}
