/*
 * Records where playback of a medium stopped on a particular player. It adds the medium's GUID and
 * the player's serial number and display name to the shared bookmark data. IsValid requires the
 * base rules plus both identifiers, and ToString prefers the player details for display. After the
 * copy constructor builds one from existing bookmark data, the caller still has to set MediumGuid
 * and PlayerSwSerialNo for it to validate.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.Serialization;

using Alvotor.Utilities.Extensions;


namespace EltaTo.Media.Video.Bookmarks
{
    [DataContract(Name="VBookmarkResume", Namespace="http://www.alvotor.com/draderex/2012")]
    public class VBookmarkResume : VBookmarkData
    {
        #region  ---------------------------------------------------------------- Members

        /// <summary>
        /// Starts as Guid.Empty, which IsValid rejects, so a medium must be assigned explicitly.
        /// </summary>
        private           Guid          _mediumGuid = Guid.Empty;
        [DataMember]
        public            Guid           MediumGuid
                          {
                              get
                              {
                                  return _mediumGuid;
                              }
                              set
                              {
                                  _mediumGuid = value;
                              }
                          }

        /// <summary>
        /// Stored trimmed and in upper case, so serials typed with different casing or padding
        /// become the same string; null becomes empty.
        /// </summary>
        private           string        _playerSwSerialNo = "";
        [DataMember]
        public            string         PlayerSwSerialNo
                          {
                              get
                              {
                                  return _playerSwSerialNo;
                              }
                              set
                              {
                                  if (value == null)
                                  {
                                      _playerSwSerialNo = "";
                                      return;
                                  }
                                  _playerSwSerialNo = value.Trim().ToUpper();
                              }
                          }

        /// <summary>
        /// Used only for display: it is trimmed, null becomes empty, and IsValid does not require
        /// it.
        /// </summary>
        private           string        _playerNiceName = "";
        [DataMember]
        public            string         PlayerNiceName
                          {
                              get
                              {
                                  return _playerNiceName;
                              }
                              set
                              {
                                  if (value == null)
                                  {
                                      _playerNiceName = "";
                                      return;
                                  }
                                  _playerNiceName = value.Trim();
                              }
                          }
        

        #endregion
        #region  ---------------------------------------------------------------- Constructors

        public VBookmarkResume(): base()
        {
        }

        /// <summary>
        /// Only the base fields come from the argument; MediumGuid, PlayerSwSerialNo and
        /// PlayerNiceName keep their empty defaults.
        /// </summary>
        public VBookmarkResume(VBookmarkData bookmark):base(bookmark)
        {
        }


        #endregion
        #region  ---------------------------------------------------------------- Validations

        /// <summary>
        /// Example: a valid File bookmark that has a MediumGuid but no serial number still fails
        /// here.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }
            if (this.MediumGuid.Equals(Guid.Empty))
            {
                return false;
            }
            if (String.IsNullOrEmpty(this.PlayerSwSerialNo))
            {
                return false;
            }
            return true;
        }


        #endregion
        #region  ---------------------------------------------------------------- Conversions

        /// <summary>
        /// Produces "Name (SERIAL)" when both are present, the name alone when there is no serial,
        /// and the serial alone when there is no name. With neither, it falls back to the inherited
        /// ToString; VBookmarkData does not override it, so the result is the type name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.PlayerNiceName))
            {
                sb.Append(this.PlayerNiceName);
                if (!String.IsNullOrEmpty(this.PlayerSwSerialNo))
                {
                    sb.Append(" (");
                    sb.Append(this.PlayerSwSerialNo);
                    sb.Append(")");
                }
            }
            else if (!String.IsNullOrEmpty(this.PlayerSwSerialNo))
            {
                sb.Append(this.PlayerSwSerialNo);
            }
            else
            {
                sb.Append(base.ToString());
            }            
            return sb.ToString();
        }

        #endregion
    }
}
