namespace Alvotor.Utilities.MultiTimer
{
    public enum RepeatBehavior
    {
        Never,
        Repeat,
        RepeatFixedRate,
        /// <summary>Repeats until the task is removed: the same as Repeat.</summary>
        UntilCancelled = Repeat
    }

    /// <summary>MultiTimer dispatches lower values first.</summary>
    public enum TaskPriority
    {
        Realtime,
        High,
        Normal
    }
}
