/*
 * Carries the fields shared by bookmark types: a kind, a title number, a position, audio and
 * subpicture numbers, and a DVD bookmark string. IsValid decides, per kind, which of these must be
 * set. VBookmark and VBookmarkResume derive from this class and call IsValid before their own
 * checks. The copy constructor lets one bookmark's data seed another, such as a resume point built
 * from an existing bookmark. Every field is a DataMember, so all of them travel together when the
 * object is serialized.
 */
using System;
using System.Runtime.Serialization;


namespace EltaTo.Media.Video.Bookmarks
{
    [DataContract(Name = "VBookmarkData", Namespace = "http://www.alvotor.com/draderex/2012")]
    public class VBookmarkData
    {
        #region  ---------------------------------------------------------------- Members


        /// <summary>
        /// Selects the rule that IsValid applies; a value not named in its switch makes the
        /// bookmark invalid.
        /// </summary>
        private           VBookmarkType _type;
        [DataMember]
        public            VBookmarkType Type 
                          {
                              get 
                              { 
                                  return _type; 
                              }
                              set 
                              { 
                                  _type = value; 
                              } 
                          }

        /// <summary>
        /// DvdGeneric bookmarks need this above zero, and VBookmarkComparer sorts on it before
        /// Position.
        /// </summary>
        private           int            _title;
        [DataMember]
        public            int            Title 
                          { 
                              get 
                              { 
                                  return _title; 
                              } 
                              set 
                              { 
                                  _title = value; 
                              } 
                          }

        /// <summary>
        /// What counts as valid depends on Type: File and BdPlayList need a value above zero, while
        /// DvdGeneric also allows zero. VBookmarkComparer uses this field to break ties on Title.
        /// </summary>
        private           long          _position;
        [DataMember]
        public            long           Position 
                          { 
                              get 
                              { 
                                  return _position; 
                              } 
                              set 
                              { 
                                  _position = value; 
                              } 
                          }

        /// <summary>
        /// Audio and Subpic are copied and serialized, but no check in this class reads them.
        /// </summary>
        private           int            _audio;
        [DataMember]
        public            int            Audio 
                          { 
                              get 
                              { 
                                  return _audio; 
                              } 
                              set 
                              { 
                                  _audio = value; 
                              } 
                          }

        private           int            _subpic;
        [DataMember]
        public            int            Subpic 
                          { 
                              get 
                              { 
                                  return _subpic; 
                              } 
                              set 
                              { 
                                  _subpic = value; 
                              } 
                          }

        /// <summary>
        /// Stored trimmed and never null through this setter, so a whitespace-only value becomes
        /// empty and fails the MsDvd checks in IsValid.
        /// </summary>
        private           string        _msDvdBookmark = "";
        [DataMember]
        public            string         MSDvdBookmark 
                          { 
                              get 
                              { 
                                  return _msDvdBookmark; 
                              } 
                              set 
                              { 
                                  if (value == null)
                                  {
                                      _msDvdBookmark = "";
                                      return;
                                  }
                                  _msDvdBookmark = value.Trim(); 
                              } 
                          }


        #endregion
        #region  ---------------------------------------------------------------- Constructors


        public VBookmarkData()
        {
        }

        /// <summary>
        /// Copies every VBookmarkData field from the argument; a null argument leaves all fields at
        /// their defaults instead of throwing. Members of a derived source type are not copied.
        /// </summary>
        public VBookmarkData(VBookmarkData bookmark)
        {
            if (bookmark != null)
            {
                this.Type              = bookmark.Type;
                this.Title             = bookmark.Title;
                this.Position          = bookmark.Position;
                this.Audio             = bookmark.Audio;
                this.Subpic            = bookmark.Subpic;
                this.MSDvdBookmark     = bookmark.MSDvdBookmark;
            }
        }


        #endregion
        #region  ---------------------------------------------------------------- Validations


        /// <summary>
        /// Each case returns false at its first failing rule and otherwise breaks out to return
        /// true. Example: a File bookmark with Position 0 is invalid, while a DvdGeneric one with
        /// Title 2 and Position 0 is valid.
        /// </summary>
        public virtual bool IsValid()
        {
            switch (this.Type)
            {
                case VBookmarkType.File:
                    {
                        if (this.Position <= 0)
                        {
                            return false;
                        }
                    }
                    break;
                case VBookmarkType.DvdGeneric:
                    {
                        if (this.Title <= 0)
                        {
                            return false;
                        }
                        if (this.Position < 0)
                        {
                            return false;
                        }
                    }
                    break;
                // Both Microsoft DVD kinds depend only on the stored bookmark string; Title and
                // Position are not checked for them.
                case VBookmarkType.MsDvd:
                case VBookmarkType.MsDvdPortable:
                    {
                        if (string.IsNullOrEmpty(this.MSDvdBookmark))
                        {
                            return false;
                        } 
                    }
                    break;
                case VBookmarkType.BdPlayList:
                    {
                        if (this.Position <= 0)
                        {
                            return false;
                        }
                    }
                    break;                   
                // Any kind not listed above is rejected outright.
                default:
                    return false;
            }
            return true;
        }


        #endregion
    }
}
