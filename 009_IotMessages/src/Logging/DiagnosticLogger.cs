/*
 * Wraps a log4net logger so callers can log at debug, info, warn or error level without handling
 * logging failures. The static constructor configures log4net once from the log4net.config file
 * beside the executing assembly and watches that file for changes. Errors during configuration or
 * logger creation are swallowed.
 */
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Core;

namespace IotMessages.Logging
{
    public class DiagnosticLogger
    {
        private readonly ILog _log;

        public DiagnosticLogger(string name)
        {
            try
            {
                _log = LogManager.GetLogger(name);
            }
            catch
            {

            }
        }
        static DiagnosticLogger()
        {
            try
            {
                XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, "log4net.config")));

            }
            catch
            {

            }
        }

        public void Debug(string log)
        {
            LogIt(Level.Debug, log);
        }

        public void Info(string log)
        {
            LogIt(Level.Info, log);
        }

        public void Error(string log)
        {
            LogIt(Level.Error, log);
        }

        public void Warn(string log)
        {
            LogIt(Level.Warn, log);
        }

        private void LogIt(Level level, string msg)
        {
            // Passing DiagnosticLogger as the boundary type lets log4net report the caller's
            // location; when the logger is null, the message is dropped.
            _log?.Logger.Log(typeof(DiagnosticLogger), level, msg, null);
        }
    }
}
