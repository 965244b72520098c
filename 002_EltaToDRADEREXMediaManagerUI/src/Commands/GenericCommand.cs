using System;
using System.Windows.Input;

namespace EltaTo.DRADEREX.MediaManager.UI.Commands
{
    public class GenericCommand : ICommand
    {

     
        public delegate void ExecutedEventHandler(object parameter);
        public ExecutedEventHandler DoExecute
        {
            get
            {
                return this._execute;
            }
            set
            {
                this._execute = value;
            }
        }
        protected ExecutedEventHandler _execute;


        public delegate bool CanExecuteEventHandler(object parameter);
        public CanExecuteEventHandler DoCanExecute
        {
            get
            {
                return this._canExecute;
            }
            set
            {
                this._canExecute = value;
            }
        }
        protected CanExecuteEventHandler _canExecute;


        protected EventHandler _canExecuteChanged;


        protected object _eventLocker = new object();    

        /// <summary>
        /// An EventHandler to trigger checking state via the InteranlCanExecute method
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                lock (this._eventLocker)
                {
                    this._canExecuteChanged += value;
                }
            }
            remove
            {
                lock (this._eventLocker)
                {
                    if (value == null)
                    {
                        this._canExecuteChanged = null;
                    }
                    else
                    {
                        this._canExecuteChanged -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Provides a mechanism for AssociatedCommand to send notifications to the listeners.
        /// The listners are the UI controls (like a button) and will trigger execution.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void NotifyCanExecuteChanged(object sender, EventArgs e)
        {
            EventHandler temp;
            lock (this._eventLocker)
            {
                temp = this._canExecuteChanged;
            }

            if (temp != null)
            {
                temp(sender, e);
            }
        }


        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state. 
        /// This will trigger the associated control (like a button) to change state (enabled/disabled)
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            return InternalCanExecute(parameter);
        }



        /// <summary>
        /// Defines internal method that determines whether the command can execute in its current state. 
        /// Not exposed to UI controls. It is triggered via CanExecuteChanged
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual bool InternalCanExecute(object parameter)
        {
            if (this._canExecute == null) return false;
            return this._canExecute(parameter);
        }



     
        void ICommand.Execute(object parameter)
        {
            InternalExecute(parameter);
        }
        protected virtual void InternalExecute(object parameter)
        {
            if (this._execute == null) return;
            this._execute(parameter);
        }
    }
}
