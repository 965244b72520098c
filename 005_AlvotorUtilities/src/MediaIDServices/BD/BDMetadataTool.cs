using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Alvotor.Utilities.MediaIDServices.BD
{
  /// <summary>
  /// Allows getting meta-data from a BDMV disc.
  /// </summary>
  public static class BDMetadataTool
  {
    /// <summary>
    /// Tries to return the standard location of the XML file for the english language.
    /// </summary>
    /// <param name="driveLetter"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">driveLetter.</exception>
    private static FileInfo StandardLocation(string driveLetter)
    {
      if (string.IsNullOrEmpty(driveLetter))
      {
        throw new ArgumentNullException("driveLetter");
      }
      StringBuilder builder = new StringBuilder();
      builder.Append(driveLetter.Substring(0, 1));
      builder.Append(@":\BDMV\META\DL\bdmt_eng.xml");
      FileInfo file = new FileInfo(builder.ToString());
      return file;
    }
    /// <summary>
    /// Loads and XML document.
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">file.</exception>
    /// <exception cref="System.ArgumentNullException">File not found.</exception>
    private static XmlDocument GetXML(FileInfo file)
    {
      if (file == null)
      {
        throw new ArgumentNullException("file");
      }
      if (!file.Exists)
      {
        throw new ArgumentNullException("File not found");
      }
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(file.FullName);
      return doc;
    }
    /// <summary>
    /// Gets the title from the xml document.
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">doc</exception>
    /// <exception cref="System.Exception">Root tag (disclib) missing
    /// or
    /// First element missing
    /// or
    /// First element (di:discinfo) missing
    /// or
    /// Title element missing
    /// or
    /// Name element missing
    /// or
    /// Name interior missing
    /// or
    /// Name is not text</exception>
    private static string GetTitle(XmlDocument doc)
    {
      if (doc == null)
      {
        throw new ArgumentNullException("doc");
      }
      // <disclib>
      XmlElement root = doc.DocumentElement;
      if (!root.Name.Equals("disclib"))
      {
        throw new Exception("Root tag (disclib) missing");
      }
      // <di:discinfo>
      XmlNode discinfo = root.FirstChild;
      if (discinfo == null)
      {
        throw new Exception("First element missing");
      }
      if (!discinfo.Name.Equals("di:discinfo"))
      {
        throw new Exception("First element (di:discinfo) missing");
      }
      XmlNamespaceManager manager = new XmlNamespaceManager(discinfo.OwnerDocument.NameTable);
      manager.AddNamespace("di", discinfo.NamespaceURI);
      // <di:title>
      XmlNode title = discinfo.SelectSingleNode("di:title", manager);
      if (title == null)
      {
        throw new Exception("Title element missing");
      }
      // <di:name>
      title = title.SelectSingleNode("di:name", manager);
      if (title == null)
      {
        throw new Exception("Name element missing");
      }
      XmlNode text = title.FirstChild;
      if (text == null)
      {
        throw new Exception("Name interior missing");
      }
      if (text.NodeType != XmlNodeType.Text)
      {
        throw new Exception("Name is not text");
      }
      return text.Value;
    }
    /// <summary>
    /// Gets the thumbnail from the xml document.
    /// </summary>
    /// <param name="doc"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">doc</exception>
    /// <exception cref="System.Exception">Root tag (disclib) missing
    /// or
    /// First element missing
    /// or
    /// First element (di:discinfo) missing
    /// or
    /// Description element missing</exception>
    private static string GetThumbnail(XmlDocument doc)
    {
      if (doc == null)
      {
        throw new ArgumentNullException("doc");
      }
      // <disclib>
      XmlElement root = doc.DocumentElement;
      if (!root.Name.Equals("disclib"))
      {
        throw new Exception("Root tag (disclib) missing");
      }
      // <di:discinfo>
      XmlNode discinfo = root.FirstChild;
      if (discinfo == null)
      {
        throw new Exception("First element missing");
      }
      if (!discinfo.Name.Equals("di:discinfo"))
      {
        throw new Exception("First element (di:discinfo) missing");
      }

      XmlNamespaceManager manager = new XmlNamespaceManager(discinfo.OwnerDocument.NameTable);
      manager.AddNamespace("di", discinfo.NamespaceURI);
      // <di:description>
      XmlNode description = discinfo.SelectSingleNode("di:description", manager);
      if (description == null)
      {
        throw new Exception("Description element missing");
      }
      // <di:thumbnail>
      string href = "";
      int selectedWidth = 0;
      int selectedHeight = 0;
      XmlNodeList thumbnailNodes = description.SelectNodes("di:thumbnail", manager);
      foreach (XmlNode thumbnail in thumbnailNodes)
      {
        if (thumbnail.Attributes.Count <= 0)
        {
          continue;
        }
        try
        {
          string value = thumbnail.Attributes["href"].Value;
          // Take the first href found, then pick the largest one.
          if (string.IsNullOrEmpty(href) && selectedWidth == 0 && selectedHeight == 0)
          {
            href = value;
          }
          string sizeValue = thumbnail.Attributes["size"].Value;
          int i = sizeValue.IndexOf('x');
          if (i > 0)
          {
            int currentWidth = 0;
            int.TryParse(sizeValue.Substring(0, i), out currentWidth);
            int currentHeight = 0;
            int.TryParse(sizeValue.Substring(i + 1, sizeValue.Length - i - 1), out currentHeight);
            if ((currentWidth > selectedWidth) && (currentHeight > selectedHeight))
            {
              selectedWidth = currentWidth;
              selectedHeight = currentHeight;
              href = value;
            }
          }
        }
        catch
        {
          continue;
        }
      }
      return href;
    }
    /// <summary>
    /// Returns the disc tite.
    /// </summary>
    /// <param name="driveLetter"></param>
    /// <returns></returns>
    /// <exception cref="System.Exception">
    /// Root tag (disclib) missing 
    /// or
    /// First element missing
    /// or
    /// First element (di:discinfo) missing
    /// or
    /// Title element missing
    /// or
    /// Name element missing
    /// or
    /// Name interior missing
    /// or
    /// Name is not text
    /// </exception>
    public static string GetTitle(string driveLetter)
    {
      FileInfo file = StandardLocation(driveLetter);
      XmlDocument doc = GetXML(file);
      return GetTitle(doc);
    }
    /// <summary>
    /// Returns some disc information.
    /// </summary>
    /// <param name="driveLetter"></param>
    /// <param name="title"></param>
    /// <param name="thumbnailHRef"></param>
    public static void GetInformation(string driveLetter, out string title, out string thumbnailHRef)
    {
      FileInfo file = StandardLocation(driveLetter);
      XmlDocument doc = GetXML(file);
      title = GetTitle(doc);
      thumbnailHRef = GetThumbnail(doc);
    }
  }
}
