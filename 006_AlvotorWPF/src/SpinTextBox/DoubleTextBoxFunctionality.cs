using System.Windows.Controls;
using Alvotor.WPF.SpinButton;

namespace Alvotor.WPF.SpinTextBox
{
    /// <summary>
    /// Makes a TextBox hold a double with a fixed number of decimal places, within MinValue and MaxValue
    /// (no limits unless MinValue &lt; MaxValue). Spin buttons step it through ISpinnerIncDec.
    /// </summary>
    public class DoubleTextBoxFunctionality : ISpinnerIncDec
    {
        private readonly TextBox _textBox;

        public DoubleTextBoxFunctionality(TextBox textBox)
        {
            if (textBox == null) throw new System.ArgumentNullException("textBox");
            _textBox = textBox;
            IncrementValue = 1;
        }

        public int DecimalPlaces { get; set; }

        /// <summary>
        /// The step used when Increment or Decrement is given no amount.
        /// </summary>
        public object IncrementValue { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        /// <summary>
        /// The value in the text box; null when the text is no number or lies outside the limits.
        /// Setting it writes the value with DecimalPlaces decimals, or clears the text for null.
        /// </summary>
        public double? Value
        {
            get
            {
                double value;
                string wholeNumber, decimalNumber;
                DoubleTextBoxUtilities.Parse(_textBox.Text ?? "", out value, out wholeNumber, out decimalNumber, DecimalPlaces);
                return DoubleTextBoxUtilities.Fabricate(wholeNumber, decimalNumber, MinValue, MaxValue, false);
            }
            set
            {
                _textBox.Text = value.HasValue ? DoubleTextBoxUtilities.Format(value.Value, DecimalPlaces) : "";
            }
        }

        public void Increment(object amount)
        {
            double? value = DoubleTextBoxUtilities.Increment(Value ?? MinValue, amount ?? IncrementValue, MinValue, MaxValue, true);
            if (value.HasValue) Value = value;
        }

        public void Decrement(object amount)
        {
            double? value = DoubleTextBoxUtilities.Decrement(Value ?? MinValue, amount ?? IncrementValue, MinValue, MaxValue, true);
            if (value.HasValue) Value = value;
        }
    }
}
