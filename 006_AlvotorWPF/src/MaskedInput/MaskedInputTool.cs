using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alvotor.WPF.MaskedInput
{
    /// <summary>
    /// Provides text masking for TextBox controls.
    /// </summary>
    public class MaskedInputTool : IDisposable
    {
        #region Members

        /// <summary>
        /// The TextBox to input text.
        /// </summary>
        private TextBox _target;

        /// <summary>
        /// Provides masked text.
        /// </summary>
        private MaskedTextProvider _provider;

        /// <summary>
        /// Input mask.
        /// </summary>
        private string _mask = String.Empty;

        private bool _overwrite = true;

        /// <summary>
        /// Previewing keyboard event handler.
        /// </summary>
        private KeyEventHandler _handleKeyEvent;

        /// <summary>
        /// Text composition event handler.
        /// </summary>
        private TextCompositionEventHandler _handleTextComposition;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the input mask.
        /// </summary>
        /// <seealso cref="System.ComponentModel.MaskedTextProvider"/>
        public string Mask
        {
            get { return _mask; }
            set
            {
                if (!String.Equals(_mask, value))
                {
                    _mask = value;
                    Provider = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether overwrite mode is enabled.
        /// Overwrite mode is only applied when the mask is complete.
        /// </summary>
        public bool Overwrite
        {
            get { return _overwrite; }
            set { _overwrite = value; }
        }

        /// <summary>
        /// Gets the full text. If the mask is not complete, the text
        /// is empty. If there is no mask, the text in the textbox is
        /// returned.
        /// </summary>
        public string Text
        {
            get
            {
                if (Provider == null)
                {
                    if (Target == null)
                        return String.Empty;
                    return Target.Text;
                }
                if (!Provider.MaskCompleted)
                    return String.Empty;
                return Provider.ToString();
            }
        }

        /// <summary>
        /// Gets the literal text. That is the text the user entered. If
        /// the mask is not completed, the text is empty.
        /// </summary>
        public string LiteralText
        {
            get
            {
                if (Provider == null)
                {
                    if (Target == null)
                        return String.Empty;
                    return Target.Text;
                }
                if (!Provider.MaskCompleted)
                    return String.Empty;
                return Provider.ToString(false, true);
            }
        }

        /// <summary>
        /// Gets or sets the TextBox to input text.
        /// </summary>
        public TextBox Target
        {
            get { return _target; }
            set
            {
                if (_target != null)
                {
                    _target.PreviewKeyDown -= _handleKeyEvent;
                    _target.PreviewTextInput -= _handleTextComposition;
                }
                _target = value;
                if (_target != null)
                {
                    _target.PreviewKeyDown += _handleKeyEvent;
                    _target.PreviewTextInput += _handleTextComposition;
                }
            }
        }

        /// <summary>
        /// Gets a masked text provider built from the current mask.
        /// If no mask is supplied, <c>Provider</c> is <c>null</c>.
        /// </summary>
        /// <seealso cref="MaskedTextProvider"/>
        public MaskedTextProvider Provider
        {
            get
            {
                if (_provider == null && !String.IsNullOrWhiteSpace(Mask))
                {
                    _provider = new MaskedTextProvider(Mask);
                    if (Target != null)
                        _provider.Set(Target.Text);
                }
                return _provider;
            }
            private set { _provider = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskedInputTool"/> class.
        /// </summary>
        public MaskedInputTool()
        {
            _handleKeyEvent = HandlePreviewKeyDown;
            _handleTextComposition = HandlePreviewTextInput;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskedInputTool"/> class.
        /// </summary>
        /// <param name="target">The target <c>TextBox</c> to masked input.</param>
        public MaskedInputTool(TextBox target)
            : this()
        {
            Target = target;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Detaches the tool from the target TextBox.
        /// </summary>
        public void Dispose()
        {
            Target = null;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles backspace and delete keys.
        /// </summary>
        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Target == null) return;
            if (Provider == null) return;

            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                if (e.Key == Key.Back)
                {
                    int selectionStart = Target.SelectionStart - 1;
                    if (selectionStart < 0)
                    {
                        e.Handled = true;
                        return;
                    }
                    Target.SelectionStart = selectionStart;
                }
                Provider.RemoveAt(Target.SelectionStart);
                ApplyText();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles text insertion and replacement in the TextBox.
        /// </summary>
        private void HandlePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (Target == null) return;
            if (Provider == null) return;

            int start = Target.SelectionStart;
            int end = start + Target.SelectionLength - 1;
            if (Overwrite && Provider.MaskFull)
                end = start;

            int ignored;
            MaskedTextResultHint hint;
            if (end >= start)
                Provider.Replace(e.Text, start, end, out ignored, out hint);
            else
                Provider.InsertAt(e.Text, start, out ignored, out hint);

            if (hint == MaskedTextResultHint.Success || hint == MaskedTextResultHint.CharacterEscaped || hint == MaskedTextResultHint.NoEffect || hint == MaskedTextResultHint.SideEffect)
            {
                ApplyText();
                Target.SelectionStart = ignored + e.Text.Length;
                Target.SelectionLength = 0;
            }

            e.Handled = true;
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Applies the masked added text to the target textbox.
        /// </summary>
        private void ApplyText()
        {
            if (Target == null) return;
            if (Provider == null) return;
            int start = Target.SelectionStart;

            Target.Text = Provider.ToString(false, !Target.IsReadOnly, true, 0, Provider.Length);

            Target.SelectionStart = start;
            Target.SelectionLength = 0;
        }

        #endregion
    }
}
