// Stands in for the ETS SDK's logger that ETS hands its plug-ins: writes to System.Diagnostics.Trace.
namespace Knx.Ets.Sdk
{
    using System;
    using System.Diagnostics;

    public class Logger
    {
        private readonly string _name;

        public Logger(string name)
        {
            _name = name;
        }

        public bool IsInfoEnabled
        {
            get { return true; }
        }

        public void Info(string message)
        {
            Trace.TraceInformation("{0}: {1}", _name, message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Info(string.Format(format, args));
        }

        public void WarnFormat(string format, params object[] args)
        {
            Trace.TraceWarning("{0}: {1}", _name, string.Format(format, args));
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Trace.TraceError("{0}: {1}", _name, string.Format(format, args));
        }

        public void Error(string message, Exception exception)
        {
            Trace.TraceError("{0}: {1} {2}", _name, message, exception);
        }
    }
}
