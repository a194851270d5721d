using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Represents the snapshot taken of the snapshot taker
    /// </summary>
    public interface ISnapshot : IDisposable
    {
        /// <summary>
        /// Applies the snapshot taken
        /// </summary>
        void Apply();
    }
}
