using System.Xml.Serialization;

namespace EltaTo.Media.Video.Bookmarks
{
    /// <summary>
    /// Different kind of Bookmark file available.
    /// </summary>
    public enum VBookmarkType
    {
        Unknown = 0
        , File = 1
        , MsDvd = 2
        , MsDvdPortable = 3
        , DvdGeneric = 4
        , BdPlayList = 5
    }
}
