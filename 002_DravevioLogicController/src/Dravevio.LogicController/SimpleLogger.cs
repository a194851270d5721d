/*
 * Drops messages above Level, formats the rest with the invariant culture into one line, and hands
 * it to DoWrite with its newline already added. Each line holds a timestamp, the level name padded
 * to seven characters, and two spaces for each indent step. The indent count belongs to the
 * instance and is shared by all calls on it.
 */
namespace Dravevio.LogicController
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Formats the log lines by level and indentation; where they go is up to the derived logger
    /// </summary>
    public abstract class SimpleLogger : ILogger
    {
        private int _indent;

        protected SimpleLogger(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; set; }

        protected abstract void DoWrite(string message);

        public void Info(string message, params object[] arguments)
        {
            Write(LogLevel.Info, message, arguments);
        }

        public void Info(Type caller, string message, params object[] arguments)
        {
            Write(LogLevel.Info, string.Format("[{0}] {1}", caller.Name, message), arguments);
        }

        public void Warning(string message, params object[] arguments)
        {
            Write(LogLevel.Warning, message, arguments);
        }

        public void Error(string message, params object[] arguments)
        {
            Write(LogLevel.Error, message, arguments);
        }

        public void Error(Exception exception)
        {
            // The exception text is passed without arguments, so braces in it are printed as they
            // are.
            Write(LogLevel.Error, exception.ToString());
        }

        public void IncreaseIndent()
        {
            _indent++;
        }

        public void DecreaseIndent()
        {
            _indent = Math.Max(0, _indent - 1);
        }

        public LoggerIndent Indent()
        {
            return new LoggerIndent(this);
        }

        private void Write(LogLevel level, string message, params object[] arguments)
        {
            // Levels compare by enum value, so a message is dropped when its level's value is
            // greater than Level's.
            if (level > Level)
            {
                return;
            }

            // Without arguments the message is used as it is, so braces in it need no escaping.
            // With arguments, a stray brace makes string.Format throw.
            var text = arguments != null && arguments.Length > 0 ? string.Format(CultureInfo.InvariantCulture, message, arguments) : message;
            DoWrite(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1,-7} {2}{3}{4}", DateTime.Now, level, new string(' ', _indent * 2), text, System.Environment.NewLine));
        }
    }
}
