using System.Windows;
using System.Windows.Controls;

namespace Alvotor.WPF
{
    /// <summary>
    /// A textbox providing text masking.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaskedTextBox"/> class.
        /// </summary>
        public MaskedTextBox()
        {
        }
    }
}
