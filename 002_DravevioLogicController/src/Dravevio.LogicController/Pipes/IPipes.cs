using System.Collections.Generic;

namespace Dravevio.LogicController.Pipes
{
    /// <summary>
    /// Each property names one pipe, and All enumerates all of them, so keep All in step with the
    /// individual properties when adding a pipe. Writing and receiving values, and property read
    /// requests and responses, use separate pipes per direction.
    /// </summary>
    public interface IPipes
    {
        /// <summary>
        /// Gets all pipes
        /// </summary>
        IEnumerable<string> All { get;  }

        /// <summary>
        /// Gets the pipe of the power state changed
        /// </summary>
        string PowerStateChanged { get; }

        /// <summary>
        /// Gets the pipe of the engine state
        /// </summary>
        string EngineState { get; }

        /// <summary>
        /// Gets the pipe of the 'WriteValue' operation
        /// </summary>
        string ValueWrite { get; }

        /// <summary>
        /// Gets the pipe of the received 'WriteValue' operation
        /// </summary>
        string ValueReceived { get; }

        /// <summary>
        /// Gets the pipe of the 'ReadValue' operation
        /// </summary>
        string ValueReadRequest { get; }

        /// <summary>
        /// Gets the pipe of the 'ReadProperty' operation
        /// </summary>
        string PropReadRequest { get; }

        /// <summary>
        /// Gets the pipe of the response of the 'ReadProperty' operation
        /// </summary>
        string PropReadResponse { get; }

        /// <summary>
        /// Gets the pipe of the 'PropValueIndication' operation
        /// </summary>
        string PropIndication { get; }

        /// <summary>
        /// Gets the pipe of the 'Command' operation
        /// </summary>
        string Command { get; }
    }
}
