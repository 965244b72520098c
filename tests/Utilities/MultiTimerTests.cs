using System.Threading;
using Alvotor.Utilities.MultiTimer;
using Xunit;

namespace DRADEREX.Tests.Utilities
{
    public class MultiTimerTests
    {
        // Job L5.23: a repeating task runs more than once.
        [Fact]
        public void RepeatingTaskRunsMoreThanOnce()
        {
            int runs = 0;
            var timer = new MultiTimer(20);
            timer.Start();
            try
            {
                timer.Add(new TimerTask(0, 30, RepeatBehavior.UntilCancelled, (t) => Interlocked.Increment(ref runs), "tick", TaskPriority.Normal));
                for (int i = 0; i < 100 && Volatile.Read(ref runs) < 3; i++) Thread.Sleep(50);
            }
            finally { timer.Stop(); }
            Assert.True(runs >= 3, "ran " + runs + " times");
        }
    }
}
