/*
 * Represents a video series whose title and description are set directly, while its creation time,
 * expiry and visibility come from its programs through an embedded VProgramAggregateInformation.
 * Callers pass the programs to _Aggregate, which recomputes the aggregate and copies the returned
 * dates and flag into the base item. The Created, Expires and Visible members here hide the base
 * ones with read-only versions that are excluded from serialization, so code holding a VSeries
 * reference cannot assign them. DeepClone gives each copy its own aggregate.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Alvotor.Utilities.Cloning;
using Alvotor.Utilities.Extensions;
using EltaTo.Media.Generic;
using PC = EltaTo.Media.Properties.Resources;

#endregion

namespace EltaTo.Media.Video
{             
    //-----------------------------------------------------------------------

    [DataContract(Name = "VSeries", Namespace = Constants.NS_2012)]
    public class VSeries : MediaItemWithArt, IDeepCloneable<VSeries>
    {
	    #region Public Properties

	    /// <summary>
	    /// Read-only and not serialized under this name; its value is set by _Aggregate through
	    /// base.Created.
	    /// </summary>
	    [IgnoreDataMember]
	    new public DateTime Created
	    {
		    get { return base.Created; }
	    }

	    [IgnoreDataMember]
	    new public DateTime Expires
	    {
		    get { return base.Expires; }
	    }

	    [IgnoreDataMember]
	    new public bool Visible
	    {
		    get { return base.Visible; }
	    }

        [DataMember]
        public bool AllowRefresh
        {
            get { return this._allowRefresh; }
            set { this._allowRefresh = value; }
        }
        [DataMember]
        public bool AllowDelete
        {
            get { return this._allowDelete; }
            set { this._allowDelete = value; }
        }

        /// <summary>
        /// Returns the ID assigned in the video provider database. Negative values are stored as 0.
        /// </summary>
        [DataMember]
        public long VDBID
        {
            get { return this._vdbID; }
            set
            {
                // The guard rejects negative ids on every assignment, including the one made when
                // the object is deserialized through this member.
                _vdbID = value < 0 ? 0 : value;
            }
        }

        [DataMember]
        public String Title
        {
            get { return this._title; }
            // Null becomes an empty string and surrounding whitespace is trimmed; TitleDisplay,
            // Description and DescriptionSource follow the same rule.
            set { this._title = value == null ? "" : value.Trim(); }
        }

        [DataMember]
        public String TitleDisplay
        {
            // An empty display title falls back to Title, so TitleDisplay reads empty only when
            // Title is empty too.
            get { return this._titleDisplay.Equals("") ? Title : this._titleDisplay; }
            set { this._titleDisplay = value == null ? "" : value.Trim(); }
        }

        [DataMember]
        public String Description
        {
            get { return this._description; }
            set { this._description = value == null ? "" : value.Trim(); }
        }

        [DataMember]
        public String DescriptionSource
        {
            get { return this._descriptionSource; }
            set { this._descriptionSource = value == null ? "" : value.Trim(); }
        }

	    public VProgramAggregateInformation Aggregate
	    {
		    // Exposes the embedded aggregate object, which _Aggregate refills in place rather than
		    // replacing.
		    get { return this._aggregate; }
	    }

	    #endregion

	    #region Process

        public void _Aggregate(IEnumerable<VProgram> programs)
        {
            DateTime created, edited, expires;
            bool visible;
            // The edited time is received only because the out parameter has to be supplied.
            this._aggregate.Aggregate(programs, out created, out edited, out expires, out visible);

            base.Created = created;
            //programs should not modify edited
            base.Expires = expires;
            base.Visible = visible;
        }

        #endregion

	    #region Ignored (non-persistent)

        private bool _allowRefresh = true;

        private bool _allowDelete = true;

	    #endregion

        #region Variables

        private long _vdbID = 0;

        private string _title = "";

        private string _titleDisplay = "";

        private string _description = "";

        private string _descriptionSource = "";

        [DataMember] //this is private and persistent because we don't want direct access. However, we do want to save the calculated result.
        private VProgramAggregateInformation _aggregate = new VProgramAggregateInformation();

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments go through the property setters, so null or padded values are normalized.
        /// </summary>
        public VSeries(String title = "", String titleDisplay ="")
        {
            this.Title = title;
            this.TitleDisplay = titleDisplay;
        }

        #endregion

        #region Display

        public override string ToString()
        {
            // Wraps the title in quotes ahead of the base description.
            return "\"" + this.Title + "\" (" + base.ToString() + ")";
        }

        #endregion

	    #region Standard Interfaces

        public VSeries DeepClone()
        {
            VSeries v = (VSeries)this.MemberwiseClone();
            // MemberwiseClone also copies _onPropertyChanged, so it is cleared to keep the clone
            // from holding the original's handlers, and the aggregate is then deep-cloned so the
            // two series do not share it.
            v._onPropertyChanged = null;

            //DateTime = value copy so don't need extra handling
            v._aggregate = this._aggregate.DeepClone();

            return v;
        }

	    #endregion
    }

    //-----------------------------------------------------------------------
}
