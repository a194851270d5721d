using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The kind of a PID controller
    /// </summary>
    [Flags]
    public enum PidControllerType
    {
        /// <summary>
        /// With Flags, PI and PD combine bitwise to PID (1 | 2 = 3), and P is 0, the absence of
        /// both.
        /// </summary>
        P = 0,
        PI = 1,
        PD = 2,
        PID = 3
    }
}
