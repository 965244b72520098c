/*
 * Wraps a ListView as a WPF command that acts on one selected item whose type is exactly T.
 * Selection changes on the list raise CanExecuteChanged. CanExecute is true only when exactly one
 * item is selected and its runtime type equals T. Execute checks the list and the type again, then
 * hands the list, the command parameter and the cast item to the DoExecute callback.
 */
using System;
using System.Windows.Input;
using EltaTo.Media.Generic;
using System.Windows.Controls;
using System.Windows;

namespace EltaTo.DRADEREX.MediaManager.UI.Commands
{
    /// <summary>
    /// A command to be used with a ListView
    /// </summary>
    public class ListViewSelectedOneCommand<T> : ICommand
    {

        private ListView _lv;

        public delegate void ExecutedParamEventHandler(System.Windows.Controls.ListView sender, object parameter,  T item);
        public ExecutedParamEventHandler DoExecute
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
        protected ExecutedParamEventHandler _execute;

        protected EventHandler _canExecuteChanged;


        protected object _eventLocker = new object();

        public ListViewSelectedOneCommand(ListView lv)
        {
            _lv = lv;
            // Without this subscription, bound controls would never re-query CanExecute when the
            // selection changes.
            this._lv.SelectionChanged += (sender, e) => this.NotifyCanExecuteChanged(sender, e);
        }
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
                        // Passing a null handler to remove clears all subscribers.
                        this._canExecuteChanged = null;
                    }
                    else
                    {
                        this._canExecuteChanged -= value;
                    }
                }
            }
        }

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


        bool ICommand.CanExecute(object sender)
        {
            if (this._lv == null) return false;
            // Count != 1 rejects both an empty selection and a multi-selection; for example, two
            // selected rows disable the command.
            if (this._lv.SelectedItems == null || this._lv.SelectedItems.Count != 1) return false;
            if (this._lv.SelectedItem.GetType() != typeof(T)) return false;
            return true;
        }

        void ICommand.Execute(object param)
        {
            if (this._execute == null) return;
            if (this._lv == null) return;
            // Execute does not check the selection count again. If it is invoked directly while
            // several items are selected, it acts on SelectedItem, the first selected item.
            if (this._lv.SelectedItem.GetType() != typeof(T)) return;

            T item = (T)this._lv.SelectedItem;
            if (item == null) return;

            this._execute(this._lv, param, item);
        }
    }
}
