/*
 * Describes one program as a serialized record: title, season and episode numbers, premiere date,
 * studio, plot and review texts with their sources, a bonus flag and a series id. Every string
 * setter turns null or empty into "" and trims anything else. Values arriving through
 * deserialization go through the same rules, because DataContractSerializer uses the property
 * setters. PremierDate swaps a null for a fresh ReleaseDate(0, 0, 0), so reading it back after any
 * set never gives null.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using EltaTo.Media.Generic;

namespace EltaTo.IWS.VideoMetadata.Database.Data
{
    [DataContract(Name = "ProgramRecord", Namespace = "http://www.mediavendor.example/draderex/2012")]
    public class ProgramRecord : Base.BaseRecordCEVI
    {
        #region Data Members

        /// <summary>
        /// Starts empty rather than null when built with new. DataContractSerializer skips this
        /// initializer, so a message lacking Title leaves null until the setter runs.
        /// </summary>
        private String _title = "";

        [DataMember]
        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _title = "";
                }
                else
                {
                    _title = value.Trim();
                }
            }
        }

        /// <summary>
        /// A float rather than an integer, so fractional values such as 1.5 are stored as given. It
        /// defaults to 0 and has no range check.
        /// </summary>
        private float _season = 0;
        
        [DataMember]
        public float Season
        {
            get
            {
                return _season;
            }
            set
            {
                _season = value;
            }
        }

        /// <summary>
        /// Built from three zeros, the same value the setter uses in place of null.
        /// </summary>
        private ReleaseDate _premierDate = new ReleaseDate(0, 0, 0);

        [DataMember]
        public ReleaseDate PremierDate
        {
            get
            {
                return _premierDate;
            }
            // A null becomes a new ReleaseDate(0, 0, 0), so each null set yields a distinct
            // instance rather than a shared one.
            set
            {
                if (value == null)
                {
                    _premierDate = new ReleaseDate(0, 0, 0);
                }
                else
                {
                    _premierDate = value;
                }
            }
        }

        /// <summary>
        /// Defaults to 1, unlike Season, which defaults to 0. It is also a float with no range
        /// check.
        /// </summary>
        private float _episode = 1;

        [DataMember]
        public float Episode
        {
            get
            {
                return _episode;
            }
            set
            {
                _episode = value;
            }
        }

        /// <summary>
        /// Same rule as Title: null or empty stores "", and other text is trimmed at both ends.
        /// </summary>
        private String _studio = "";

        [DataMember]
        public String Studio
        {
            get
            {
                return _studio;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _studio = "";
                }
                else
                {
                    _studio = value.Trim();
                }
            }
        }

        /// <summary>
        /// Follows the same trim-or-empty rule. Internal whitespace and line breaks in the plot
        /// text are left untouched.
        /// </summary>
        private String _plot = "";

        [DataMember]
        public String Plot
        {
            get
            {
                return _plot;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _plot = "";
                }
                else
                {
                    _plot = value.Trim();
                }
            }
        }

        /// <summary>
        /// Kept as its own trimmed string, separate from Plot. Nothing here ties the two together
        /// or requires one when the other is set.
        /// </summary>
        private String _plotSource = "";

        [DataMember]
        public String PlotSource
        {
            get
            {
                return _plotSource;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _plotSource = "";
                }
                else
                {
                    _plotSource = value.Trim();
                }
            }
        }

        /// <summary>
        /// The same trim-or-empty rule applies to the summary and, below, to its source and to the
        /// review fields.
        /// </summary>
        private String _plotSummary = "";

        [DataMember]
        public String PlotSummary
        {
            get
            {
                return _plotSummary;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _plotSummary = "";
                }
                else
                {
                    _plotSummary = value.Trim();
                }
            }
        }

        private String _plotSummarySource = "";

        [DataMember]
        public String PlotSummarySource
        {
            get
            {
                return _plotSummarySource;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _plotSummarySource = "";
                }
                else
                {
                    _plotSummarySource = value.Trim();
                }
            }
        }

        private String _review = "";

        [DataMember]
        public String Review
        {
            get
            {
                return _review;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _review = "";
                }
                else
                {
                    _review = value.Trim();
                }
            }
        }

        private String _reviewSource = "";

        [DataMember]
        public String ReviewSource
        {
            get
            {
                return _reviewSource;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    _reviewSource = "";
                }
                else
                {
                    _reviewSource = value.Trim();
                }
            }
        }

        /// <summary>
        /// Defaults to false. A plain pass-through with no link to any other field.
        /// </summary>
        private Boolean _bonus = false;

        [DataMember]
        public Boolean Bonus
        {
            get
            {
                return _bonus;
            }
            set
            {
                _bonus = value;
            }
        }

        /// <summary>
        /// Defaults to 0. The setter accepts any Int64, and nothing here checks it against a series
        /// object.
        /// </summary>
        private Int64 _seriesId = 0;

        [DataMember]
        public Int64 SeriesId
        {
            get
            {
                return _seriesId;
            }
            set
            {
                _seriesId = value;
            }
        }
        
        #endregion Data Members

        #region Stringer

        /// <summary>
        /// Shows the trimmed Title after "Program: ". An empty title gives just "Program: ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder RetValue = new StringBuilder();

            RetValue.Append("Program: ");
            RetValue.Append(Title);
            return RetValue.ToString();
        }

        #endregion Stringer
    }
}
