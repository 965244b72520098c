/*
 * Extension methods on XmlElement that store media values as XML attributes and small child
 * elements, and read them back. Enum-like values are turned into text by the matching Helper's
 * ToString and back by its Parse, each through an unqualified-name overload and a
 * namespace-qualified overload. Block writers create a child in the parent's owner document,
 * append it, fill its attributes and return the parent. Block readers read those attributes from
 * whichever element they are given, so callers pass the child itself. Every method rejects a null
 * element and a null or empty name before reading or changing anything.
 */
using System;
using System.Xml;
using Alvotor.Utilities.Extensions;
using EltaTo.Media.Generic;
using EltaTo.Media.Video.Bookmarks;
using EltaTo.Media.Video;

namespace EltaTo.Media.Extensions
{
  /// <summary>
  /// Keeps no state. All argument checks run before any DOM call, so a method that throws has not
  /// added or changed anything on the element.
  /// </summary>
  public static class XmlDOMExtensions
  {
    #region MediumKind
    /// <summary>
    /// Ecrire (AttributeNode) un type de support d'information (DVD, DVD-R, DVD-WR, DVD-RW, DVD-RAM, DVD+R, DVD+RW
    /// </summary>      
    public static void SetAttribute_AsMediumKind(this XmlElement element, string name, MediumKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      // An empty name is refused the same way as null, with ArgumentNullException rather than
      // ArgumentException, so callers catching by type should expect that.
      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // The value passes through MediumKindHelper.ToString. What GetAttribute_AsMediumKind later
      // reads must be text that MediumKindHelper.Parse accepts, so the two helper methods have to
      // stay in step.
      element.SetAttribute(name, MediumKindHelper.ToString(value));
    }
    /// <summary>
    /// Qualified form of the writer above: all three string arguments must be non-empty before the
    /// attribute is set.
    /// </summary>
    public static string SetAttribute_AsMediumKind(this XmlElement element, string localName, string namespaceURI, MediumKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      // The qualified overloads require a non-empty namespace, so an unqualified attribute can
      // only be written or read through the name-only overload.
      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      // Unlike the name-only overload, this one returns what XmlElement.SetAttribute(localName,
      // namespaceURI, value) returns, which is the attribute's value.
      return element.SetAttribute(localName, namespaceURI, MediumKindHelper.ToString(value));
    }
    /// <summary>
    /// Lire (AttributeNode) un type de support d'information (DVD, DVD-R, DVD-WR, DVD-RW, DVD-RAM, DVD+R, DVD+RW
    /// </summary>      
    public static MediumKind GetAttribute_AsMediumKind(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // XmlElement.GetAttribute returns an empty string, not null, when the attribute is missing,
      // so Parse is handed "" for an absent attribute.
      return MediumKindHelper.Parse(element.GetAttribute(name));
    }
    public static MediumKind GetAttribute_AsMediumKind(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      // Matches on local name plus namespace. An attribute with the same local name in another
      // namespace, or in none, is not found, and Parse again gets "".
      return MediumKindHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region DiscIDKind
    /// <summary>
    /// Ecrire (AttributeNode) un type d'Id. de disque
    /// </summary>
    public static void SetAttribute_AsDiscIDKind(this XmlElement element, string name, DiscIDKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Same pattern as MediumKind, with DiscIDKindHelper doing the text conversion.
      // SetElement_AsDiscIdentifier below writes its kind attribute through this method.
      element.SetAttribute(name, DiscIDKindHelper.ToString(value));
    }
    public static string SetAttribute_AsDiscIDKind(this XmlElement element, string localName, string namespaceURI, DiscIDKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return element.SetAttribute(localName, namespaceURI, DiscIDKindHelper.ToString(value));
    }
    /// <summary>
    /// Lire (AttributeNode) un type d'Id. de disque
    /// </summary>      
    public static DiscIDKind GetAttribute_AsDiscIDKind(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // GetElement_AsDiscIdentifier uses this for the kind attribute, so what Parse returns for a
      // missing or unknown value decides the kind a parsed DiscIdentifier gets.
      return DiscIDKindHelper.Parse(element.GetAttribute(name));
    }
    public static DiscIDKind GetAttribute_AsDiscIDKind(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      // Qualified read of the same attribute; the localName and namespace pair must match the one
      // used when it was written.
      return DiscIDKindHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region AspectRatio
    /// <summary>
    /// Ecrire (AttributeNode) un Format d'image (4x3, 16x9...)
    /// </summary>      
    public static void SetAttribute_AsAspectRatio(this XmlElement element, string name, AspectRatio value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // The attribute text comes from AspectRatioHelper.ToString, not from the enum's own
      // ToString, so any other code reading this attribute must use the same helper.
      element.SetAttribute(name, AspectRatioHelper.ToString(value));
    }
    public static string SetAttribute_AsAspectRatio(this XmlElement element, string localName, string namespaceURI, AspectRatio value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return element.SetAttribute(localName, namespaceURI, AspectRatioHelper.ToString(value));
    }

    /// <summary>
    /// Lire (AttributeNode) un Format d'image (4x3, 16x9...)
    /// </summary>      
    public static AspectRatio GetAttribute_AsAspectRatio(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      return AspectRatioHelper.Parse(element.GetAttribute(name));
    }
    public static AspectRatio GetAttribute_AsAspectRatio(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return AspectRatioHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region AudienceRating
    /// <summary>
    /// Ecrire (AttributeNode) une classification d'âge (All, G, PG, PG-13, R, NC-17, X, J)
    /// </summary>           
    public static void SetAttribute_AsAudienceRating(this XmlElement element, string name, AudienceRating value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      element.SetAttribute(name, AudienceRatingHelper.ToString(value));
    }
    public static string SetAttribute_AsAudienceRating(this XmlElement element, string localName, string namespaceURI, AudienceRating value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return element.SetAttribute(localName, namespaceURI, AudienceRatingHelper.ToString(value));
    }

    /// <summary>
    /// Lire (AttributeNode) une classification d'âge (All, G, PG, PG-13, R, NC-17, X, J)
    /// </summary>           
    public static AudienceRating GetAttribute_AsAudienceRating(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // A missing rating attribute reaches AudienceRatingHelper.Parse as an empty string, and that
      // helper decides the result.
      return AudienceRatingHelper.Parse(element.GetAttribute(name));
    }
    public static AudienceRating GetAttribute_AsAudienceRating(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return AudienceRatingHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region ReleaseDate
    /// <summary>
    /// Ecrire (AttributeNode) la date de sortie	(LibraryProperty)
    /// </summary>           
    public static void SetAttribute_AsReleaseDate(this XmlElement element, string name, ReleaseDate value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // ReleaseDate has no helper. Its own ToString writes the text, and the ReleaseDate(string)
      // constructor used by the readers parses it, so the two must agree on the format for a round
      // trip.
      element.SetAttribute(name, value.ToString());
    }
    public static string SetAttribute_AsReleaseDate(this XmlElement element, string localName, string namespaceURI, ReleaseDate value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      // Returns the attribute value from XmlElement.SetAttribute, using the same
      // ReleaseDate.ToString text as the name-only form.
      return element.SetAttribute(localName, namespaceURI, value.ToString());
    }

    /// <summary>
    /// Lire (AttributeNode) la date de sortie	(LibraryProperty)
    /// </summary>           
    public static ReleaseDate GetAttribute_AsReleaseDate(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // A missing attribute reaches the constructor as an empty string, and the constructor
      // decides what that means.
      return new ReleaseDate(element.GetAttribute(name));
    }
    public static ReleaseDate GetAttribute_AsReleaseDate(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return new ReleaseDate(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region ZoomMode
    /// <summary>
    /// Ecrire (AttributeNode) un mode de zoom
    /// </summary>           
    public static void SetAttribute_AsZoomMode(this XmlElement element, string name, ZoomMode value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // ZoomModeHelper converts here and in the readers below, following the same ToString/Parse
      // pairing as the other enum-like regions.
      element.SetAttribute(name, ZoomModeHelper.ToString(value));
    }
    public static string SetAttribute_AsZoomMode(this XmlElement element, string localName, string namespaceURI, ZoomMode value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return element.SetAttribute(localName, namespaceURI, ZoomModeHelper.ToString(value));
    }

    /// <summary>
    /// Lire (AttributeNode) un mode de zoom
    /// </summary>           
    public static ZoomMode GetAttribute_AsZoomMode(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // ZoomModeHelper.Parse receives "" when the attribute is absent.
      return ZoomModeHelper.Parse(element.GetAttribute(name));
    }
    public static ZoomMode GetAttribute_AsZoomMode(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return ZoomModeHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion


    #region ParticipantKind
    /// <summary>
    /// Ecrire (AttributeNode) un type de participant
    /// </summary>
    public static void SetAttribute_AsParticipantKind(this XmlElement element, string name, ParticipantKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Also called by SetElement_AsParticipantInSomething to write the kind attribute.
      element.SetAttribute(name, ParticipantKindHelper.ToString(value));
    }
    public static string SetAttribute_AsParticipantKind(this XmlElement element, string localName, string namespaceURI, ParticipantKind value)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return element.SetAttribute(localName, namespaceURI, ParticipantKindHelper.ToString(value));
    }
    /// <summary>
    /// Lire (AttributeNode) un type de participant
    /// </summary>     
    public static ParticipantKind GetAttribute_AsParticipantKind(this XmlElement element, string name)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // GetElement_AsParticipantInSomething uses this reader for its kind argument.
      return ParticipantKindHelper.Parse(element.GetAttribute(name));
    }
    public static ParticipantKind GetAttribute_AsParticipantKind(this XmlElement element, string localName, string namespaceURI)
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if ((localName == null) || (localName == ""))
        throw new ArgumentNullException("localName");

      if ((namespaceURI == null) || (namespaceURI == ""))
        throw new ArgumentNullException("namespaceURI");

      return ParticipantKindHelper.Parse(element.GetAttribute(localName, namespaceURI));
    }
    #endregion
    #region DiscIdentifier
    /// <summary>
    /// Ecrire un bloc DiscIdentifier 
    /// </summary>
    public static XmlElement SetElement_AsDiscIdentifier(this XmlElement element, DiscIdentifier value, string name = "discid")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      // The new child must be created by the document that owns the parent, because
      // XmlNode.AppendChild rejects a node from a different document.
      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if (value == null)
        throw new ArgumentNullException("value");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // CreateElement(name) makes an element with no namespace. The name parameter sets the
      // child's tag, which defaults to discid.
      XmlElement element2 = element.OwnerDocument.CreateElement(name);
      // The child is attached before its attributes are set. Each call appends, so calling this
      // twice on the same parent adds two discid children.
      element.AppendChild(element2);

      // Identifier is written as plain text under "id" with no conversion. The kind goes through
      // the DiscIDKind writer and its checks.
      element2.SetAttribute("id", value.Identifier);
      element2.SetAttribute_AsDiscIDKind("kind", value.Kind);

      // Returns the parent, not the new child, so repeated calls can be chained on the same parent
      // to add sibling blocks.
      return element;
    }
    /// <summary>
    /// Lire un bloc DiscIdentifier
    /// </summary>
    public static DiscIdentifier GetElement_AsDiscIdentifier(this XmlElement element, string name = "discid")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Reads kind and id from element itself, not from a child called name, which is only checked
      // for null or empty; pass the discid element, not its parent. A missing id arrives as an
      // empty string.
      return new DiscIdentifier(element.GetAttribute_AsDiscIDKind("kind"), element.GetAttribute("id"));
    }
    #endregion
    #region VBookmark
    /// <summary>
    /// Ecrire un bloc VBookmark
    /// </summary>
    public static XmlElement SetElement_AsVideoBookmark(this XmlElement element, VBookmark value, string name = "bookmark")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if (value == null)
        throw new ArgumentNullException("value");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Created in the owner document for the same reason as in SetElement_AsDiscIdentifier; the
      // tag defaults to bookmark.
      XmlElement element2 = element.OwnerDocument.CreateElement(name);
      element.AppendChild(element2);
      // title, audio and subpic go through the int writer and position through the long writer.
      // location uses the TimeSpan writer, whose text must be readable by GetAttribute_AsTimeSpan
      // in the reader.
      element2.SetAttribute_AsInt("title", value.Title);
      element2.SetAttribute_AsTimeSpan("location", value.Location);

      // At most one of these five tests can match. Any other type, including Unknown, writes no
      // type attribute, and the reader maps that back to Unknown. Names are written in this exact
      // casing.
      if (value.Type == VBookmarkType.File)
        element2.SetAttribute("type", "File");
      if (value.Type == VBookmarkType.MsDvd)
        element2.SetAttribute("type", "MsDvd");
      if (value.Type == VBookmarkType.MsDvdPortable)
        element2.SetAttribute("type", "MsDvdPortable");
      if (value.Type == VBookmarkType.DvdGeneric)
        element2.SetAttribute("type", "DvdGeneric");
      if (value.Type == VBookmarkType.BdPlayList)
        element2.SetAttribute("type", "BdPlayList");

      element2.SetAttribute_AsLong("position", value.Position);
      element2.SetAttribute_AsInt("audio", value.Audio);
      element2.SetAttribute_AsInt("subpic", value.Subpic);

      // <description>
      XmlElement element3 = element.OwnerDocument.CreateElement("description");
      // The description and microsoft children are always created and appended, even when their
      // text is empty, so the reader finds both on anything this method wrote.
      element2.AppendChild(element3);
      element3.SetText(value.Description);

      // <microsoft>
      XmlElement element4 = element.OwnerDocument.CreateElement("microsoft");
      element2.AppendChild(element4);
      element4.SetText(value.MSDvdBookmark);

      // Returns the parent element, as the other block writers do.
      return element;
    }
    /// <summary>
    /// Lire un bloc VBookmark
    /// </summary>
    public static VBookmark GetElement_AsVideoBookmark(this XmlElement element, string name = "bookmark")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      VBookmark value = new VBookmark();
      value.Title = element.GetAttribute_AsInt("title");
      // Only location and position pass an explicit second argument (TimeSpan.MinValue and 0L) to
      // their typed readers; title, audio and subpic use the one-argument int reader.
      value.Location = element.GetAttribute_AsTimeSpan("location", TimeSpan.MinValue);

      // This is XmlElement.GetAttribute(localName, namespaceURI) with an empty namespace. It finds
      // the unqualified type attribute and gives "" when it is absent, so type is never null.
      string type = element.GetAttribute("type", "");
      // Unknown is the fallback, kept when type is missing or unrecognised. Matching ignores case,
      // so "file" or "FILE" both give File.
      value.Type = VBookmarkType.Unknown;
      if (type.Equals("File", StringComparison.OrdinalIgnoreCase))
        value.Type = VBookmarkType.File;
      else if (type.Equals("MsDvd", StringComparison.OrdinalIgnoreCase))
        value.Type = VBookmarkType.MsDvd;
      else if (type.Equals("MsDvdPortable", StringComparison.OrdinalIgnoreCase))
        value.Type = VBookmarkType.MsDvdPortable;

      // These two tests sit outside the else-if chain, but all five names differ, so at most one
      // branch assigns and the result is the same as a single chain.
      if (type.Equals("DvdGeneric", StringComparison.OrdinalIgnoreCase))
        value.Type = VBookmarkType.DvdGeneric;

      if (type.Equals("BdPlayList", StringComparison.OrdinalIgnoreCase))
        value.Type = VBookmarkType.BdPlayList;

      // position uses the long reader, matching the long writer, so values beyond int range
      // survive the round trip.
      value.Position = element.GetAttribute_AsLong("position", 0L);
      value.Audio = element.GetAttribute_AsInt("audio");
      value.Subpic = element.GetAttribute_AsInt("subpic");

      // <description>
      XmlElement element3 = element.GetChildElement("description");
      // A missing description or microsoft child leaves that property as the VBookmark constructor
      // set it.
      if (element3 != null)
      {
        value.Description = element3.GetText();
      }

      // <microsoft>
      XmlElement element4 = element.GetChildElement("microsoft");
      if (element4 != null)
      {
        value.MSDvdBookmark = element4.GetText();
      }

      // The bookmark is returned only if IsValid accepts it; otherwise the caller gets null and
      // must test for it before use.
      return (value.IsValid()) ? value : null;
    }
    #endregion

