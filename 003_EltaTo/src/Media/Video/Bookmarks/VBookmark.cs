/*
 * Holds a timed bookmark: it adds a unique ID, a time offset and an optional note to the shared
 * VBookmarkData fields. IsValid runs the base type's per-kind checks and then its own, and
 * ToString renders the title number, the offset and the note. VBookmarkComparer orders bookmarks
 * by title number and then by position, and VBookmarkSet uses it to keep its list sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;


namespace EltaTo.Media.Video.Bookmarks
{
    [DataContract(Name="VBookmark", Namespace="http://www.alvotor.com/draderex/2012")]
    public class VBookmark : VBookmarkData
    {
        #region  ---------------------------------------------------------------- Members

        /// <summary>
        /// Each new instance gets a fresh GUID, so the ID check in IsValid passes unless a caller
        /// or deserialized data sets the ID to Guid.Empty.
        /// </summary>
        private           Guid        _guid = Guid.NewGuid();
        [DataMember]
        public            Guid         ID 
                          { 
                              get 
                              { 
                                  return _guid; 
                              } 
                              set 
                              { 
                                  _guid = value; 
                              } 
                          }

        /// <summary>
        /// Defaults to zero, which IsValid accepts; only a negative offset makes the bookmark
        /// invalid.
        /// </summary>
        private           TimeSpan        _location = TimeSpan.Zero;
        [DataMember]
        public            TimeSpan        Location
                          {
                              get
                              {
                                  return _location;
                              }
                              set
                              {
                                  _location = value;
                              }
                          }

        private           string        _description = "";
        [DataMember]
        public            string         Description
                          {
                              get
                              {
                                  return _description;
                              }
                              set
                              {
                                  _description = value;
                              }
                          }


        #endregion
        #region  ---------------------------------------------------------------- Constructors

        public VBookmark()
        {
        }


        #endregion
        #region  ---------------------------------------------------------------- Validations

        /// <summary>
        /// Returns false at the first failing check: first the base per-type rules, then an empty
        /// ID, then a negative Location.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            if (this.ID.Equals(Guid.Empty))
            {
                return false;
            }

            if (this.Location < TimeSpan.Zero)
            {
                return false;
            }

            return true;
        }


        #endregion
        #region  ---------------------------------------------------------------- Conversions

        /// <summary>
        /// Example: Title 3, Location 1m30s and Description "Intro" give "3-00:01:30  Intro"; with
        /// an empty Description the two spaces and the note are left off.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Title);
            sb.Append("-");
            sb.Append(this.Location);
            if (!string.IsNullOrEmpty(this.Description))
            {
                sb.Append("  ");
                sb.Append(this.Description);
            }
            return sb.ToString();
        }


        #endregion
    }

    public class VBookmarkComparer : IComparer<VBookmark>
    {
        /// <summary>
        /// Nulls sort before any bookmark, and two nulls compare equal. Otherwise Title decides and
        /// Position breaks ties; ID, Location and Description are ignored, so bookmarks that differ
        /// only in those compare as 0.
        /// </summary>
        public int Compare(VBookmark x, VBookmark y)
        {
            if (x == null)
            {
                return (y == null) ? 0 : -1;
            }
            if (y == null)
            {
                return 1;
            }
            if (x.Title < y.Title)
            {
                return -1;
            }
            if (x.Title > y.Title)
            {
                return 1;
            }
            if (x.Position < y.Position)
            {
                return -1;
            }
            if (x.Position > y.Position)
            {
                return 1;
            }
            return 0;
        }
    }
}
