/*
 * Makes an arrow button step its registered targets: each Click calls Increment or Decrement on
 * every target with the Increment value, depending on the arrow's Direction. Targets are kept in a
 * dictionary keyed by themselves, and all access happens under a lock on it. Dispose detaches
 * Click, clears the targets and then runs the base Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alvotor.WPF;

namespace Alvotor.WPF.SpinButton {
    public class SpinButtonFunctionality : ArrowButtonFunctionality, IDisposable {
        /// <summary>
        /// This value is passed unchanged to each target, so its type must be one the targets
        /// accept; it defaults to the boxed int 1.
        /// </summary>
        object _increment = 1;
        Dictionary<ISpinnerIncDec, ISpinnerIncDec> _spinTargets = new Dictionary<ISpinnerIncDec, ISpinnerIncDec>();
        private RoutedEventHandler _handleClick;
        
        public SpinButtonFunctionality(ButtonBase button, SpinDirection direction, ISpinnerIncDec target = null)
            : base(button, direction) {
            _handleClick=new RoutedEventHandler(button_Click);
            button.Click+=_handleClick;
            if (target!=null) AddTarget(target);
        }

        public object Increment {
            get { return _increment; }
            set { _increment = value; }
        }

        public void AddTarget(ISpinnerIncDec target) {
            lock (_spinTargets) {
                // Dictionary.Add throws on a duplicate or null key, so each target can be
                // registered only once.
                _spinTargets.Add(target, target);
            }
        }

        public void RemoveTarget(ISpinnerIncDec target) {
            lock (_spinTargets) {
                _spinTargets.Remove(target);
            }
        }

        public void Dispose() {
            if (Control != null && _handleClick != null) Control.Click -= _handleClick;
            lock (_spinTargets) {
                _spinTargets.Clear();
            }
            base.Dispose();
        }
        
        private void button_Click(object sender, RoutedEventArgs e) {
            lock (_spinTargets) {
                foreach (ISpinnerIncDec target in _spinTargets.Keys) {
                    if (Direction == SpinDirection.Up) target.Increment(Increment);
                    if (Direction == SpinDirection.Down) target.Decrement(Increment);
                }
            }
        }
    }
}
