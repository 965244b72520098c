using System;

namespace Alvotor.Logging
{
    /// <summary>
    /// One message for the Logger: where it comes from, what it says and how severe it is.
    /// </summary>
    public class LogMessage
    {
        public LogMessageSource Source { get; private set; }
        public string Message { get; private set; }
        public LogLevel Level { get; private set; }
        public int ThreadID { get; private set; }
        public DateTime Created { get; private set; }

        public LogMessage(LogMessageSource source, string message, LogLevel level, int threadID = -1)
        {
            Source = source ?? new LogMessageSource();
            Message = message ?? "";
            Level = level;
            ThreadID = threadID;
            Created = DateTime.Now;
        }

        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}/{3}] {4}", Created, Level, Source.Module, Source.Process, Message);
        }
    }
}
