/*
 * Shows a filled arrow as a button's content and swaps the arrow's color when the button's enabled
 * state changes. The constructor draws the arrow, subscribes to IsEnabledChanged, and then assigns
 * Direction, whose setter redraws. The handler also redraws, using the current Direction, Size and
 * colors. Size and the two colors stay at 5, black and gray unless a subclass changes them, and
 * changing them does not trigger a redraw by itself. Dispose unsubscribes and clears Control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Alvotor.WPF.SpinButton {
    public class ArrowButtonFunctionality : IDisposable {
        private int _size=5;
        private Color _colorEnabled=Colors.Black;
        private Color _colorDisabled=Colors.Gray;

        public ArrowButtonFunctionality(ButtonBase button, SpinDirection direction) {
            if (button == null) throw new ArgumentNullException("button");
            this.Control = button;
            if (Control.IsEnabled) Control.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorEnabled);
            else Control.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorDisabled);
            // The handler is kept in a field so Dispose can detach the same delegate instance.
            _handleIsEnabledChanged = new DependencyPropertyChangedEventHandler(button_IsEnabledChanged);
            Control.IsEnabledChanged += _handleIsEnabledChanged;
            // Assigning Direction last lets its setter redraw the arrow in the requested
            // direction, replacing content drawn above with the field's default value.
            Direction = direction;
        }

        public ButtonBase Control { get; protected set; }

        public SpinDirection Direction {
            get { return _direction; }
            protected set {
                _direction = value;
                if (Control != null) {
                    if (Control.IsEnabled) Control.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorEnabled);
                    else Control.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorDisabled);
                }
            }
        }

        public int Size {
            get { return _size; }
            protected set { _size=value; }
        }

        public Color ColorEnabled {
            get { return _colorEnabled; }
            protected set { _colorEnabled=value; }
        }

        public Color ColorDisabled {
            get { return _colorDisabled; }
            protected set { _colorDisabled=value; }
        }
        private SpinDirection _direction;
        private DependencyPropertyChangedEventHandler _handleIsEnabledChanged;

        public void Dispose() {
            if (Control != null && _handleIsEnabledChanged != null) Control.IsEnabledChanged -= _handleIsEnabledChanged;
            // With Control cleared, a later Direction assignment skips redrawing.
            Control=null;
        }

        private void button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (sender == null) return;
            ButtonBase b = sender as ButtonBase;
            if (b == null) return;
            if (b.IsEnabled) b.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorEnabled);
            else b.Content = SpinButtonUtilities.Arrow(Direction, Size, ColorDisabled);
        }
    }
}
