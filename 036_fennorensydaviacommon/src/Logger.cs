using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Core;

namespace fennoren.sydavia.common
{
    /// <summary>
    /// Named log4net logger, configured once from log4net.config beside this assembly; if log4net
    /// cannot be set up every call does nothing instead of throwing.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly ILog _log;

        /// <summary>
        /// Runs once before the first Logger is created. ConfigureAndWatch reloads the
        /// configuration when the file changes. Errors are swallowed so a missing file cannot stop
        /// construction.
        /// </summary>
        static Logger()
        {
            try
            {
                XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "log4net.config")));
            }
            catch
            {
            }
        }

        public Logger(string name)
        {
            try
            {
                // On failure _log stays null and every log call does nothing.
                _log = LogManager.GetLogger(Assembly.GetExecutingAssembly(), name);
            }
            catch
            {
            }
        }

        public Logger(Type type) : this(type.FullName)
        {
        }

        public void Debug(string msg) => LogIt(Level.Debug, msg);

        public void Info(string msg) => LogIt(Level.Info, msg);

        public void Warn(string msg) => LogIt(Level.Warn, msg);

        public void Error(string msg) => LogIt(Level.Error, msg);

        private void LogIt(Level level, string msg)
        {
            // Passing typeof(Logger) as the boundary makes log4net report the caller of
            // Debug/Info, not this wrapper, as the location.
            _log?.Logger.Log(typeof(Logger), level, msg, null);
        }
    }
}