    #region CategoryInSomething
    /// <summary>
    /// Ecrire un bloc CategoryInSomething
    /// </summary>
    public static XmlElement SetElement_AsCategoryInSomething(this XmlElement element, CategoryInSomething value, string name = "category")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if (value == null)
        throw new ArgumentNullException("value");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Each call appends a new category element; the rank and name are not compared with existing
      // children, so duplicates can be added.
      XmlElement element2 = element.OwnerDocument.CreateElement(name);
      element.AppendChild(element2);
      // Writes rank, then name. GetElement_AsCategoryInSomething passes the same two attributes to
      // the constructor in that order (rank, name).
      element2.SetAttribute_AsInt("rank", value.Rank);
      element2.SetAttribute("name", value.Name);

      return element;
    }
    /// <summary>
    /// Lire un bloc CategoryInSomething
    /// </summary>
    public static CategoryInSomething GetElement_AsCategoryInSomething(this XmlElement element, string name = "category")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // As with the other block readers, both attributes are read from element itself, and a
      // missing name arrives as an empty string.
      return new CategoryInSomething(element.GetAttribute_AsInt("rank"), element.GetAttribute("name"));
    }
    #endregion
    #region GenreInSomething
    /// <summary>
    /// Ecrire un bloc GenreInSomething
    /// </summary>
    public static XmlElement SetElement_AsGenreInSomething(this XmlElement element, GenreInSomething value, string name = "genre")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if (value == null)
        throw new ArgumentNullException("value");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      XmlElement element2 = element.OwnerDocument.CreateElement(name);
      element.AppendChild(element2);
      // Same layout as the category block under the default tag genre: rank through the int
      // writer, name as plain text.
      element2.SetAttribute_AsInt("rank", value.Rank);
      element2.SetAttribute("name", value.Name);

      return element;
    }
    /// <summary>
    /// Lire un bloc GenreInSomething
    /// </summary>
    public static GenreInSomething GetElement_AsGenreInSomething(this XmlElement element, string name = "genre")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Reads rank and name from the genre element passed in, in the same order as the category
      // reader.
      return new GenreInSomething(element.GetAttribute_AsInt("rank"), element.GetAttribute("name"));
    }
    #endregion
    #region ParticipantInSomething
    /// <summary>
    /// Ecrire un bloc ParticipantInSomething 
    /// </summary>
    public static XmlElement SetElement_AsParticipantInSomething(this XmlElement element, ParticipantInSomething value, string name = "participant")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if (value == null)
        throw new ArgumentNullException("value");

      // Part is dereferenced for its Name below, so a null Part is refused before anything is
      // created.
      if (value.Part == null)
        throw new ArgumentNullException("value.Part");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      XmlElement element2 = element.OwnerDocument.CreateElement(name);
      element.AppendChild(element2);
      element2.SetAttribute_AsInt("rank", value.Rank);
      element2.SetAttribute_AsParticipantKind("kind", value.Kind);
      // Only Part.Name is stored. Nothing else on Part is written, so the reader rebuilds the
      // participant from the name alone.
      element2.SetAttribute("name", value.Part.Name);

      return element;
    }
    /// <summary>
    /// Lire un bloc ParticipantInSomething
    /// </summary>
    public static ParticipantInSomething GetElement_AsParticipantInSomething(this XmlElement element, string name = "participant")
    {
      if (element == null)
        throw new ArgumentNullException("element");

      if (element.OwnerDocument == null)
        throw new ArgumentNullException("element.OwnerDocument");

      if ((name == null) || (name == ""))
        throw new ArgumentNullException("name");

      // Rebuilds from rank, kind and the stored part name, all read from element itself. The name
      // passed to the constructor is the text written from Part.Name.
      return new ParticipantInSomething(element.GetAttribute_AsInt("rank")
                                       , element.GetAttribute_AsParticipantKind("kind")
                                       , element.GetAttribute("name"));
    }
    #endregion
  }
}
