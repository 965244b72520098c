/*
 * Describes one video medium on top of MediaItemWithArt: its titles, disc numbering, region codes,
 * disc identifiers and the GUIDs of its programs. Created, Expires and Visible are hidden behind
 * read-only properties; _Aggregate writes them, deriving them with the aggregate program
 * information from a set of VProgram objects. DeepClone copies the medium with fresh lists and a
 * cloned aggregate. MatchScore compares the medium's disc identifiers with a searched list through
 * DiscIdentifier.MatchScore. Only DataMember members are serialized, so MimeType, Location and
 * FileSizeInBytes are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.Serialization;

using Alvotor.Utilities.Cloning;

using EltaTo.Media.Generic;


namespace EltaTo.Media.Video
{
    [DataContract(Name="VMedium", Namespace="http://www.alvotor.com/draderex/2012")]
    public class VMedium : MediaItemWithArt, IDeepCloneable<VMedium>
    {
        #region  ---------------------------------------------------------------- Members

        /// <summary>
        /// Defaults to true; this class only stores and serializes it.
        /// </summary>
        private           bool          _allowRefresh = true;
        [DataMember]
        public            bool           AllowRefresh
                          {
                              get
                              {
                                  return _allowRefresh;
                              }
                              set
                              {
                                  _allowRefresh = value;
                              }
                          }

        /// <summary>
        /// Defaults to true; this class only stores and serializes it.
        /// </summary>
        private           bool          _allowDelete = true;
        [DataMember]
        public            bool           AllowDelete
                          {
                              get
                              {
                                  return _allowDelete;
                              }
                              set
                              {
                                  _allowDelete = value;
                              }
                          }


        /// <summary>
        /// Negative values are clamped to 0, so the stored value is never negative.
        /// </summary>
        private           long          _vdbID;
        [DataMember]
        public            long           VDBID
                          {
                              get
                              {
                                  return _vdbID;
                              }
                              set
                              {
                                  if (value < 0)
                                  {
                                      _vdbID = 0;
                                      return;
                                  }
                                  _vdbID = value;
                              }
                          }

        /// <summary>
        /// Hides the base Created behind a getter only, so it cannot be set through a VMedium
        /// reference; _Aggregate writes it through base.Created instead.
        /// </summary>
        new public        DateTime       Created        
                          {
                              get 
                              { 
                                  return base.Created; 
                              } 
                          }

        /// <summary>
        /// Read-only for the same reason as Created; only _Aggregate sets it, through the base.
        /// </summary>
        new public        DateTime       Expires 
                          {
                              get 
                              {
                                  return base.Expires; 
                              }
                          }

        /// <summary>
        /// Read-only for the same reason as Created; only _Aggregate sets it, through the base.
        /// </summary>
        new public        bool           Visible 
                          { 
                              get 
                              { 
                                  return base.Visible; 
                              } 
                          }

        /// <summary>
        /// Trimmed, with null turned into empty; TitleDisplay falls back to this value.
        /// </summary>
        private           string        _title = "";
        [DataMember]
        public            string         Title        
                          {
                              get 
                              {
                                  return _title; 
                              }
                              set 
                              {
                                  if (value == null)
                                  {
                                      _title = "";
                                      return;
                                  }
                                  _title = value.Trim(); 
                              }
                          }

        private           string        _titleDisplay = "";
        [DataMember]
        public            string         TitleDisplay 
                          {
                              // Returns the stored display title when it is not empty and
                              // otherwise the plain Title, so TitleDisplay only needs setting when
                              // it should differ.
                              get 
                              {
                                  if (String.IsNullOrEmpty(this._titleDisplay))
                                  {
                                      return this._title; 
                                  }
                                  return _titleDisplay; 
                              }
                              set 
                              {
                                  if (value == null)
                                  {
                                      _titleDisplay = "";
                                      return;
                                  }
                                  _titleDisplay = value.Trim(); 
                              }
                          }

        private           MediumKind       _kind;
        [DataMember]
        public            MediumKind        Kind         
                          {
                              get 
                              { 
                                  return _kind; 
                              } 
                              set 
                              { 
                                  _kind = value; 
                              } 
                          }

        /// <summary>
        /// All region codes are kept as one trimmed string; this class does not parse its format.
        /// </summary>
        private           string                _regionIDs = "";
        [DataMember]                                        
        public            string                 RegionIDs 
                          { 
                              get 
                              { 
                                  return _regionIDs; 
                              } 
                              set 
                              { 
                                  if (value == null)
                                  {
                                      _regionIDs = "";
                                      return;
                                  }
                                  _regionIDs = value.Trim(); 
                              } 
                          }

        private           int           _discnumber = 0;
        [DataMember]
        public            int            DiscNumber 
                          { 
                              get 
                              { 
                                  return _discnumber; 
                              } 
                              set 
                              { 
                                  _discnumber = value; 
                              } 
                          }

        private           string        _discside = "";
        [DataMember]
        public            string         DiscSide 
                          { 
                              get 
                              { 
                                  return _discside; 
                              } 
                              // Keeps only "A" or "B" after trimming and upper-casing, so " b"
                              // stores "B". Any other value, such as "C" or whitespace, stores
                              // empty.
                              set 
                              { 
                                  if (String.IsNullOrEmpty(value))
                                  {
                                      _discside = "";
                                      return;
                                  }
                                  if (value.Trim().ToUpper() == "A")
                                  {
                                      _discside = "A";
                                      return;
                                  }
                                  if (value.Trim().ToUpper() == "B")
                                  {
                                      _discside = "B";
                                      return;
                                  }
                                  _discside = ""; 
                              } 
                          }
        
        private           int           _disccount = 0;
        [DataMember]
        public            int            DiscCount 
                          { 
                              get 
                              { 
                                  return _disccount; 
                              } 
                              set 
                              { 
                                  _disccount = value; 
                              } 
                          }

        /// <summary>
        /// Example: DiscNumber 1, DiscSide "A" and DiscCount 2 give "1A / 2". With DiscCount 0 the
        /// same disc gives "1A".
        /// </summary>
        public            string         DiscNSC
                          {
                              get
                              {
                                  var sb = new StringBuilder();
                                  if (this.DiscCount > 0)
                                  {
                                      sb.Append(this.DiscNumber.ToString());
                                      if (!String.IsNullOrEmpty(this.DiscSide))
                                      {
                                          sb.Append(this.DiscSide);
                                      }
                                      sb.Append(" / ");
                                      sb.Append(this.DiscCount.ToString());
                                  }
                                  else
                                  {
                                      // Without a count, the number is printed only if it is
                                      // positive, so DiscNumber 0 with side "B" gives "B", and
                                      // with no side gives "".
                                      if (this.DiscNumber > 0)
                                      {
                                          sb.Append(this.DiscNumber.ToString());
                                      }
                                      if (!String.IsNullOrEmpty(this.DiscSide))
                                      {
                                          sb.Append(this.DiscSide);
                                      }
                                  }
                                  return sb.ToString();
                              }
                          }

        /// <summary>
        /// The setter replaces null with an empty list, so callers can iterate without checking for
        /// null.
        /// </summary>
        private            List<DiscIdentifier>  _discIds = new List<DiscIdentifier>();
        [DataMember]
        public             List<DiscIdentifier>   DiscIDs 
                           { 
                               get 
                               { 
                                   return _discIds; 
                               } 
                               set 
                               { 
                                   _discIds = value; 
                                   if (this._discIds == null)
                                   {
                                       this._discIds = new List<DiscIdentifier>();
                                   }
                               } 
                           }


        /// <summary>
        /// Holds program GUIDs only; the setter is private, so callers change the returned list in
        /// place.
        /// </summary>
        private           List<Guid>    _programs = new List<Guid>();
        [DataMember]
        public            List<Guid>     Programs 
                          { 
                              get 
                              { 
                                  return _programs; 
                              } 
                              private set 
                              { 
                                  _programs = value; 
                              } 
                          }

        /// <summary>
        /// The DataMember attribute is on the private field because the Aggregate property has no
        /// setter.
        /// </summary>
        [DataMember]
        private           VProgramAggregateInformation  _aggregate = new VProgramAggregateInformation();
        public            VProgramAggregateInformation   Aggregate 
                          { 
                              get 
                              { 
                                  return _aggregate; 
                              } 
                          }
        /// <summary>
        /// Calls VProgramAggregateInformation.Aggregate on the given programs, which updates the
        /// aggregate and returns created, edited, expiry and visibility values. Created, Expires
        /// and Visible are written to the base; the edited value is not used here.
        /// </summary>
        public void _Aggregate(IEnumerable<VProgram> programs)
        {
            DateTime created;
            DateTime edited;
            DateTime expires;
            bool visible;
            _aggregate.Aggregate(programs, out created, out edited, out expires, out visible);
            base.Created = created;
            base.Expires = expires;
            base.Visible = visible;
        }




        /// <summary>
        /// Null becomes empty, but the value is not trimmed and not serialized.
        /// </summary>
        private           string        _mimeType = "";
        public            string         MimeType 
                          { 
                              get 
                              { 
                                  return _mimeType;
                              }
                              set
                              {
                                  if (value == null)
                                  {
                                      _mimeType = "";
                                      return;
                                  }
                                  _mimeType = value;
                              } 
                          }




        /// <summary>
        /// Not marked DataMember, so it is not part of the serialized contract.
        /// </summary>
        private           Storage.MediaLocation  _mediaLocation;
        public            Storage.MediaLocation   Location 
                          { 
                              get 
                              { 
                                  return _mediaLocation;
                              }
                              set
                              {
                                  _mediaLocation = value;
                              } 
                          }

        private           long _fileSizeInBytes;
        public            long FileSizeInBytes 
                          { 
                              get 
                              { 
                                  return _fileSizeInBytes;
                              }
                              set
                              {
                                  _fileSizeInBytes = value;
                              } 
                          }



        #endregion
        #region  ---------------------------------------------------------------- Constructors


        /// <summary>
        /// Both values go through the setters, so they are trimmed. An empty titleDisplay leaves
        /// TitleDisplay falling back to Title.
        /// </summary>
        public VMedium(string title = "", string titleDisplay = ""):base()
        {
            this.Title = title;
            this.TitleDisplay = titleDisplay;
        }


        #endregion
        #region  ---------------------------------------------------------------- Conversions

        /// <summary>
        /// Example: a medium titled Movie gives "\"Movie\" (" followed by the base text and ")".
        /// </summary>
        public override string ToString()
        {
            return "\"" + this.Title + "\" (" + base.ToString() + ")";
        }

        /// <summary>
        /// Builds a one-line diagnostic text. Disc fields are printed raw even when they are zero,
        /// for example "D:0/0", and DiscIDs and Programs appear only as counts.
        /// </summary>
        public override string ToDescriptionString()
        {
            var sb = new StringBuilder();

            sb.Append("M:");
            sb.Append("\"");
            sb.Append(this.TitleDisplay);
            sb.Append("\" (");
            sb.Append(this.Title);
            sb.Append(") VDB:");
            sb.Append(this.VDBID);
            sb.Append(" Cr:");
            sb.Append(this.Created);
            sb.Append(" Ed:");
            sb.Append(this.Edited);
            sb.Append(" Ex:");
            sb.Append(this.Expires);
            sb.Append(" Vis:");
            sb.Append(this.Visible);
            sb.Append(" ");
            sb.Append(this.Kind);
            sb.Append(" R:");
            sb.Append(this.RegionIDs);
            sb.Append(" D:");
            sb.Append(this.DiscNumber);
            sb.Append(this.DiscSide);
            sb.Append("/");
            sb.Append(this.DiscCount);
            sb.Append(" IDs:");
            sb.Append(this.DiscIDs.Count);
            sb.Append(" Prog:");
            sb.Append(this.Programs.Count);
            sb.Append("  ");
            sb.Append(this.Aggregate);

            return sb.ToString();
        }

        #endregion
        #region  ---------------------------------------------------------------- Cloning


        public VMedium DeepClone()
        {
            // MemberwiseClone copies reference fields as references, so the following steps
            // replace the ones the clone must not share.
            VMedium value = (VMedium) this.MemberwiseClone();
            // The inherited _onPropertyChanged reference is cleared so the clone does not share it
            // with the original.
            value._onPropertyChanged = null;

            // GUIDs are values, so copying them into a new list fully separates Programs from the
            // original.
            value._programs = new List<Guid>();
            if (this._programs != null)
            {
                foreach (var p in this._programs)
                {
                    value._programs.Add(p);
                }
            }

            // The list is new, but the same DiscIdentifier objects are added, so changing one
            // through the clone also changes the original's.
            value._discIds = new List<DiscIdentifier>();
            if (this._discIds != null)
            {
                foreach (var d in this._discIds)
                {
                    value._discIds.Add(d);
                }
            }

            // The aggregate gets its own deep copy, so re-aggregating the clone leaves the
            // original untouched.
            value._aggregate = this._aggregate.DeepClone();

            return value;
        }


        #endregion
        #region  ---------------------------------------------------------------- Comparers


        /// <summary>
        /// Copies this medium's identifiers into new DiscIdentifier objects. It then passes ids as
        /// the search list and the copies as the target, so each of this medium's IDs missing from
        /// ids costs 100 and each entry of ids missing here costs 1. Example: ids {A} against a
        /// medium with {A,B} gives 10000 − 100 = 9900.
        /// </summary>
        public int MatchScore(List<DiscIdentifier> ids)
        {
            List<DiscIdentifier> search = new List<DiscIdentifier>();
            foreach (var s in this.DiscIDs)
            {
                var d = new DiscIdentifier();
                d.Identifier = s.Identifier;
                d.Kind = s.Kind;
                search.Add(d);
            }
            return DiscIdentifier.MatchScore(ids, search);
        }


        #endregion
    }

}
