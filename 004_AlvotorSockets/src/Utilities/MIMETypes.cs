/*
 * Maps between MIME types and file extensions using two lookup tables filled once in the static
 * constructor. FileExt goes from type to extension, while MIMEType and getMIMEType go from an
 * extension or file name to a type. Lookups lower-case their input because the tables use the
 * default case-sensitive comparer. The tables are not exact inverses: "audio/mpeg" maps to "mp3",
 * but "mp3" maps back to "audio/mp3", and "html", "jpeg" and "mpeg" appear only as extensions.
 */
using System.Collections.Generic;
using System.IO;
using Alvotor.Utilities.Extensions;
using System;

namespace Alvotor.Sockets.Utilities
{
  public static class MIMETypes
  {
    private static IDictionary<string, string> _mimeToExt;
    private static IDictionary<string, string> _extToMime;

    public static string FileExt(string mimeType)
    {
      string s = "";
      if (mimeType != null)
      {
        mimeType = mimeType.ToLower();
        // A miss leaves s null, which becomes "unknown", and a null argument gives "missing". For
        // example, "IMAGE/PNG" gives "png".
        _mimeToExt.TryGetValue(mimeType, out s);

        if (s == null)
          s = "unknown";
      }
      else
        s = "missing";
      return s;
    }
    public static string FileExtWithDot(string mimeType)
    {
      // Prefixes a dot even to "unknown" or "missing".
      return "." + FileExt(mimeType);
    }
    public static string MIMEType(string fileExtension)
    {
      string s = "";
      if (fileExtension != null)
      {
        fileExtension = fileExtension.ToLower();
        // Leading dots are stripped, so ".JPG" and "..jpg" both look up "jpg".
        while (fileExtension.Length > 0 && fileExtension[0] == '.')
          fileExtension = fileExtension.SafeSubstring(1);
        _extToMime.TryGetValue(fileExtension, out s);

        // An unknown extension gives an empty string, not "unknown" as FileExt does.
        if ((s == null) || (s == ""))
          s = "";
      }
      else
        s = "missing";
      return s;
    }
    public static string getMIMEType(FileInfo file)
    {
      string ext = "";
      if (file != null)
      {
        ext = file.Name;
        // Takes the text from the last dot, so "clip.final.MKV" gives ".MKV" and then
        // "video/x-matroska". A null file looks up an empty extension and gives "".
        ext = ext.SafeSubstring(ext.LastIndexOf("."));
      }
      return MIMEType(ext);
    }
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so adding an entry twice makes the type
    /// initializer fail and every member of this class unusable.
    /// </summary>
    static MIMETypes()
    {
      _mimeToExt = new Dictionary<string, string>();
      _extToMime = new Dictionary<string, string>();
      //
      // Media Management Types
      //
      // Images
      _mimeToExt.Add("text/xml", "xml");
      _mimeToExt.Add("text/html", "htm");
      _mimeToExt.Add("text/plain", "txt");
      _mimeToExt.Add("image/gif", "gif");
      _mimeToExt.Add("image/jpeg", "jpg");
      _mimeToExt.Add("image/png", "png");
      _mimeToExt.Add("image/bmp", "bmp");
      _mimeToExt.Add("image/x-folder", "ifolder");
      // Audio
      _mimeToExt.Add("audio/wav", "wav");
      _mimeToExt.Add("audio/mp3", "mp3");
      _mimeToExt.Add("audio/mpeg", "mp3");
      _mimeToExt.Add("audio/mpegurl", "m3u");
      _mimeToExt.Add("audio/x-flac", "flac");
      //  WMA (asf containing audio only)
      _mimeToExt.Add("audio/x-ms-wma", "wma");
      _mimeToExt.Add("audio/x-aac", "aac");
      _mimeToExt.Add("audio/x-folder", "afolder");
      // Video
      // - DVD
      _mimeToExt.Add("video/x-fusion-videocontainer", "dvd");
      _mimeToExt.Add("video/x-iso", "iso");
      _mimeToExt.Add("video/x-udf", "udf");
      // - Standard containers
      _mimeToExt.Add("video/mp4", "mp4");
      _mimeToExt.Add("video/x-matroska", "mkv");
      _mimeToExt.Add("video/x-ms-asf", "asf");
      _mimeToExt.Add("video/x-msvideo", "avi");
      _mimeToExt.Add("video/quicktime", "mov");
      _mimeToExt.Add("video/quicktimeavc", "hdmov");
      _mimeToExt.Add("video/mpeg", "mpg");
      // - DivX indicates AVI with DivX video and MP3 audio
      _mimeToExt.Add("video/divx", "divx");
      // - WMV (asf containing video, possibly with audio)
      _mimeToExt.Add("video/x-ms-wmv", "wmv");

      _mimeToExt.Add("video/x-folder", "vfolder");
      // Misc Files
      _mimeToExt.Add("application/pdf", "pdf");

      // This reverse table is kept by hand, so a new type needs an entry in both tables to work in
      // both directions.
      _extToMime.Add("xml", "text/xml");
      _extToMime.Add("htm", "text/html");
      _extToMime.Add("html", "text/html");
      _extToMime.Add("txt", "text/plain");
      _extToMime.Add("gif", "image/gif");
      _extToMime.Add("jpg", "image/jpeg");
      _extToMime.Add("jpeg", "image/jpeg");
      _extToMime.Add("png", "image/png");
      _extToMime.Add("bmp", "image/bmp");
      _extToMime.Add("ifolder", "image/x-folder");
      // Audio
      _extToMime.Add("wav", "audio/wav");
      _extToMime.Add("mp3", "audio/mp3");
      _extToMime.Add("m3u", "audio/mpegurl");
      _extToMime.Add("flac", "audio/x-flac");
      //  WMA (asf containing audio only)
      _extToMime.Add("wma", "audio/x-ms-wma");
      _extToMime.Add("aac", "audio/x-aac");
      _extToMime.Add("afolder", "audio/x-folder");
      // Video
      _extToMime.Add("dvd", "video/x-fusion-videocontainer");
      _extToMime.Add("iso", "video/x-iso");
      _extToMime.Add("udf", "video/x-udf");
      _extToMime.Add("mp4", "video/mp4");
      _extToMime.Add("mkv", "video/x-matroska");
      _extToMime.Add("asf", "video/x-ms-asf");
      _extToMime.Add("avi", "video/x-msvideo");
      _extToMime.Add("mov", "video/quicktime");
      _extToMime.Add("hdmov", "video/quicktimeavc");
      _extToMime.Add("mpg", "video/mpeg");
      _extToMime.Add("mpeg", "video/mpeg");
      _extToMime.Add("divx", "video/divx");
      _extToMime.Add("wmv", "video/x-ms-wmv");
      _extToMime.Add("vfolder", "video/x-folder");
      // Misc Files
      _extToMime.Add("pdf", "application/pdf");
    }

    public static bool IsDVD(string mimeType)
    {
      if (String.IsNullOrWhiteSpace(mimeType))
        return false;
      // Only "video/x-iso" counts, in any letter case; null or blank text gives false.
      return mimeType.Equals("video/x-iso", StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsBluray(string mimeType)
    {
      if (String.IsNullOrWhiteSpace(mimeType))
        return false;
      // Only "video/x-udf" counts, in any letter case.
      return mimeType.Equals("video/x-udf", StringComparison.OrdinalIgnoreCase);
    }
  }
}
