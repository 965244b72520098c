using System;
using System.IO;

namespace Alvotor.Logging
{
    /// <summary>
    /// The one logger of the process: writes each message it gets as a plain line.
    /// </summary>
    public class Logger
    {
        static readonly Logger _instance = new Logger();
        readonly object _lock = new object();

        /// <summary>Where the lines go; the console's error stream by default.</summary>
        public TextWriter Writer { get; set; } = Console.Error;

        public static Logger GetInstance(int instance = -1)
        {
            return _instance;
        }

        public void Log(LogMessage message)
        {
            if (message == null) return;
            lock (_lock)
            {
                Writer.WriteLine(message.ToString());
                Writer.Flush();
            }
        }

        public static void Log(LogMessage message, int instance = 0)
        {
            _instance.Log(message);
        }
    }
}
