using System;

namespace Alvotor.Logging
{
    /// <summary>
    /// Severity of a log message; values rise with severity so that callers can filter with &lt;.
    /// </summary>
    public enum LogLevel
    {
        Debug = 0,
        Info = 1,
        Information = Info,
        Normal = 2,
        Warn = 3,
        Warning = Warn,
        Error = 4,
        Critical = 5
    }

    public static class LogLevelHelper
    {
        public static string ToString(LogLevel level)
        {
            return level.ToString();
        }

        public static LogLevel Parse(string text, LogLevel defaultValue)
        {
            LogLevel level;
            return Enum.TryParse(text, true, out level) && Enum.IsDefined(typeof(LogLevel), level) ? level : defaultValue;
        }
    }
}
