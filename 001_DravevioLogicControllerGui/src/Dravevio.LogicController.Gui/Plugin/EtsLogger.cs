/*
 * Adapts the ETS SDK Logger to the application's ILogger by forwarding info, warning and error
 * messages as format strings. Indentation calls do nothing, and Level is only stored.
 */
using Knx.Ets.Sdk;
using System;

namespace Dravevio.LogicController.Gui.Plugin
{
    internal class EtsLogger : ILogger
    {
        private readonly Logger _logger;

        public EtsLogger(Logger logger)
        {
            _logger = logger;
        }

        public void Info(string message, params object[] arguments)
        {
            _logger.InfoFormat(message, arguments);
        }

        public void Info(Type caller, string message, params object[] arguments)
        {
            // The caller type is dropped; the message is logged like a plain Info call.
            Info(message, arguments);
        }

        public void Warning(string message, params object[] arguments)
        {
            _logger.WarnFormat(message, arguments);
        }

        public void Error(string message, params object[] arguments)
        {
            _logger.ErrorFormat(message, arguments);
        }

        public void Error(Exception exception)
        {
            // The exception message is logged as text, and the exception is passed along with it.
            _logger.Error(exception.Message, exception);
        }

        /// <summary>
        /// None of the logging methods here read Level, so setting it does not filter any output.
        /// </summary>
        public LogLevel Level { get; set; }
        public void IncreaseIndent() { }
        public void DecreaseIndent() { }

        public LoggerIndent Indent()
        {
            return new LoggerIndent(this);
        }
    }
}
