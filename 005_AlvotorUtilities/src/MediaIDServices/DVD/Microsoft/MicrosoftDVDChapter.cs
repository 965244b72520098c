using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using Alvotor.Utilities.Extensions;
//
namespace Alvotor.Utilities.MediaIDServices.DVD.Microsoft
{
  /// <summary>
  /// A serializable chapter class.
  /// </summary>
  [DataContract(Name = "MicrosoftDVDChapter", Namespace = "http://www.alvotor.com/2011")]
  public class MicrosoftDVDChapter : IComparable<MicrosoftDVDChapter>
  {
    #region Private Variables
    /// <summary>
    /// A disc chapter number.
    /// </summary>
    private Int32 _number = 0;
    /// <summary>
    /// The raw disc chapter title, may be prefixed with chapter number.
    /// </summary>
    private String _rawTitle = "";
    /// <summary>
    /// The disc chapter title.
    /// </summary>
    private String _title = "";
    /// <summary>
    /// A disc chapter position, in seconds.
    /// </summary>
    private Int32 _position = 0;
    #endregion 
    #region Properties
    /// <summary>
    /// A disc chapter number.
    /// </summary>
    [DataMember()]
    public Int32 Number
    {
      get { return _number; }
      set { _number = value; }
    }
    /// <summary>
    /// The raw disc chapter title.
    /// </summary>
    [DataMember()]
    public String RawTitle
    {
      get { return _rawTitle; }
      set
      {
        _rawTitle = value;
        Title     = TextTool.RawTitle_Clean(value);
        int left  = _rawTitle.IndexOf('[');
        int right = _rawTitle.IndexOf(']');
        if ((left >= 0) && (left < right))
        {
          string data = _rawTitle.SafeSubstring(left + 1, right - left - 1, "");
          if (data != null)
          {
            string[] split = Regex.Split(data, ":");
            Int32 hours    = 0;
            Int32 minutes  = 0;
            Int32 seconds  = 0;
            if (split.Length == 3)
            {
              try { hours   = Int32.Parse(split[0]); }
              catch {}
              try { minutes = Int32.Parse(split[1]); }
              catch {} 
              try { seconds = Int32.Parse(split[2]); }
              catch {} 
            }
            if (split.Length == 2)
            {
              try { minutes = Int32.Parse(split[0]); }
              catch {} 
              try { seconds = Int32.Parse(split[1]); }
              catch {} 
            }
            if (split.Length == 1)
            {
              try { seconds = Int32.Parse(split[0]); }
              catch {} 
            }
            Position = (hours * 60 * 60) + (minutes * 60) + seconds;
          }
        }
      }
    }
    /// <summary>
    /// The disc chapter title.
    /// </summary>
    [DataMember()]
    public String Title
    {
      get { return _title; }
      set { _title = value; }
    }
    /// <summary>
    /// A disc chapter position, in seconds.
    /// </summary>
    [DataMember()]
    public Int32 Position
    {
      get { return _position; }
      set { _position = value; }
    }
    #endregion
    #region Compare Methods
    /// <summary>
    /// Compares another instance of this object and returns a sort result.
    /// </summary>
    /// <param name="chapter"></param>
    /// <returns></returns>
    public Int32 CompareTo(MicrosoftDVDChapter chapter)
    {
      if (chapter == null)
      {
        return 0;
      }
      if (Number > chapter.Number)
      {
        return 1;
      }
      if (Number < chapter.Number)
      {
        return -1;
      }
      return Title.CompareTo(chapter.Title);
    }
    #endregion
    #region Static Methods
    /// <summary>
    /// Reads an XML Node and converts it to a chapter object.
    /// </summary>
    /// <param name="xmlNode"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.Exception">Root tag (chapter) missing.</exception>
    public static MicrosoftDVDChapter Read(
      XmlNode xmlNode
    )
    {
      if (xmlNode == null)
      {
        throw new ArgumentNullException("xmlNode");
      }
      if (!xmlNode.Name.Equals("chapter"))
      {
        throw new Exception("Root tag (chapter) missing");
      }
      MicrosoftDVDChapter chapter = new MicrosoftDVDChapter();
      XmlNode node = xmlNode.SelectSingleNode("chapterNum");
      if (node != null)
      {
        try
        {
          chapter.Number = Int32.Parse(node.InnerText);
        }
        catch
        {
        }
      }
      node = xmlNode.SelectSingleNode("chapterTitle");
      if (node != null)
      {
        chapter.RawTitle = node.InnerText;
      }
      return chapter;
    }
    #endregion
  }
}
