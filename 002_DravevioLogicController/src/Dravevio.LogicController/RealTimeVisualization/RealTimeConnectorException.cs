/*
 * Exception that carries an ErrorCode for callers to inspect; its message is the base Exception
 * default.
 */
using System;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public class RealTimeConnectorException : Exception
    {
        private readonly ErrorCode _code;

        public ErrorCode Code
        {
            get { return _code; }
        }

        public RealTimeConnectorException(ErrorCode code)
        {
            _code = code;
        }
    }
}
