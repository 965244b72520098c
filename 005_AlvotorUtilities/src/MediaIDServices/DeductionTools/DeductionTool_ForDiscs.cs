// <summary>
// A tool that is responsible for converting the volume label of various media types.
// </summary>

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alvotor.Utilities.Extensions;

namespace Alvotor.Utilities.MediaIDServices.DeductionTools
{
  /// <summary>
  /// This class is responsible for deducing and finding data based on the disc type.
  /// </summary>
  public static class DeductionTool_ForDiscs
  {
    /// <summary>
    /// Finds a disc title and whether or not it is part of a media collection, tries to determine the part number is the label has the format of "PART_[a/b/c][1/2/3][...]".
    /// </summary>
    /// <param name="volumeLabel"></param>
    /// <param name="deducedTitle"></param>
    /// <param name="deducedIsTV"></param>
    /// <param name="deducedPart"></param>
    /// <param name="deducedDisc"></param>
    /// <param name="deducedTVSeason"></param>
    public static void Deduce_FromVolumeLabel(string volumeLabel, out string deducedTitle, out bool deducedIsTV, out int deducedPart, out int deducedDisc, out int deducedTVSeason)
    {
      // Every output gets its default first, so the early return below, and any pass that finds
      // nothing, leaves an empty title, a false TV flag and zero numbers.
      deducedTitle    = "";
      deducedIsTV     = false;
      deducedPart     = 0;
      deducedDisc     = 0;
      deducedTVSeason = 0;
      if (volumeLabel.IsNullOrReallyEmpty())
      {
        return;
      }
      // Inserts a space before each run of capital letters, so glued tokens come apart before the
      // split: "MovieTitleDISC2" becomes "Movie Title DISC2", and "S1D2" becomes "S1 D2". Digits
      // stay attached to the letters before them, which the patterns further down depend on.
      volumeLabel = Regex.Replace(volumeLabel, "([A-Z][A-Z]*)", " $1").Trim();
      char[] splitters = new char[] { ' ', '_', '-', '<', '>', '[', ']' };
      // RemoveEmptyEntries drops the empty pieces that neighbouring separators, such as the "_ "
      // left by the step above, would produce. A List is used because every pass below deletes
      // words in place.
      List<string> words = volumeLabel.Split(splitters, StringSplitOptions.RemoveEmptyEntries).ToList();
      // Ignore the "CS"
      try
      {
        // Each pass walks backwards so RemoveAt only shifts words already visited. A BD or DVD
        // word also takes a following positive number with it. index + 1 is removed before index
        // so that index still points at the marker: "AVATAR BD 2" leaves "AVATAR", and the number
        // is not kept in any output.
        for (int index = (words.Count - 1); index >= 0; index--)
        {
          if (words[index].Equals("CS", StringComparison.OrdinalIgnoreCase))
          {
            words.RemoveAt(index);
          }
          else if (words[index].Equals("BD", StringComparison.OrdinalIgnoreCase))
          {
            if (index < (words.Count - 1))
            {
              int part = 0;
              int.TryParse(words[index + 1], out part);
              if (part > 0)
              {
                words.RemoveAt(index + 1);
              }
            }
            words.RemoveAt(index);
          }
          else if (words[index].Equals("DVD", StringComparison.OrdinalIgnoreCase))
          {
            if (index < (words.Count - 1))
            {
              int part = 0;
              int.TryParse(words[index + 1], out part);
              if (part > 0)
              {
                words.RemoveAt(index + 1);
              }
            }
            words.RemoveAt(index);
          }
          else if (words[index].Equals("AC", StringComparison.OrdinalIgnoreCase))
          {
            words.RemoveAt(index);
          }
        }
      }
      catch
      {
      }
      // Find the TV Flag, if any
      try
      {
        // Any TV, COLLECTION or COMPLETE word, in any case, is removed and sets the TV flag. No
        // later step sets the flag back to false.
        for (int index = (words.Count - 1); index >= 0; index--)
        {
          if (words[index].Equals("TV", StringComparison.OrdinalIgnoreCase))
          {
            words.RemoveAt(index);
            deducedIsTV = true;
          }
          else if (words[index].Equals("COLLECTION", StringComparison.OrdinalIgnoreCase))
          {
            words.RemoveAt(index);
            deducedIsTV = true;
          }
          else if (words[index].Equals("COMPLETE", StringComparison.OrdinalIgnoreCase))
          {
            words.RemoveAt(index);
            deducedIsTV = true;
          }
        }
      }
      catch
      {
      }
      // Find the Disc
      try
      {
        // Starting at Count - 2 guarantees words[index + 1] exists. DISC followed by a positive
        // number removes both words: "LOST_SEASON_2_DISC_1" gives disc 1 and leaves "LOST SEASON
        // 2". TryParse writes 0 on failure, so a DISC word followed by a non-number stays in the
        // list and resets deducedDisc to 0. Because the walk is backwards, the earliest such DISC
        // word decides the value.
        for (int index = (words.Count - 2); index >= 0; index--)
        {
          if (words[index].Equals("DISC", StringComparison.OrdinalIgnoreCase))
          {
            // Get the number from the next index.
            int.TryParse(words[index + 1], out deducedDisc);
            if (deducedDisc > 0)
            {
              // Remove the two items from the list.
              words.RemoveAt(index + 1);
              words.RemoveAt(index);
            }
          }
        }
      }
      catch
      {
      }
      // Find the season
      try
      {
        // Same shape for SEASON, but a positive season also sets the TV flag. Continuing the
        // example, "LOST SEASON 2" becomes "LOST" with season 2.
        for (int index = (words.Count - 2); index >= 0; index--)
        {
          if (words[index].Equals("SEASON", StringComparison.OrdinalIgnoreCase))
          {
            // Get the number from the next index.
            int.TryParse(words[index + 1], out deducedTVSeason);
            if (deducedTVSeason > 0)
            {
              // Set TV flag
              deducedIsTV = true;
              // Remove the two items from the list.
              words.RemoveAt(index + 1);
              words.RemoveAt(index);
            }
          }
        }
      }
      catch
      {
      }
      // Searching for [SEASON][PART][DISC]
      try
      {
        // These patterns are not anchored, so they match anywhere inside a word. The season
        // pattern hits "S01", but also any word that merely contains an S followed by digits, and
        // \d{1,2} takes only the first two digits of "S123".
        const string regexTextSeason = @"[S](?<season>\d{1,2})";
        const string regexTextPart   = @"[P](?<part>\d{1,2})";
        const string regexTextDisc   = @"(?:D|DISC)(?<disc>\d{1,2})";
        //
        // Remove season
        var seasonRegex = new Regex(regexTextSeason, RegexOptions.IgnoreCase);
        // Season words are matched ignoring case and set both the season and the TV flag. A match
        // visited later sits earlier in the label and overwrites deducedTVSeason.
        for (int index = (words.Count - 1); index >= 0; index--)
        {
          var match = seasonRegex.Match(words[index]);
          if (match.Success)
          {
            deducedIsTV     = true;
            deducedTVSeason = match.Result("${season}").ToIntDef(0);
            words.RemoveAt(index);
          }
        }
        // Remove part number
        var partRegex = new Regex(regexTextPart, RegexOptions.None);
        // The part pattern is built with RegexOptions.None, so only a capital P counts: "P2" sets
        // the part and the TV flag, while "p2" stays in the title.
        for (int index = (words.Count - 1); index >= 0; index--)
        {
          var match = partRegex.Match(words[index]);
          if (match.Success)
          {
            deducedIsTV = true;
            deducedPart = match.Result("${part}").ToIntDef(0);
            words.RemoveAt(index);
          }
        }
        // Remove disc number
        var discRegex = new Regex(regexTextDisc, RegexOptions.IgnoreCase);
        // Disc words such as "D2" or "DISC3" match in any case and set only deducedDisc, not the
        // TV flag. The captured digits go through ToIntDef(0), as they do for season and part.
        for (int index = (words.Count - 1); index >= 0; index--)
        {
          var match = discRegex.Match(words[index]);
          if (match.Success)
          {
            deducedDisc = match.Result("${disc}").ToIntDef(0);
            words.RemoveAt(index);
          }
        }
        //
        // Remove combined senario
        if (deducedIsTV || deducedTVSeason > 0 || deducedPart > 0 || deducedDisc > 0)
        {
          // These combined loops run only once a TV flag, season, part or disc has already been
          // found. Each one concatenates two or three of the patterns and removes any word that
          // matches. None of them stores a season or part; the season-and-part pair only sets the
          // TV flag.
          var regex4 = new Regex(regexTextSeason + regexTextPart, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex4.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              words.RemoveAt(index);
            }
          }
          var regex5 = new Regex(regexTextPart + regexTextSeason, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex5.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              words.RemoveAt(index);
            }
          }
          //
          var regex6 = new Regex(regexTextSeason + regexTextDisc, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex6.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          var regex7 = new Regex(regexTextDisc + regexTextSeason, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex7.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          //
          var regex8 = new Regex(regexTextPart + regexTextDisc, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex8.Match(words[index]);
            if (match.Success)
            {
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          var regex9 = new Regex(regexTextDisc + regexTextPart, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex9.Match(words[index]);
            if (match.Success)
            {
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          //
          var regex10 = new Regex(regexTextSeason + regexTextPart + regexTextDisc, RegexOptions.IgnoreCase);
          // regex10 to regex15 try all six orders of season, part and disc, each reading back only
          // the disc group.
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex10.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          var regex11 = new Regex(regexTextSeason + regexTextDisc + regexTextPart, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex11.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          //
          var regex12 = new Regex(regexTextPart + regexTextSeason + regexTextDisc, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex12.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          var regex13 = new Regex(regexTextPart + regexTextDisc + regexTextSeason, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex13.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          //
          var regex14 = new Regex(regexTextDisc + regexTextSeason + regexTextPart, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex14.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
          // This is the last of the six orders. After it, the surviving words are joined with
          // single spaces into deducedTitle, so "STAR_WARS_DISC_1" ends as title "STAR WARS" with
          // disc 1. An exception inside any try block ends only that block, and the title is still
          // built from whatever words remain.
          var regex15 = new Regex(regexTextDisc + regexTextPart + regexTextSeason, RegexOptions.IgnoreCase);
          for (int index = (words.Count - 1); index >= 0; index--)
          {
            var match = regex15.Match(words[index]);
            if (match.Success)
            {
              deducedIsTV = true;
              deducedDisc = match.Result("${disc}").ToIntDef(0);
              words.RemoveAt(index);
            }
          }
        }
      }
      catch
      {
      }
      // All done
      deducedTitle = string.Join(" ", words);
    }
  }
}
