/*
 * Exception that carries only a message, passed unchanged to the base Exception.
 */
namespace Dravevio.LogicController.Gui.RealTimeVisualization
{
    using System;

    public class RealTimeVisualizerException : Exception
    {
        public RealTimeVisualizerException(string message)
            : base(message)
        {
        }
    }
}
