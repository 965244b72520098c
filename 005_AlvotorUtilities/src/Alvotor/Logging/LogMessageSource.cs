using System;

namespace Alvotor.Logging
{
    /// <summary>
    /// Used to describe the source of a LogMessage.
    /// Typically a combination of the Module and the Process where the module represents the application and the process is the module within the application.
    /// </summary>
    public class LogMessageSource
    {
        /// <summary>
        /// Gets the Module, typically represents the application generating the message.
        /// </summary>
        /// <value>The string representing the module doing the logging.</value>
        public string Module
        {
            get { return _module; }
            protected set { _module = value; }
        }
        protected string _module = "";
        /// <summary>
        /// Gets the process, typically represents the module within the application generating the message.
        /// </summary>
        /// <value>The string representing the process within the module doing the logging.</value>
        public string Process
        {
            get { return _process; }
            protected set { _process = value; }
        }
        protected string _process = "";


        /// <summary>
        /// Initializes a new instance of the <see cref="LogMessageSource"/> class.
        /// </summary>
        public LogMessageSource()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogMessageSource"/> class.
        /// </summary>
        /// <param name="module">Represents the application doing the logging.</param>
        /// <param name="process">Represents the process within the application doing the logging.</param>
        /// <exception cref="System.ArgumentNullException">module or process</exception>
        public LogMessageSource(string module, string process)
        {
            if (module == null) throw new ArgumentNullException("module");
            if (process == null) throw new ArgumentNullException("process");

            Module  = module;
            Process = process;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogMessageSource" /> class.
        /// </summary>
        /// <param name="logMessageSource">The log message source where we copy the settings from.</param>
        /// <exception cref="System.ArgumentNullException">logMessageSource</exception>
        public LogMessageSource(LogMessageSource logMessageSource)
        {
            if (logMessageSource == null) throw new ArgumentNullException("logMessageSource");

            Module  = logMessageSource.Module;
            Process = logMessageSource.Process;
        }
    }
}
