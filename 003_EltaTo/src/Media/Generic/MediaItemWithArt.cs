/*
 * Extends MediaItem with a trimmed ArtMD5 text that is appended to the description string and
 * carried over when cloning.
 */
namespace EltaTo.Media.Generic
{
    using System.Runtime.Serialization;
    using System.Text;

    using Alvotor.Utilities.Cloning;

    [DataContract(Name = "MediaItemWithArt", Namespace = "http://www.vendor.example/draderex/2012")]
    public class MediaItemWithArt : MediaItem, IDeepCloneable<MediaItemWithArt>
    {
        #region "Properties"

        private string _artmd5 = "";

        [DataMember]
        public string ArtMD5
        {
            get {
                return _artmd5;
            }
            // Unlike the Name setters elsewhere, null is stored as null; other values are trimmed.
            set {
                if (value == null) {
                    _artmd5 = null;
                } else {
                    _artmd5 = value.Trim();
                }
            }
        }


        #endregion

        #region "DeepClone"

        /// <summary>
        /// Hides the base DeepClone with new so callers get the derived type; the copied handler is
        /// cleared so the clone starts without subscribers.
        /// </summary>
        public new MediaItemWithArt DeepClone()
        {
            var clone = (MediaItemWithArt) MemberwiseClone();
            clone._onPropertyChanged = null;
            return clone;
        }

        #endregion

        #region "ToString"

        public override string ToDescriptionString()
        {
            var sb = new StringBuilder();

            sb.Append(base.ToDescriptionString());
            sb.Append(" A:");
            sb.Append(ArtMD5);

            return sb.ToString();
        }

        #endregion
    }
}
