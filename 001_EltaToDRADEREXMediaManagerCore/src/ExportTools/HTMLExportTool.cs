using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using EltaTo.Media.Video;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.Core.ExportTools
{
  public static class HTMLExportTool
  {

    /// <summary>
    /// Turns null or empty text into a non-breaking space so bordered cells still draw, and
    /// HTML-encodes anything else, e.g. "Tom &amp; Jerry" becomes "Tom &amp;amp; Jerry".
    /// </summary>
    private static string Clean(string str)
    {
      if (string.IsNullOrEmpty(str)) {
        return "&nbsp;";
      } else {
        return WebUtility.HtmlEncode(str);
      }
    }

    /// <summary>
    /// The Title header spans four columns to line up with the four-column title cell in each
    /// series row.
    /// </summary>
    private static string VSeries_List_TableHeader()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<TR>\r\n");
      sb.Append("<TH>Art</TH>\r\n");
      sb.Append("<TH colspan=\"4\">Title</TH>\r\n");
      sb.Append("<TH>Run Time</TH>\r\n");
      sb.Append("<TH>Rel. Date</TH>\r\n");
      sb.Append("<TH>Rating</TH>\r\n");
      sb.Append("<TH>Aspect</TH>\r\n");
      sb.Append("<TH>Seasons</TH>\r\n");
      sb.Append("<TH>Episodes</TH>\r\n");
      sb.Append("</TR>\r\n");
      return sb.ToString();
    }

    /// <summary>
    /// A null list throws at series.Count. An empty list gives a table with no rows at all, not
    /// even a header, because headers are only emitted inside the loop.
    /// </summary>
    public static string VSeries_List(string targetFolder, List<VSeries> series)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<HTML><HEAD><TITLE>Movie &amp; TV Series</TITLE><HEAD><BODY>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"+2\">Movie &amp; TV Series</FONT><FONT face=\"Arial\"> (" + series.Count + " video series)</FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\">\r\n");
      sb.Append("<TABLE border=\"1\">\r\n");
      // k counts items written so far; a header goes before items 0, 10, 20 and so on, so 25
      // series get three header rows.
      int k = 0;
      foreach (var s in series) {
        if (k % 10 == 0) { sb.Append(VSeries_List_TableHeader()); }
        sb.Append("<TR>\r\n");
        // The thumbnail path is targetFolder, a backslash, ArtMD5 and "_57x40.jpg", e.g. "C:\out"
        // and "ab12" give "C:\out\ab12_57x40.jpg". It is encoded for the attribute, and rowspan 2
        // keeps the image beside both rows.
        sb.Append("<TD valign=\"top\" rowspan=\"2\"><img src=\"" + WebUtility.HtmlEncode(targetFolder + "\\" + s.ArtMD5 + "_57x40.jpg") + "\" width=\"40\" height=\"57\" /></TD>\r\n");
        sb.Append("<TD valign=\"top\" colspan=\"4\">" + Clean(s.TitleDisplay) + "</TD>\r\n");
        // A null value converts to an empty string, which Clean shows as a blank cell. The " min"
        // suffix sits outside Clean and is appended either way.
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.RunningTime)) + " min</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.ReleaseDate)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.AudienceRating)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.VideoAspectRatio)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.SeasonsAsString)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(s.Aggregate.EpisodeCount)) + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        sb.Append("<TR>\r\n");

        // The second row gives the description the full table width under the title and data
        // cells.
        sb.Append("<TD valign=\"top\" colspan=\"10\">" + Clean(s.Description) + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        k++;
      }
      sb.Append("</TABLE></FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"-1\">\r\n");
      // DateTime.Now is formatted as local time, and "tt" uses the current culture's AM/PM
      // designator.
      sb.Append("Last updated: " + DateTime.Now.ToString("yyyy/MM/dd") + " at " + DateTime.Now.ToString("h:mm tt") + "<BR>\r\n");
      sb.Append(Copyright.Html() + "<P>\r\n");
      sb.Append("</FONT>\r\n");
      sb.Append("</BODY></HTML>\r\n");
      return sb.ToString();
    }


    /// <summary>
    /// Replaces the series Seasons and Episodes columns with Kind, Disc and Programs.
    /// </summary>
    private static string VMedium_List_TableHeader()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<TR>\r\n");
      sb.Append("<TH>Art</TH>\r\n");
      sb.Append("<TH colspan=\"4\">Title</TH>\r\n");
      sb.Append("<TH>Run Time</TH>\r\n");
      sb.Append("<TH>Rel. Date</TH>\r\n");
      sb.Append("<TH>Rating</TH>\r\n");
      sb.Append("<TH>Aspect</TH>\r\n");
      sb.Append("<TH>Kind</TH>\r\n");
      sb.Append("<TH>Disc</TH>\r\n");
      sb.Append("<TH>Programs</TH>\r\n");
      sb.Append("</TR>\r\n");
      return sb.ToString();
    }

    /// <summary>
    /// Follows the same layout and paging as VSeries_List, but fills rows from each medium's own
    /// Kind, DiscNSC and program count.
    /// </summary>
    public static string VMedium_List(string targetFolder, List<VMedium> mediums)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<HTML><HEAD><TITLE>Movie &amp; TV Meidums</TITLE><HEAD><BODY>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"+2\">Movie &amp; TV Mediums</FONT><FONT face=\"Arial\"> (" + mediums.Count + " video mediums)</FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\">\r\n");
      sb.Append("<TABLE border=\"1\">\r\n");
      int k = 0;
      foreach (var m in mediums) {
        if (k % 10 == 0) { sb.Append(VMedium_List_TableHeader()); }
        sb.Append("<TR>\r\n");
        sb.Append("<TD valign=\"top\" rowspan=\"2\"><img src=\"" + WebUtility.HtmlEncode(targetFolder + "\\" + m.ArtMD5 + "_57x40.jpg") + "\" width=\"40\" height=\"57\" /></TD>\r\n");
        sb.Append("<TD valign=\"top\" colspan=\"4\">" + Clean(m.TitleDisplay) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Aggregate.RunningTime)) + " min</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Aggregate.ReleaseDate)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Aggregate.AudienceRating)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Aggregate.VideoAspectRatio)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Kind)) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(m.DiscNSC) + "</TD>\r\n");
        // Programs must be non-null for every medium, or building the row throws.
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(m.Programs.Count)) + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        sb.Append("<TR>\r\n");

        // Clean("") always yields a non-breaking space, so this second row is an empty placeholder
        // that keeps the two-row layout matching the rowspan of the art cell.
        sb.Append("<TD valign=\"top\" colspan=\"11\">" + Clean("") + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        k++;
      }
      sb.Append("</TABLE></FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"-1\">\r\n");
      sb.Append("Last updated: " + DateTime.Now.ToString("yyyy/MM/dd") + " at " + DateTime.Now.ToString("h:mm tt") + "<BR>\r\n");
      sb.Append(Copyright.Html() + "<P>\r\n");
      sb.Append("</FONT>\r\n");
      sb.Append("</BODY></HTML>\r\n");
      return sb.ToString();
    }


    /// <summary>
    /// Adds a Cut Name column and single Season and Episode columns, because each row describes one
    /// program.
    /// </summary>
    private static string VProgram_List_TableHeader()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<TR>\r\n");
      sb.Append("<TH>Art</TH>\r\n");
      sb.Append("<TH colspan=\"4\">Title</TH>\r\n");
      sb.Append("<TH>Cut Name</TH>\r\n");
      sb.Append("<TH>Run Time</TH>\r\n");
      sb.Append("<TH>Rel. Date</TH>\r\n");
      sb.Append("<TH>Rating</TH>\r\n");
      sb.Append("<TH>Aspect</TH>\r\n");
      sb.Append("<TH>Season</TH>\r\n");
      sb.Append("<TH>Episode</TH>\r\n");
      sb.Append("</TR>\r\n");
      return sb.ToString();
    }


    /// <summary>
    /// Reads each program's own fields rather than an Aggregate. Rating and aspect cells can show a
    /// second value in parentheses.
    /// </summary>
    public static string VProgram_List(string targetFolder, List<VProgram> prog)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<HTML><HEAD><TITLE>Movie &amp; TV Program</TITLE><HEAD><BODY>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"+2\">Movie &amp; TV Program</FONT><FONT face=\"Arial\"> (" + prog.Count + " video series)</FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\">\r\n");
      sb.Append("<TABLE border=\"1\">\r\n");
      int k = 0;
      foreach (var p in prog) {
        if (k % 10 == 0) { sb.Append(VProgram_List_TableHeader()); }
        sb.Append("<TR>\r\n");
        sb.Append("<TD valign=\"top\" rowspan=\"2\"><img src=\"" + WebUtility.HtmlEncode(targetFolder + "\\" + p.ArtMD5 + "_57x40.jpg") + "\" width=\"40\" height=\"57\" /></TD>\r\n");
        sb.Append("<TD valign=\"top\" colspan=\"4\">" + Clean(p.TitleDisplay) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(p.TitleCutName) + "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(p.RunningTime)) + " min</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(p.ReleaseDate)) + "</TD>\r\n");
        // The rating cell shows the pretty form of AudienceRating. When AudienceRatingUser
        // differs, its pretty form is appended in parentheses, e.g. "X (Y)".
        string aud = AudienceRatingHelper.ToPrettyString(p.AudienceRating);
        if (p.AudienceRating != p.AudienceRatingUser) { aud = aud + " (" + AudienceRatingHelper.ToPrettyString(p.AudienceRatingUser) + ")"; }
        sb.Append("<TD valign=\"top\" >" + Clean(aud) + "</TD>\r\n");
        // The aspect cell works the same way: the short form of VideoAspectRatio, followed by
        // DiscAspectRatio in parentheses only when the two differ.
        string asp = AspectRatioHelper.ToShortString(p.VideoAspectRatio);
        if (p.VideoAspectRatio != p.DiscAspectRatio) { asp = asp + " (" + AspectRatioHelper.ToShortString(p.DiscAspectRatio) + ")"; }
        sb.Append("<TD valign=\"top\" >" + Clean(asp) + "</TD>\r\n");
        // Season and Episode go through Convert.ToString, so a null value ends up as a blank cell.
        sb.Append("<TD valign=\"top\" >" + Clean( Convert.ToString(p.Season))+ "</TD>\r\n");
        sb.Append("<TD valign=\"top\" >" + Clean(Convert.ToString(p.Episode)) + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        sb.Append("<TR>\r\n");
        // The plot summary fills the full-width second row.
        sb.Append("<TD valign=\"top\" colspan=\"11\">" + Clean(p.PlotSummary) + "</TD>\r\n");
        sb.Append("</TR>\r\n");
        k++;
      }
      sb.Append("</TABLE></FONT><P>\r\n");
      sb.Append("<FONT face=\"Arial\" size=\"-1\">\r\n");
      sb.Append("Last updated: " + DateTime.Now.ToString("yyyy/MM/dd") + " at " + DateTime.Now.ToString("h:mm tt") + "<BR>\r\n");
      sb.Append(Copyright.Html() + "<P>\r\n");
      sb.Append("</FONT>\r\n");
      sb.Append("</BODY></HTML>\r\n");
      return sb.ToString();
    }
  }
}
