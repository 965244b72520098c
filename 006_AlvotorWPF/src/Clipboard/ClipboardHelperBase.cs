/*
 * Runs a clipboard action that a subclass supplies in Perform on a new background STA thread, and
 * retries it when it throws. Execute returns as soon as the thread starts. Success and Exception
 * are written later from that thread, so reading them right after Execute can show earlier values.
 * NumberOfRetries is read once when the thread begins, and RetryDelay is read again on each
 * attempt. Subclasses set Op in their constructors to say which payload they handle.
 */
using System;
using System.Threading;

namespace Alvotor.WPF.Clipboard
{
    // ----------------------------------------------------------------------------------------------
    public abstract class ClipboardHelperBase
    {
        #region Public enums
        // ------------------------------------------------------------------------------------------
        public enum Operation
        {
            /// <summary>
            /// These name the payload kind a subclass places; the base class never branches on them
            /// itself.
            /// </summary>
            Text,
            Image
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region private fields
        // ------------------------------------------------------------------------------------------
        private Operation _operation;
        /// <summary>
        /// Counts retries after the first attempt, so the default 10 allows up to 11 calls to
        /// Perform.
        /// </summary>
        private int _numberOfRetries = 10;
        private TimeSpan _retryDelay = TimeSpan.FromMilliseconds(100);
        private bool _success = false;
        /// <summary>
        /// Holds the last exception thrown by Perform and is not cleared when a later attempt
        /// succeeds.
        /// </summary>
        private Exception _exception = null;
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Public properties
        // ------------------------------------------------------------------------------------------
        public Operation Op
        {
            get { return _operation; }
            protected set { _operation = value; }
        }


        public int NumberOfRetries
        {
            get { return _numberOfRetries; }
            set { _numberOfRetries = value; }
        }


        public TimeSpan RetryDelay
        {
            get { return _retryDelay; }
            set { _retryDelay = value; }
        }


        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }


        public Exception Exception
        {
            get { return _exception; }
            private set { _exception = value; }
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Protected abstract method(s)
        // ------------------------------------------------------------------------------------------
        protected abstract void Perform();
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Constructor(s)
        // ------------------------------------------------------------------------------------------
        protected ClipboardHelperBase()
        { }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Public method(s)
        // ------------------------------------------------------------------------------------------
        public void Execute()
        {
            // WPF clipboard calls need an STA thread. The background flag stops a pending retry
            // loop from keeping the process alive at exit.
            var thread = new Thread(DoThis) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Private methods
        // ------------------------------------------------------------------------------------------
        private void DoThis()
        {
            bool success = false;
            int numberOfRetries = NumberOfRetries;

            // With NumberOfRetries = 2, three failures take the counter from 2 to 1, 0 and -1,
            // which gives three calls in total. A negative setting runs no attempt and leaves
            // Success false.
            while (!success && numberOfRetries >= 0)
            {
                TimeSpan retryDelay = RetryDelay;
                try
                {
                    Perform();
                    success = true;
                }
                catch (Exception error)
                {
                    numberOfRetries--;
                    _exception = error;
                    // No sleep follows the final failure, and a zero or negative delay skips
                    // sleeping altogether.
                    if (numberOfRetries >= 0 && retryDelay > TimeSpan.Zero)
                        Thread.Sleep(retryDelay);
                }
            }
            // This is set only once, after every attempt has ended, and it runs on the worker
            // thread.
            Success = success;
        }
        // ------------------------------------------------------------------------------------------
        #endregion
    }
    // ----------------------------------------------------------------------------------------------
}
