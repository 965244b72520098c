/*
 * Base data-contract record for media entries, holding an identifier, created, edited and expiry
 * timestamps and a visibility flag, plus a property-change event. Event subscription, removal and
 * raising share one lock object, and NotifyOnPropertyChanged invokes a snapshot of the handler
 * outside that lock. DeepClone copies every field and then detaches the copy from the original's
 * subscribers and lock.
 */
namespace EltaTo.Media.Generic
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Text;

    using Alvotor.Utilities.Cloning;

    [DataContract(Name = "MediaItem", Namespace = "http://www.vendor.example/draderex/2012")]
    public class MediaItem : IDeepCloneable<MediaItem>, INotifyPropertyChanged
    {
        #region "Events"

        protected PropertyChangedEventHandler _onPropertyChanged;

        private object _eventLocker = new object();

        /// <summary>
        /// A missing lock object is created on first use, which covers instances built by
        /// data-contract deserialization, since it skips field initializers.
        /// </summary>
        protected object EventLocker
        {
            get {
                if (_eventLocker == null) {
                    _eventLocker = new object();
                }
                return _eventLocker;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add {
                lock (EventLocker) {
                    _onPropertyChanged += value;
                }
            }
            // Removing a null handler clears every subscriber at once rather than doing nothing.
            remove {
                lock (EventLocker) {
                    if (value == null) {
                        _onPropertyChanged = null;
                    } else {
                        _onPropertyChanged -= value;
                    }
                }
            }
        }

        protected virtual void NotifyOnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName)) {
                return;
            }

            PropertyChangedEventHandler eventHandler;

            // The handler is copied under the lock and invoked after it is released, so handlers
            // run without holding the lock and a concurrent removal cannot clear the delegate
            // between the null check and the call.
            lock (EventLocker) {
                eventHandler = _onPropertyChanged;
            }

            if (eventHandler != null) {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Lets outside code raise the event; a null or empty name raises nothing.
        /// </summary>
        public void TriggerPropertyChanged(string propertyName)
        {
            NotifyOnPropertyChanged(propertyName);
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// Unset values stay Guid.Empty and DateTime.MinValue, which ToDescriptionString prints as
        /// they are.
        /// </summary>
        private Guid _guid = Guid.Empty;

        [DataMember]
        public Guid Guid
        {
            get {
                return _guid;
            }
            set {
                _guid = value;
            }
        }

        private DateTime _created = DateTime.MinValue;

        [DataMember]
        public DateTime Created
        {
            get {
                return _created;
            }
            set {
                _created = value;
            }
        }

        private DateTime _edited = DateTime.MinValue;

        [DataMember]
        public DateTime Edited
        {
            get {
                return _edited;
            }
            set {
                _edited = value;
            }
        }

        private DateTime _expires = DateTime.MinValue;

        [DataMember]
        public DateTime Expires
        {
            get {
                return _expires;
            }
            set {
                _expires = value;
            }
        }

        private bool _visible = true;

        [DataMember]
        public bool Visible
        {
            get {
                return _visible;
            }
            set {
                _visible = value;
            }
        }

        #endregion

        #region "ToString"

        public override string ToString()
        {
            return Guid.ToString();
        }

        /// <summary>
        /// The result is the guid followed by " C:", " E:" and " X:" timestamps with milliseconds,
        /// then the visibility flag.
        /// </summary>
        public virtual string ToDescriptionString()
        {
            var sb = new StringBuilder();

            sb.Append(ToString());
            sb.Append(" C:");
            sb.Append(Created.ToString("yyyy/MM/dd HH:mm:ss.fff", null));
            sb.Append(" E:");
            sb.Append(Edited.ToString("yyyy/MM/dd HH:mm:ss.fff", null));
            sb.Append(" X:");
            sb.Append(Expires.ToString("yyyy/MM/dd HH:mm:ss.fff", null));
            sb.Append(" V:");
            if (Visible) {
                sb.Append("  V:True");
            } else {
                sb.Append("  V:False");
            }

            return sb.ToString();
        }

        #endregion

        #region "DeepClone"

        public MediaItem DeepClone()
        {
            var clone = (MediaItem) MemberwiseClone();
            // MemberwiseClone copies the handler and lock references, so both are replaced: the
            // clone starts with no subscribers and locks independently of the original.
            clone._onPropertyChanged = null;
            clone._eventLocker = new object();
            return clone;
        }

        #endregion
    }
}
