/*
 * Writes each message through System.Diagnostics.Trace.Write and passes logLevel, Warning by
 * default, to SimpleLogger.
 */
namespace Dravevio.LogicController
{
    using System.Diagnostics;

    public class TraceLogger : SimpleLogger
    {
        public TraceLogger(LogLevel logLevel = LogLevel.Warning)
            : base(logLevel)
        {
        }

        protected override void DoWrite(string message)
        {
            Trace.Write(message);
        }
    }
}
