namespace Alvotor.WPF.SpinButton {
    /// <summary>
    /// A target that a spin button steps up or down by an amount (a boxed int, long, float or double).
    /// </summary>
    public interface ISpinnerIncDec {
        void Increment(object amount);
        void Decrement(object amount);
    }
}
