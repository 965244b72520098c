namespace Alvotor.WPF.SpinButton {
    /// <summary>
    /// Direction of a spin button. Increase and Decrease are other names for Up and Down.
    /// </summary>
    public enum SpinDirection {
        Up = 0,
        Down = 1,
        Increase = Up,
        Decrease = Down
    }
}
