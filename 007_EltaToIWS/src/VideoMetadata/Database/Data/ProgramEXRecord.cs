/*
 * Extends a program record with its genres, its participants and an optional series, all
 * serialized as data members. The two lists never read back as null: the getter creates an empty
 * list on first access, and the setter swaps a null for a new list. Series has no such guard and
 * may be null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    [DataContract(Name = "ProgramEXRecord", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class ProgramEXRecord : ProgramRecord
    {
        #region Constructor

        public ProgramEXRecord()
            : base()
        {
        }

        #endregion Constructor

        #region Data Members

        /// <summary>
        /// May be null after construction or deserialization. The getter fills it in lazily, so
        /// callers can add to Genres without a null check.
        /// </summary>
        private List<GenreRecord> _genres = null;

        [DataMember]
        public List<GenreRecord> Genres
        {
            get
            {
                if (_genres == null)
                {
                    _genres = new List<GenreRecord>();
                }
                return _genres;
            }
            set
            {
                // A null assignment, including one from a message carrying null, stores an empty
                // list. Any other list is kept by reference, so later changes to it by the caller
                // show up here.
                if (value == null)
                {
                    _genres = new List<GenreRecord>();
                }
                else
                {
                    _genres = value;
                }
            }
        }

        /// <summary>
        /// Same lazy creation as Genres. Equality of the elements follows ParticipantEXRecord,
        /// which compares Id and Kind.
        /// </summary>
        private List<ParticipantEXRecord> _participants = null;

        [DataMember]
        public List<ParticipantEXRecord> Participants
        {
            get
            {
                if (_participants == null)
                {
                    _participants = new List<ParticipantEXRecord>();
                }
                return _participants;
            }
            set
            {
                if (value == null)
                {
                    _participants = new List<ParticipantEXRecord>();
                }
                else
                {
                    _participants = value;
                }
            }
        }

        /// <summary>
        /// Stored as given, null included. Callers must check it before use.
        /// </summary>
        private SeriesRecord _series = null;

        [DataMember]
        public SeriesRecord Series
        {
            get
            {
                return _series;
            }
            set
            {
                _series = value;
            }
        }

        #endregion Data Members
    }
}
