using System;
using Dravevio.LogicController.Properties;

namespace Dravevio.LogicController
{
    /// <summary>
    /// The log levels that can be provided by the logic runtime
    /// </summary>
    public enum LogLevel
    {
        /// <summary>Prints error log levels</summary>
        Error = 1,
        /// <summary>Prints warning and error log levels</summary>
        Warning = 2,
        /// <summary>Prints info, warning and error log levels</summary>
        Info = 3
    }

    /// <summary>
    /// StringFormatMethod marks message as a format string, so placeholders are filled from
    /// arguments in order: Info("{0} of {1}", 3, 5) writes "3 of 5". Level takes a LogLevel where
    /// Error is 1, Warning 2 and Info 3, and by their summaries each higher level also prints all
    /// lower ones. Error(Exception) takes no format arguments. Indent returns a LoggerIndent tied
    /// to this logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes an information to the log
        /// </summary>
        /// <param name="message">The information message to write.</param>
        /// <param name="arguments">Formatting directives in the message are filled with the contents of the arguments.</param>
        [StringFormatMethod("message")]
        void Info(string message, params object[] arguments);

        /// <summary>
        /// Writes an information to the log
        /// </summary>
        /// <param name="caller">The type that holds the responsibility where the log comes from</param>
        /// <param name="message">The information message to write.</param>
        /// <param name="arguments">Formatting directives in the message are filled with the contents of the arguments.</param>
        [StringFormatMethod("message")]
        void Info(Type caller, string message, params object[] arguments);

        /// <summary>
        /// Writes a warning to the log
        /// </summary>
        /// <param name="message">The warning message to write.</param>
        /// <param name="arguments">Formatting directives in the message are filled with the contents of the arguments.</param>
        [StringFormatMethod("message")]
        void Warning(string message, params object[] arguments);

        /// <summary>
        /// Writes an error to the log
        /// </summary>
        /// <param name="message">The error message to write.</param>
        /// <param name="arguments">Formatting directives in the message are filled with the contents of the arguments.</param>
        [StringFormatMethod("message")]
        void Error(string message, params object[] arguments);

        /// <summary>
        /// Writes an error to the log
        /// </summary>
        /// <param name="exception">An exception that holds important information that shall be logged.</param>
        void Error(Exception exception);

        /// <summary>
        /// The log level that the logger shall use
        /// </summary>
        LogLevel Level { get; set; }

        /// <summary>
        /// Increases the indentation of the log
        /// </summary>
        void IncreaseIndent();

        /// <summary>
        /// Decreases the indentation of the log
        /// </summary>
        void DecreaseIndent();

        /// <summary>
        /// Gets an <see cref="LoggerIndent"/> that holds the associated <see cref="ILogger"/>
        /// </summary>
        LoggerIndent Indent();
    }
}
