/*
 * Holds four yes/no flags for which media kinds a server supports, sent through the data contract
 * serializer; each property only reads or writes its backing field, without validation.
 */
using System.Runtime.Serialization;

namespace EltaTo.DRADEREX {
    /// <summary>
    /// The contract name and namespace must match what the other side expects, or its messages will
    /// not deserialize.
    /// </summary>
    [DataContract(Name = "ServerCapabilities", Namespace = "http://www.mediaserver.example/draderex/2012")]
    public class ServerCapabilities {
        private bool _video;
        private bool _audio;
        private bool _image;
        private bool _plexMC;
        /// <summary>
        /// A member missing from incoming data stays false.
        /// </summary>
        [DataMember]
        public bool Video {
            get { return _video; }
            set { _video = value; }
        }
        [DataMember]
        public bool Audio {
            get { return _audio; }
            set { _audio = value; }
        }
        [DataMember]
        public bool Image {
            get { return _image; }
            set { _image = value; }
        }
        [DataMember]
        public bool PlexMC {
            get { return _plexMC; }
            set { _plexMC = value; }
        }
    }
}
