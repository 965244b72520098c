using System.IO;
using System.Threading;
using Alvotor.Logging;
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

        // Job L5.23: a one-shot task runs once and leaves the timer; RemoveAllRepeatingTasks
        // (008's stop) removes the UntilCancelled tasks and keeps the one-shot ones.
        [Fact]
        public void OneShotRunsOnceAndRepeatingTasksAreRemoved()
        {
            int runs = 0;
            var timer = new MultiTimer(10);
            timer.Start();
            try
            {
                timer.Add(new TimerTask(0, 0, RepeatBehavior.Never, (t) => Interlocked.Increment(ref runs)));
                for (int i = 0; i < 100 && (Volatile.Read(ref runs) < 1 || timer.Count() > 0); i++) Thread.Sleep(20);
                Thread.Sleep(100);
                Assert.Equal(1, runs);
                Assert.Equal(0, timer.Count());

                timer.Add(new TimerTask(60000, 60000, RepeatBehavior.UntilCancelled, null, "periodic"));
                timer.Add(new TimerTask(60000, 0, RepeatBehavior.Never, null, "later"));
                timer.RemoveAllRepeatingTasks();
                Assert.Empty(timer.Find("periodic"));
                Assert.Single(timer.Find("LATER"));
            }
            finally { timer.Stop(); }
        }

        // Job L5.23: a caller of Find does not wait out the idle scheduler's sleep, and after
        // Resume the timer stays active and takes tasks, even when the old scheduler thread ends
        // last (its "Stopped" line is held up to make it so).
        [Fact]
        public void ResumeKeepsTheTimerActiveAndIdleSleepDoesNotBlockCallers()
        {
            var logger = Logger.GetInstance();
            var old = logger.Writer;
            var timer = new MultiTimer(2000);
            timer.Start();
            try
            {
                Thread.Sleep(200);
                var watch = System.Diagnostics.Stopwatch.StartNew();
                timer.Find("none");
                Assert.True(watch.ElapsedMilliseconds < 1000, "Find waited " + watch.ElapsedMilliseconds + " ms");
                logger.Writer = new SlowStoppedWriter();
                timer.LogFilter = LogLevel.Info;
                timer.Resume();
                Thread.Sleep(600);
                Assert.True(timer.Active);
                Assert.NotNull(timer.Add(new TimerTask(60000, name: "after-resume")));
            }
            finally { timer.Stop(); logger.Writer = old; }
        }

        sealed class SlowStoppedWriter : StringWriter
        {
            public override void WriteLine(string value)
            {
                if (value.Contains("Stopped")) Thread.Sleep(300);
                base.WriteLine(value);
            }
        }

        // Job L5.1: a logged line names its source; messages below the filter are dropped.
        // Also L5.23's error path: Add on a timer that is not running returns null and warns.
        [Fact]
        public void LogLinesCarrySourceAndFilterDropsLowerLevels()
        {
            var logger = Logger.GetInstance();
            var old = logger.Writer;
            var sw = new StringWriter();
            logger.Writer = sw;
            try
            {
                var timer = new MultiTimer(10, "LogProbe");
                Assert.Null(timer.Add(new TimerTask(0, name: "probe-task")));
                timer.LogFilter = LogLevel.Error;
                Assert.Null(timer.Add(new TimerTask(0, name: "hidden-task")));
                Logger.Log(new LogMessage(new LogMessageSource("ModA", "ProcB"), "static-call", LogLevel.Debug));
            }
            finally { logger.Writer = old; }
            string text = sw.ToString();
            Assert.Contains("MultiTimer \"LogProbe\"", text);
            Assert.Contains("probe-task", text);
            Assert.DoesNotContain("hidden-task", text);
            Assert.Contains("ModA", text);
            Assert.Contains("ProcB", text);
            Assert.True(LogLevel.Debug < LogLevel.Info && LogLevel.Info < LogLevel.Normal && LogLevel.Normal < LogLevel.Warning
                && LogLevel.Warning < LogLevel.Error && LogLevel.Error < LogLevel.Critical);
        }
    }
}
