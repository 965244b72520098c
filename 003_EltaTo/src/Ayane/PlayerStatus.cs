/*
 * Mirrors the last reported state of one remote video player, keyed by its software serial number.
 * Incoming bus messages go through ProcessEX, which checks the sender, then through Process, which
 * matches the URI and sends the body through one of three small parsers into private property
 * setters. Every setter normalizes or clamps its input, stamps LastUpdated and raises
 * PropertyChanged only when the stored value differs, so IsStale and bound views both follow the
 * same updates. ListProperties, Property_ToKey and Property_ToValue expose the state as name, key
 * and text, and DeepClone yields a detached snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Alvotor.Utilities.Cloning;
using EltaTo.SNEBS;

namespace EltaTo.Ayane
{
    /* Demystification of property names to RPC keys is performed in VIPW and ElderaPW
        * clients' user controls.  Therefore, keep property names to RPC keys mapping
        * centralized in the PlayerStatus class.  This way, VIPW and ElderaPW won't need
        * to reinvent the mapping. */

    public class PlayerStatus : IDeepCloneable<PlayerStatus>, INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// Only the two serial numbers are set here. Every other field keeps its initializer (empty
        /// strings, Guid.Empty, zeros, false), and LastUpdated holds the construction time until
        /// the first setter runs.
        /// </summary>
        public PlayerStatus(String swSerialNo, String hwSerialNo)
        {
            this._swSerialNo = swSerialNo;
            this._hwSerialNo = hwSerialNo;
        }

        /// <summary>
        /// Resets the selection and playing identifiers and titles through their setters, so each
        /// change raises its own notification and refreshes LastUpdated. ClearPlayback then resets
        /// the transport and track fields.
        /// </summary>
        private void Initialize()
        {
            // Preselect
            this.Mode = "";
            this.VideoSelectionSeries = Guid.Empty;
            this.VideoSelectionSeriesTitle = "";
            this.VideoSelectionProgram = Guid.Empty;
            this.VideoSelectionProgramTitle = "";

            // Playback
            this.VideoPlayingMedium = Guid.Empty;
            this.VideoPlayingMediumTitle = "";
            this.VideoPlayingProgram = Guid.Empty;
            this.VideoPlayingProgramTitle = "";
            this.ClearPlayback();
        }

        /// <summary>
        /// Resets the transport and track fields to empty or zero through their setters, and each
        /// one that held a non-default value raises PropertyChanged. VideoPlayingMedium calls this
        /// when it becomes Guid.Empty, so a closed medium leaves no leftover position, title or
        /// stream counts.
        /// </summary>
        private void ClearPlayback()
        {
            this.TransportState = "";
            this.TransportSpeed = 0;
            this.Position = 0;
            this.Duration = 0;
            this.Title = 0;
            this.TitleCount = 0;
            this.Chapter = 0;
            this.ChapterCount = 0;
            this.Audio = 0;
            this.AudioCount = 0;
            this.AudioLanguage = "";
            this.Subpic = 0;
            this.SubpicCount = 0;
            this.SubpicLanguage = "";
        }
        #endregion Constructor

        #region Comparing

        /// <summary>
        /// True when the last setter call is older than age. Example: with age 5 seconds and the
        /// clock at 12:00:10, the threshold is 12:00:05, so a LastUpdated of 12:00:04 is stale and
        /// one of 12:00:06 is not. Every setter stamps the time even when the value does not
        /// change, so repeated identical reports still keep the status fresh.
        /// </summary>
        public bool IsStale(TimeSpan age)
        {
            DateTime atLeast = DateTime.Now.Subtract(age);
            return (this.LastUpdated.CompareTo(atLeast) < 0);
        }
        #endregion Comparing

        #region UUIDs

        /// <summary>
        /// Fixed at construction. ProcessEX accepts only messages whose sender serial equals this
        /// one, ignoring case. Within this class the hardware serial appears only in ToString.
        /// </summary>
        public String SwSerialNo { get { return this._swSerialNo; } }
        private String _swSerialNo = "";
        public String HwSerialNo { get { return this._hwSerialNo; } }
        private String _hwSerialNo = "";
        #endregion UUIDs

        #region LastUpdated

        /// <summary>
        /// Every property setter stamps this with DateTime.Now, whether or not the value changed,
        /// and it is never reported as a property change itself. DeepClone copies it, so a snapshot
        /// keeps the time of its source.
        /// </summary>
        public DateTime LastUpdated { get { return this._lastUpdated; } }
        private DateTime _lastUpdated = DateTime.Now;
        #endregion LastUpdated

        #region Preselect Properties

        /// <summary>
        /// Known modes are matched ignoring case and stored in one canonical spelling, so "VIDEO"
        /// and "video" both become "Video". Any other text is stored as received. value must not be
        /// null, because it is dereferenced before it is normalized.
        /// </summary>
        public String Mode {
            get { if (this._mode == null) this._mode = ""; return (this._mode); }
            private set {
                String newValue = value;
                if (value.Equals("Audio", StringComparison.OrdinalIgnoreCase))
                    newValue = "Audio";
                else if (value.Equals("Image", StringComparison.OrdinalIgnoreCase))
                    newValue = "Image";
                else if (value.Equals("Video", StringComparison.OrdinalIgnoreCase))
                    newValue = "Video";
                else if (value.Equals("PlexMC", StringComparison.OrdinalIgnoreCase))
                    newValue = "PlexMC";

                // The check compares against the normalized value, so receiving "audio" while
                // "Audio" is stored raises nothing, though LastUpdated is still refreshed below.
                // The getter turns a null field into "" first, so this comparison never
                // dereferences null.
                bool raiseEvent = !this.Mode.Equals(newValue);
                this._mode = newValue;
                // The stamp is set after the assignment and before the notification, so a handler
                // that reads LastUpdated sees the time of this update.
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Mode");
            }
        }
        private String _mode = "";

        /// <summary>
        /// Follows the same pattern as Mode, with two canonical values, Series and Episode. Other
        /// text passes through unchanged.
        /// </summary>
        public String View {
            get { if (this._view == null) this._view = ""; return (this._view); }
            private set {
                String newValue = value;
                if (value.Equals("Series", StringComparison.OrdinalIgnoreCase))
                    newValue = "Series";
                else if (value.Equals("Episode", StringComparison.OrdinalIgnoreCase))
                    newValue = "Episode";

                bool raiseEvent = !this.View.Equals(newValue);
                this._view = newValue;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("View");
            }
        }
        private String _view = "";

        /// <summary>
        /// Guids compare by value. Guid.Empty means nothing is selected, and it is also what
        /// ParseBodyIntoGuidAndTitle yields for an empty body.
        /// </summary>
        public Guid VideoSelectionSeries {
            get { return (this._videoSelectionSeries); }
            private set {
                bool raiseEvent = !this.VideoSelectionSeries.Equals(value);
                this._videoSelectionSeries = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoSelectionSeries");
            }
        }
        private Guid _videoSelectionSeries = Guid.Empty;

        public Guid VideoSelectionProgram {
            get { return (this._videoSelectionProgram); }
            private set {
                bool raiseEvent = !this.VideoSelectionProgram.Equals(value);
                this._videoSelectionProgram = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoSelectionProgram");
            }
        }
        private Guid _videoSelectionProgram = Guid.Empty;

        /// <summary>
        /// The title setters store value as given. A null value compares unequal to the current
        /// text, so it notifies, and the getter then reports "" in its place.
        /// </summary>
        public String VideoSelectionSeriesTitle {
            get { if (this._videoSelectionSeriesTitle == null) this._videoSelectionSeriesTitle = ""; return (this._videoSelectionSeriesTitle); }
            private set {
                bool raiseEvent = !this.VideoSelectionSeriesTitle.Equals(value);
                this._videoSelectionSeriesTitle = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoSelectionSeriesTitle");
            }
        }
        private String _videoSelectionSeriesTitle = "";

        public String VideoSelectionProgramTitle {
            get { if (this._videoSelectionProgramTitle == null) this._videoSelectionProgramTitle = ""; return (this._videoSelectionProgramTitle); }
            private set {
                bool raiseEvent = !this.VideoSelectionProgramTitle.Equals(value);
                this._videoSelectionProgramTitle = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoSelectionProgramTitle");
            }
        }
        private String _videoSelectionProgramTitle = "";
        #endregion Preselect Properties

        #region Playing Properties

        /// <summary>
        /// Setting Guid.Empty also runs ClearPlayback before this property's own notification.
        /// Listeners therefore see the transport, position and track fields drop to their defaults
        /// first and VideoPlayingMedium change last. A non-empty medium leaves those fields
        /// untouched.
        /// </summary>
        public Guid VideoPlayingMedium {
            get { return (this._videoPlayingMedium); }
            private set {
                bool raiseEvent = !this.VideoPlayingMedium.Equals(value);
                this._videoPlayingMedium = value;
                if (this._videoPlayingMedium.Equals(Guid.Empty))
                    this.ClearPlayback();
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoPlayingMedium");
            }
        }
        private Guid _videoPlayingMedium = Guid.Empty;

        public Guid VideoPlayingProgram {
            get { return (this._videoPlayingProgram); }
            private set {
                bool raiseEvent = !this.VideoPlayingProgram.Equals(value);
                this._videoPlayingProgram = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoPlayingProgram");
            }
        }
        private Guid _videoPlayingProgram = Guid.Empty;

        public String VideoPlayingMediumTitle {
            get { if (this._videoPlayingMediumTitle == null) this._videoPlayingMediumTitle = ""; return (this._videoPlayingMediumTitle); }
            private set {
                bool raiseEvent = !this.VideoPlayingMediumTitle.Equals(value);
                this._videoPlayingMediumTitle = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoPlayingMediumTitle");
            }
        }
        private String _videoPlayingMediumTitle = "";

        public String VideoPlayingProgramTitle {
            get { if (this._videoPlayingProgramTitle == null) this._videoPlayingProgramTitle = ""; return (this._videoPlayingProgramTitle); }
            private set {
                bool raiseEvent = !this.VideoPlayingProgramTitle.Equals(value);
                this._videoPlayingProgramTitle = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("VideoPlayingProgramTitle");
            }
        }
        private String _videoPlayingProgramTitle = "";
        #endregion Playing Properties

        #region Transport Properties

        /// <summary>
        /// Canonical spellings are Play, Pause, Stop and Close, matched ignoring case. Other text
        /// passes through unchanged.
        /// </summary>
        public String TransportState {
            get { if (this._transportState == null) this._transportState = ""; return (this._transportState); }
            private set {
                String newValue = value;
                if (value.Equals("Play", StringComparison.OrdinalIgnoreCase))
                    newValue = "Play";
                else if (value.Equals("Pause", StringComparison.OrdinalIgnoreCase))
                    newValue = "Pause";
                else if (value.Equals("Stop", StringComparison.OrdinalIgnoreCase))
                    newValue = "Stop";
                else if (value.Equals("Close", StringComparison.OrdinalIgnoreCase))
                    newValue = "Close";

                bool raiseEvent = !this.TransportState.Equals(newValue);
                this._transportState = newValue;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("TransportState");
            }
        }
        private String _transportState = "";

        /// <summary>
        /// Compared with ==, so an exact repeat of the same speed raises nothing. Process sets this
        /// only when the body parses as a double.
        /// </summary>
        public double TransportSpeed {
            get { return (this._transportSpeed); }
            private set {
                bool raiseEvent = !(this.TransportSpeed == value);
                this._transportSpeed = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("TransportSpeed");
            }
        }
        private double _transportSpeed = 0;

        /// <summary>
        /// Negative positions are stored as 0. The change check uses the incoming value before
        /// clamping, so -5 arriving while 0 is stored still notifies, even though the stored value
        /// stays 0.
        /// </summary>
        public Int64 Position {
            get { return (this._position); }
            private set {
                bool raiseEvent = !(this.Position == value);
                this._position = value;
                if (this._position < 0) this._position = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Position");
            }
        }
        private Int64 _position = 0;

        /// <summary>
        /// Clamped the same way as Position. Both position messages and duration messages write it.
        /// </summary>
        public Int64 Duration {
            get { return (this._duration); }
            private set {
                bool raiseEvent = !(this.Duration == value);
                this._duration = value;
                if (this._duration < 0) this._duration = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Duration");
            }
        }
        private Int64 _duration = 0;
        #endregion Transport Properties

        #region Title Properties

        /// <summary>
        /// The Title, Chapter, Audio and Subpic indices and their counts all follow this pattern:
        /// negatives become 0. 0 is also what the parsers give when a number is missing or
        /// unreadable.
        /// </summary>
        public int Title {
            get { return (this._title); }
            private set {
                bool raiseEvent = !(this.Title == value);
                this._title = value;
                if (this._title < 0) this._title = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Title");
            }
        }
        private int _title = 0;

        public int TitleCount {
            get { return (this._titleCount); }
            private set {
                bool raiseEvent = !(this.TitleCount == value);
                this._titleCount = value;
                if (this._titleCount < 0) this._titleCount = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("TitleCount");
            }
        }
        private int _titleCount = 0;
        #endregion Title Properties

        #region Chapter Properties

        public int Chapter {
            get { return (this._chapter); }
            private set {
                bool raiseEvent = !(this.Chapter == value);
                this._chapter = value;
                if (this._chapter < 0) this._chapter = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Chapter");
            }
        }
        private int _chapter = 0;

        public int ChapterCount {
            get { return (this._chapterCount); }
            private set {
                bool raiseEvent = !(this.ChapterCount == value);
                this._chapterCount = value;
                if (this._chapterCount < 0) this._chapterCount = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("ChapterCount");
            }
        }
        private int _chapterCount = 0;
        #endregion Chapter Properties

        #region Audio Properties

        public int Audio {
            get { return (this._audio); }
            private set {
                bool raiseEvent = !(this.Audio == value);
                this._audio = value;
                if (this._audio < 0) this._audio = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Audio");
            }
        }
        private int _audio = 0;

        public int AudioCount {
            get { return (this._audioCount); }
            private set {
                bool raiseEvent = !(this.AudioCount == value);
                this._audioCount = value;
                if (this._audioCount < 0) this._audioCount = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("AudioCount");
            }
        }
        private int _audioCount = 0;

        /// <summary>
        /// Filled from the text after the bar in an audio message body, and "" when the body has no
        /// bar.
        /// </summary>
        public String AudioLanguage {
            get { if (this._audioLanguage == null) this._audioLanguage = ""; return (this._audioLanguage); }
            private set {
                bool raiseEvent = !this.AudioLanguage.Equals(value);
                this._audioLanguage = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("AudioLanguage");
            }
        }
        private String _audioLanguage = "";
        #endregion Audio Properties

        #region Subpicture Properties

        public int Subpic {
            get { return (this._subpic); }
            private set {
                bool raiseEvent = !(this.Subpic == value);
                this._subpic = value;
                if (this._subpic < 0) this._subpic = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Subpic");
            }
        }
        private int _subpic = 0;

        public int SubpicCount {
            get { return (this._subpicCount); }
            private set {
                bool raiseEvent = !(this.SubpicCount == value);
                this._subpicCount = value;
                if (this._subpicCount < 0) this._subpicCount = 0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("SubpicCount");
            }
        }
        private int _subpicCount = 0;

        public String SubpicLanguage {
            get { if (this._subpicLanguage == null) this._subpicLanguage = ""; return (this._subpicLanguage); }
            private set {
                bool raiseEvent = !this.SubpicLanguage.Equals(value);
                this._subpicLanguage = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("SubpicLanguage");
            }
        }
        private String _subpicLanguage = "";
        #endregion Subpicture Properties

        #region Rip Properties

        /// <summary>
        /// Gates RipProgress in Process: progress messages change the percentage only while this is
        /// true.
        /// </summary>
        public bool Ripping {
            get { return (this._ripping); }
            private set {
                bool raiseEvent = !(this.Ripping == value);
                this._ripping = value;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("Ripping");
            }
        }
        private bool _ripping = false;
        /// <summary>
        /// Unlike the other title setters, this one turns null or empty input into "" right away.
        /// Rip completion passes null, which compares unequal to the current text, so it always
        /// notifies, even when the title was already "".
        /// </summary>
        public String RipTitle {
            get { if (this._ripTitle == null) this._ripTitle = ""; return (this._ripTitle); }
            private set {
                bool raiseEvent = !this.RipTitle.Equals(value);
                this._ripTitle = value;
                if (String.IsNullOrEmpty(this._ripTitle)) this._ripTitle = "";
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("RipTitle");
            }
        }
        private String _ripTitle = "";

        /// <summary>
        /// Kept within 0 to 100. Process divides the reported number by 100 before storing it, so a
        /// body of "50" is stored as 0.5 and "-3" as 0.
        /// </summary>
        public double RipProgress {
            get { return (this._ripProgress); }
            private set {
                bool raiseEvent = !(this.RipProgress == value);
                this._ripProgress = value;
                if (this._ripProgress < 0.0) this._ripProgress = 0.0;
                if (this._ripProgress > 100.0) this._ripProgress = 100.0;
                this._lastUpdated = DateTime.Now;
                if (raiseEvent) this.NotifyOnPropertyChanged("RipProgress");
            }
        }
        private double _ripProgress = 0.0;
        #endregion Rip Properties

        #region Locking

        /// <summary>
        /// Guards the handler delegate for subscribe, unsubscribe and the snapshot taken before
        /// raising. The null check recreates the object if the field is ever null, and DeepClone
        /// gives each clone its own instance.
        /// </summary>
        protected Object EventLocker
        {
            get
            {
                if (this._eventLocker == null) this._eventLocker = new Object();
                return (this._eventLocker);
            }
        }
        private Object _eventLocker = new Object();
        #endregion Locking

        #region INotifyPropertyChanged Conformance

        /// <summary>
        /// Handlers are combined and removed under EventLocker, so concurrent subscribers do not
        /// overwrite each other's changes to the delegate chain.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { lock (this.EventLocker) this._onPropertyChanged += value; }
            remove
            {
                lock (this.EventLocker)
                {
                    // Removing null detaches every subscriber at once rather than doing nothing.
                    if (value == null)
                        this._onPropertyChanged = null;
                    else
                        this._onPropertyChanged -= value;
                }
            }
        }
        private PropertyChangedEventHandler _onPropertyChanged = null;

        /// <summary>
        /// The handler chain is copied under the lock and invoked outside it. A handler that
        /// subscribes, unsubscribes or triggers another property change therefore runs without
        /// holding the lock. An unsubscribe racing with this call cannot clear the delegate between
        /// the null check and the call. Handlers run synchronously on the thread that called the
        /// setter.
        /// </summary>
        protected virtual void NotifyOnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler notificationHandler;
            lock (this.EventLocker)
                notificationHandler = this._onPropertyChanged;

            if (notificationHandler != null)
                notificationHandler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged Conformance

        #region IDeepCloneable<PlayerStatus> Conformance

        /// <summary>
        /// Builds a one-line label: the software serial, the hardware serial in parentheses when
        /// present, then the last update time. Example: SwSerialNo "S1" and HwSerialNo "H1" give
        /// "S1 (H1) [3:04:05 PM]", with the time formatted by the current culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this.SwSerialNo);
            if (!String.IsNullOrEmpty(this.HwSerialNo))
            {
                builder.Append(" (");
                builder.Append(this.HwSerialNo);
                builder.Append(")");
            }

            builder.Append(" [");
            builder.Append(this.LastUpdated.ToLongTimeString());
            builder.Append("]");

            return (builder.ToString());
        }

        /// <summary>
        /// Deep-clones the current PlayerStatus object.
        /// </summary>
        /// <returns>A deep-clone of the current PlayerStatus object.</returns>
        public PlayerStatus DeepClone()
        {
            // MemberwiseClone copies every field. Apart from the two replaced below, the fields
            // are strings, which are immutable, or value types, so no mutable state is shared with
            // the source.
            PlayerStatus clone = (PlayerStatus)this.MemberwiseClone();
            // A fresh lock, so locking on the clone never contends with the source.
            clone._eventLocker = new Object();
            // The clone starts with no subscribers. Otherwise changes to the snapshot would reach
            // the original's listeners, with the clone as sender.
            clone._onPropertyChanged = null;
            return (clone);
        }
        #endregion IDeepCloneable<PlayerStatus> Conformance

        #region Processing: Envelope

        /// <summary>
        /// Applies a message only if it came from this player. Returns false without changing
        /// anything when the message, URI, sender or sender serial is missing. It also returns
        /// false when the service class is not the video renderer, when the service ID is neither
        /// the renderer nor the engine one, or when the sender serial differs from SwSerialNo.
        /// Otherwise it returns the result of Process on the URI and the body text. A null
        /// playerStatus throws instead.
        /// </summary>
        public static bool ProcessEX(PlayerStatus playerStatus, SNEBSMessage message)
        {
            if (playerStatus == null)
                throw new ArgumentNullException("playerStatus");

            // A missing message is treated as not applicable rather than as an error.
            if (message == null) return (false);
            if (message.URI == null) return (false);
            if (message.From == null) return (false);

            if (String.IsNullOrEmpty(message.From.SwSerialNo)) return (false);

            // Service class and ID comparisons ignore case, like the serial check below.
            if (!message.From.SvcClass.Equals(SNEBSConstants.SNEBS_SERVICE_CLASS_VIDEORENDERER, StringComparison.OrdinalIgnoreCase)) return (false);
            if (!message.From.SvcID.Equals(SNEBSConstants.SNEBS_SERVICE_ID_AYANEVIDEORENDERER, StringComparison.OrdinalIgnoreCase) &&
                    !message.From.SvcID.Equals(SNEBSConstants.SNEBS_SERVICE_ID_AYANEVIDEOENGINE, StringComparison.OrdinalIgnoreCase)) return (false);

            if (!playerStatus.SwSerialNo.Equals(message.From.SwSerialNo, StringComparison.OrdinalIgnoreCase)) return (false);
            return (PlayerStatus.Process(playerStatus, message.URI, message.BodyAsString));
        }
        #endregion Processing: Envelope

        #region Processing: Main

        /// <summary>
        /// Applies one state update. The URI is compared, ignoring case, against the known player
        /// URIs in order, and the first match decides how data is parsed and which setters run.
        /// Returns false for a null, empty or unknown URI and for a speed body that does not parse.
        /// Every other matched URI returns true, even when no stored value changed. Setters raise
        /// their notifications during this call.
        /// </summary>
        public static bool Process(PlayerStatus playerStatus, String uri, String data)
        {
            if (playerStatus == null) throw new ArgumentNullException("playerStatus");
            if (String.IsNullOrEmpty(uri)) return (false);
            bool changedSomething = false;

            if (uri.Equals(SNEBSURI.PLAYER_MODE_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                playerStatus.Mode = data;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_VIEW_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                playerStatus.View = data;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_VIDEO_SELECTION_CHANGED_SERIES, StringComparison.OrdinalIgnoreCase))
            {
                Guid guid = Guid.Empty;
                String title = "";
                // The body is "guid|title" or a bare guid, and an empty body yields Guid.Empty and
                // "". The GUID is set before the title, so listeners briefly see the new
                // identifier with the previous title.
                PlayerStatus.ParseBodyIntoGuidAndTitle(data, out guid, out title);
                playerStatus.VideoSelectionSeries = guid;
                playerStatus.VideoSelectionSeriesTitle = title;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_VIDEO_SELECTION_CHANGED_PROGRAM, StringComparison.OrdinalIgnoreCase))
            {
                Guid guid = Guid.Empty;
                String title = "";
                PlayerStatus.ParseBodyIntoGuidAndTitle(data, out guid, out title);
                playerStatus.VideoSelectionProgram = guid;
                playerStatus.VideoSelectionProgramTitle = title;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_MEDIUM_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                Guid guid = Guid.Empty;
                String title = "";
                PlayerStatus.ParseBodyIntoGuidAndTitle(data, out guid, out title);
                // Setting Guid.Empty here clears the transport and track fields before the medium
                // title is updated.
                playerStatus.VideoPlayingMedium = guid;
                playerStatus.VideoPlayingMediumTitle = title;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_PROGRAM_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                Guid guid = Guid.Empty;
                String title = "";
                PlayerStatus.ParseBodyIntoGuidAndTitle(data, out guid, out title);
                playerStatus.VideoPlayingProgram = guid;
                playerStatus.VideoPlayingProgramTitle = title;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_TRANSPORT_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                playerStatus.TransportState = data;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_SPEED_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                // If Double.Parse rejects the body, which it parses with the current culture, the
                // speed stays unchanged and Process returns false.
                try
                {
                    double doubleValue = Double.Parse(data);
                    playerStatus.TransportSpeed = doubleValue;
                    changedSomething = true;
                }
                catch { }
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_POSITION_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                long position = 0;
                long duration = 0;
                // A body of "1200/5400" sets Position to 1200 and Duration to 5400. A body without
                // a slash sets Position and resets Duration to 0.
                PlayerStatus.ParseBodyIntoPositionAndDuration(data, out position, out duration);
                playerStatus.Position = position;
                playerStatus.Duration = duration;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_DURATION_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                long position = 0;
                long duration = 0;
                // The out arguments are passed in swapped order, so the number before any slash,
                // or the whole body, lands in duration. "5400" stores a Duration of 5400 and
                // "100/5400" stores 100. Position is not touched.
                PlayerStatus.ParseBodyIntoPositionAndDuration(data, out duration, out position);
                playerStatus.Duration = duration;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_TITLE_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                int title = 0;
                int titleCount = 0;
                String language = "";
                // A body like "2/5|eng" gives title 2 of 5. The language part is parsed but not
                // stored for titles or chapters.
                PlayerStatus.ParseBodyIntoIndexCountAndLanguage(data, out title, out titleCount, out language);
                playerStatus.Title = title;
                playerStatus.TitleCount = titleCount;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_CHAPTER_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                int chapter = 0;
                int chapterCount = 0;
                String language = "";
                PlayerStatus.ParseBodyIntoIndexCountAndLanguage(data, out chapter, out chapterCount, out language);
                playerStatus.Chapter = chapter;
                playerStatus.ChapterCount = chapterCount;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_AUDIO_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                int audio = 0;
                int audioCount = 0;
                String language = "";
                // Audio and subpicture messages also store the language text after the bar.
                PlayerStatus.ParseBodyIntoIndexCountAndLanguage(data, out audio, out audioCount, out language);
                playerStatus.Audio = audio;
                playerStatus.AudioCount = audioCount;
                playerStatus.AudioLanguage = language;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_ENGINE_SUBPIC_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                int subpic = 0;
                int subpicCount = 0;
                String language = "";
                PlayerStatus.ParseBodyIntoIndexCountAndLanguage(data, out subpic, out subpicCount, out language);
                playerStatus.Subpic = subpic;
                playerStatus.SubpicCount = subpicCount;
                playerStatus.SubpicLanguage = language;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_RIP_STARTED, StringComparison.OrdinalIgnoreCase))
            {
                // The flag is set before the title. RipProgress keeps whatever it held until the
                // first progress message.
                playerStatus.Ripping = true;
                playerStatus.RipTitle = data;
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_RIP_PROGRESS, StringComparison.OrdinalIgnoreCase))
            {
                // Progress that arrives while not ripping is ignored but still counts as handled.
                // An unparseable body resets the percentage to 0 rather than keeping the last
                // value.
                if (playerStatus.Ripping)
                {
                    try
                    {
                        double doubleValue = Double.Parse(data);
                        // Example: a body of "4200" stores 42.
                        playerStatus.RipProgress = doubleValue / 100;
                    }
                    catch { playerStatus.RipProgress = 0; }
                }
                changedSomething = true;
            }
            else if (uri.Equals(SNEBSURI.PLAYER_RIP_COMPLETE, StringComparison.OrdinalIgnoreCase))
            {
                // Ripping, the title and the percentage all return to their defaults, and each
                // raises PropertyChanged if it was not already at its default; the title always
                // notifies.
                playerStatus.Ripping = false;
                playerStatus.RipTitle = null;
                playerStatus.RipProgress = 0;
                changedSomething = true;
            }

            return (changedSomething);
        }
        #endregion Processing: Main

        #region Processing: Utility

        /// <summary>
        /// Splits at the first "|". The text before it must be a GUID, and everything after it,
        /// including any further bars, is the title. A body with no bar yields title "".
        /// </summary>
        private static void ParseBodyIntoGuidAndTitle(String body, out Guid guid, out String title)
        {
            guid = Guid.Empty;
            title = "";
            if (String.IsNullOrEmpty(body)) return;
            int index = body.IndexOf("|");

            if (index > -1)
            {
                // A malformed GUID makes the Guid constructor throw FormatException. Process does
                // not catch it, so the exception reaches the caller before any setter in that
                // branch runs.
                guid = new Guid(body.Substring(0, index));
                title = body.Substring(index + 1);
            }
            else guid = new Guid(body);
        }

        /// <summary>
        /// Splits "position/duration" at the first slash. Int64.TryParse sets its output to 0 on
        /// failure, so "abc/5400" yields position 0 and duration 5400 instead of throwing.
        /// </summary>
        private static void ParseBodyIntoPositionAndDuration(String body, out long position, out long duration)
        {
            position = 0;
            duration = 0;
            if (String.IsNullOrEmpty(body)) return;
            int index = body.IndexOf("/");
            if (index > -1)
            {
                Int64.TryParse(body.Substring(index + 1), out duration);
                Int64.TryParse(body.Substring(0, index), out position);
            }
            else Int64.TryParse(body, out position);
        }

        /// <summary>
        /// Accepts "index/count|language", with each part optional. "3" gives index 3, "3/8" adds
        /// count 8, and any text after the first bar becomes the language. Unreadable numbers
        /// become 0.
        /// </summary>
        private static void ParseBodyIntoIndexCountAndLanguage(String body, out int index, out int count, out String language)
        {
            index = 0;
            count = 0;
            language = "";
            if (String.IsNullOrEmpty(body)) return;
            int languagePosition = body.IndexOf("|");
            if (languagePosition > -1)
            {
                language = body.Substring(languagePosition + 1);
                body = body.Substring(0, languagePosition);
            }

            // The index out parameter temporarily holds the slash position here, and the final
            // TryParse in either branch overwrites it. The count must therefore be parsed first,
            // while the slash position is still available.
            index = body.IndexOf("/");
            if (index > -1)
            {
                Int32.TryParse(body.Substring(index + 1), out count);
                Int32.TryParse(body.Substring(0, index), out index);
            }
            else Int32.TryParse(body, out index);
        }
        #endregion Processing: Utility

        #region Property <-> RPC Key

        /// <summary>
        /// Returns a fresh list on each call, so callers may modify it. The 27 names match the
        /// strings passed to NotifyOnPropertyChanged and those Property_ToValue recognizes. The
        /// serial numbers and LastUpdated are not included.
        /// </summary>
        public List<String> ListProperties()
        {
            return (new List<String>(new String[] {
                    "Mode",
                    "View",
                    "VideoSelectionSeries",
                    "VideoSelectionProgram",
                    "VideoSelectionSeriesTitle",
                    "VideoSelectionProgramTitle",
                    "VideoPlayingMedium",
                    "VideoPlayingProgram",
                    "VideoPlayingMediumTitle",
                    "VideoPlayingProgramTitle",
                    "TransportState",
                    "TransportSpeed",
                    "Position",
                    "Duration",
                    "Title",
                    "TitleCount",
                    "Chapter",
                    "ChapterCount",
                    "Audio",
                    "AudioCount",
                    "AudioLanguage",
                    "Subpic",
                    "SubpicCount",
                    "SubpicLanguage",
                    "Ripping",
                    "RipTitle",
                    "RipProgress"
            }));
        }

        /// <summary>
        /// Matches the exact property name, case-sensitive. Names without an entry, such as Mode,
        /// Position or Title, come back unchanged as their own key, and so does any unknown name.
        /// propertyName must not be null.
        /// </summary>
        public String Property_ToKey(String propertyName)
        {
            if (propertyName.Equals("VideoSelectionSeries"))        return ("Selected/Series");
            if (propertyName.Equals("VideoSelectionProgram"))       return ("Selected/Program");
            if (propertyName.Equals("VideoSelectionSeriesTitle"))   return ("Selected/Series/Title");
            if (propertyName.Equals("VideoSelectionProgramTitle"))  return ("Selected/Program/Title");
            if (propertyName.Equals("VideoPlayingMedium"))          return ("Playing/Medium");
            if (propertyName.Equals("VideoPlayingProgram"))         return ("Playing/Program");
            if (propertyName.Equals("VideoPlayingMediumTitle"))     return ("Playing/Medium/Title");
            if (propertyName.Equals("VideoPlayingProgramTitle"))    return ("Playing/Program/Title");
            if (propertyName.Equals("TransportState"))              return ("Transport/State");
            if (propertyName.Equals("TransportSpeed"))              return ("Transport/Speed");
            if (propertyName.Equals("TitleCount"))                  return ("Title/Count");
            if (propertyName.Equals("ChapterCount"))                return ("Chapter/Count");
            if (propertyName.Equals("AudioCount"))                  return ("Audio/Count");
            if (propertyName.Equals("AudioLanguage"))               return ("Audio/Language");
            if (propertyName.Equals("Subpic"))                      return ("Subpicture");
            if (propertyName.Equals("SubpicCount"))                 return ("Subpicture/Count");
            if (propertyName.Equals("SubpicLanguage"))              return ("Subpicture/Language");
            if (propertyName.Equals("Ripping"))                     return ("Rip");
            if (propertyName.Equals("RipTitle"))                    return ("Rip/Title");
            if (propertyName.Equals("RipProgress"))                 return ("Rip/Progress");
            return (propertyName);
        }

        /// <summary>
        /// Renders the current value as text: strings as stored, GUIDs in the standard hyphenated
        /// form, numbers in the current culture's format and booleans as "True" or "False". An
        /// unknown or differently cased name yields "".
        /// </summary>
        public String Property_ToValue(String propertyName)
        {
            if (propertyName.Equals("Mode"))                    return (this.Mode);
            if (propertyName.Equals("View"))                    return (this.View);
            if (propertyName.Equals("VideoSelectionSeries"))    return (this.VideoSelectionSeries.ToString());
            if (propertyName.Equals("VideoSelectionProgram"))   return (this.VideoSelectionProgram.ToString());
            if (propertyName.Equals("VideoSelectionSeriesTitle"))   return (this.VideoSelectionSeriesTitle);
            if (propertyName.Equals("VideoSelectionProgramTitle"))  return (this.VideoSelectionProgramTitle);
            if (propertyName.Equals("VideoPlayingMedium"))      return (this.VideoPlayingMedium.ToString());
            if (propertyName.Equals("VideoPlayingProgram"))     return (this.VideoPlayingProgram.ToString());
            if (propertyName.Equals("VideoPlayingMediumTitle")) return (this.VideoPlayingMediumTitle);
            if (propertyName.Equals("VideoPlayingProgramTitle"))return (this.VideoPlayingProgramTitle);
            if (propertyName.Equals("TransportState"))          return (this.TransportState);
            if (propertyName.Equals("TransportSpeed"))          return (this.TransportSpeed.ToString());
            if (propertyName.Equals("Position"))                return (this.Position.ToString());
            if (propertyName.Equals("Duration"))                return (this.Duration.ToString());
            if (propertyName.Equals("Title"))                   return (this.Title.ToString());
            if (propertyName.Equals("TitleCount"))              return (this.TitleCount.ToString());
            if (propertyName.Equals("Chapter"))                 return (this.Chapter.ToString());
            if (propertyName.Equals("ChapterCount"))            return (this.ChapterCount.ToString());
            if (propertyName.Equals("Audio"))                   return (this.Audio.ToString());
            if (propertyName.Equals("AudioCount"))              return (this.AudioCount.ToString());
            if (propertyName.Equals("AudioLanguage"))           return (this.AudioLanguage);
            if (propertyName.Equals("Subpic"))                  return (this.Subpic.ToString());
            if (propertyName.Equals("SubpicCount"))             return (this.SubpicCount.ToString());
            if (propertyName.Equals("SubpicLanguage"))          return (this.SubpicLanguage);
            if (propertyName.Equals("Ripping"))                 return (this.Ripping.ToString());
            if (propertyName.Equals("RipTitle"))                return (this.RipTitle.ToString());
            if (propertyName.Equals("RipProgress"))             return (this.RipProgress.ToString());
            return ("");
        }
        #endregion Property <-> RPC Key
    }
}
