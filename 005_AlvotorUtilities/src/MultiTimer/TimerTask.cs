/*
 * Models one timed job: a first delay and a later delay in milliseconds, a repeat behavior, a
 * priority, a suspended flag, optional attached data, and subscribers to notify. Each Perform call
 * raises two run counters and then invokes the subscribers from a snapshot taken under a lock, so
 * handlers can be added or removed from other threads while a run is underway. Reset clears only
 * the per-cycle counter and leaves the lifetime total.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace Alvotor.Utilities.MultiTimer {
    public class TimerTask {
        protected int _firstDelayInMSec;

        protected string _name = "TimerTask";
        protected int _subsequentDelayInMSec = 1000;
        protected RepeatBehavior _repeat;
        protected bool _suspended;
        protected long _occurred;
        protected long _occurredTotal;

        protected object _data;

        public string Name {
            get { return _name; }
        }
        public int FirstDelayInMSec {
            get { return _firstDelayInMSec; }
            // Negative values are clamped to zero, so -250 is stored as 0. The field is assigned
            // first and then corrected.
            set {
                _firstDelayInMSec = value;
                if (_firstDelayInMSec < 0) {
                    _firstDelayInMSec = 0;
                }
            }
        }
        public int SubsequentDelayInMSec {
            get { return _subsequentDelayInMSec; }
            set {
                _subsequentDelayInMSec = value;
                if (_subsequentDelayInMSec < 0) {
                    _subsequentDelayInMSec = 0;
                }
            }
        }
        private TaskPriority _priority = TaskPriority.Normal;
        public TaskPriority Priority {
            get { return _priority; }
            set { _priority = value; }
        }
        public RepeatBehavior Repeat {
            get { return _repeat; }
            set { _repeat = value; }
        }
        public bool Suspended {
            get { return _suspended; }
            set { _suspended = value; }
        }
        public long Occurred {
            get { return _occurred; }
        }
        public void Reset() { _occurred = 0; }
        public long OccurredTotal {
            get { return _occurredTotal; }
        }

        public object Data {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// The delays pass through the property setters, so they are clamped. The callback is
        /// optional. A null name becomes empty and any name is trimmed, so "  poll " is stored as
        /// "poll".
        /// </summary>
        public TimerTask(int firstDelayInMSec,
            int subsequentDelayInMSec = 0,
            RepeatBehavior repeatBehavior = RepeatBehavior.Never,
            CallbackDelegate callback = null,
            string name = "TimerTask",
            TaskPriority priority = TaskPriority.Normal,
            object data = null) {
            this.FirstDelayInMSec = firstDelayInMSec;
            this.SubsequentDelayInMSec = subsequentDelayInMSec;
            this.Repeat = repeatBehavior;
            if (callback != null) { this.OnCallback += callback; }
            if (name == null) name = "";
            this._name = name.Trim();
            this.Priority = priority;
            this._data = data;
        }

        public TimerTask(TimeSpan firstDelay, TimeSpan subsequentDelay,
            RepeatBehavior repeatBehavior = RepeatBehavior.Never,
            CallbackDelegate callback = null,
            string name = "TimerTask",
            TaskPriority priority = TaskPriority.Normal,
            object data = null) {
            // The cast drops fractions before clamping, so 1.9 ms becomes 1 and a negative span
            // becomes 0.
            this.FirstDelayInMSec = (int)firstDelay.TotalMilliseconds;
            this.SubsequentDelayInMSec = (int)subsequentDelay.TotalMilliseconds;
            this.Repeat = repeatBehavior;
            if (callback != null) { this.OnCallback += callback; }
            if (name == null) name = "";
            this._name = name.Trim();
            this.Priority = priority;
            this._data = data;
        }

#region Callback from Task
        public delegate void CallbackDelegate(TimerTask task);
        /// <summary>
        /// Guards _onCallback for add, remove and the snapshot in PerformCallback.
        /// </summary>
        protected object _eventLocker = new Object();
        protected CallbackDelegate _onCallback;
        public event CallbackDelegate OnCallback {
            add
            {
                lock (_eventLocker) {
                    _onCallback += value;
                }
            }
            remove
            {
                lock (_eventLocker) {
                    // Removing null detaches every subscriber at once instead of being ignored.
                    if (value == null)
                        _onCallback = null;
                    else
                        _onCallback -= value;
                }
            }
        }

        protected virtual void PerformCallback(TimerTask task) {
            // The delegate is copied under the lock but invoked outside it. A handler that
            // subscribes or unsubscribes therefore does not block, and a concurrent removal cannot
            // clear the delegate between the null check and the call. Handler exceptions propagate
            // to the caller of Perform.
            CallbackDelegate call = null;
            lock (_eventLocker) {
                call = _onCallback;
            }

            if (call != null) {
                call(task);
            }
        }
#endregion

        /// <summary>
        /// Both counters are incremented before the callback, so handlers already see this run
        /// counted. For example, on the first run after Reset, Occurred is 1.
        /// </summary>
        public void Perform() {
            this._occurred++;
            this._occurredTotal++;
            PerformCallback(this);
        }

        /// <summary>
        /// For a task named "poll" with Realtime priority, delays of 500 and 1000, and data set,
        /// this yields: TimerTask "poll"* (Delay First = 500, Subseq = 1000 | the Repeat value's
        /// text | Data).
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder();
            buf.Append("TimerTask \"");
            buf.Append(Name);
            buf.Append("\"");
            if (Priority == TaskPriority.Realtime)
                buf.Append("*");
            buf.Append(" (Delay First = ");
            buf.Append(FirstDelayInMSec);
            buf.Append(", Subseq = ");
            buf.Append(SubsequentDelayInMSec);
            buf.Append(" | ");
            buf.Append(Repeat);
            if (this.Data != null)
                buf.Append(" | Data");
            buf.Append(")");
            return buf.ToString();
        }
    }
}
