using System.Collections.Generic;

namespace Dravevio.LogicController
{
    /// <summary>
    /// The KNX communication object manager
    /// </summary>
    public interface IComObjectManager
    {
        /// <summary>
        /// Returns a reuseable comObject for the knx activation process
        /// </summary>
        /// <param name="bitSize">The size in bit that the com object shall have</param>
        /// <returns>The use comObject that can be extended to any byte size</returns>
        IComObject Next(int bitSize);

        /// <summary>
        /// Get a com object which was temporarily created by calls of <see cref="Next"/>
        /// </summary>
        /// <param name="number">The com object counter number which identifies the corresponding com object</param>
        /// <param name="bitSize">The size of the com object</param>
        /// <returns>The used com object</returns>
        IComObject Get(uint number, int bitSize);

        /// <summary>
        /// Use a comObject by its number and bitsize
        /// </summary>
        /// <param name="number">The com object counter number which identifies the com object</param>
        /// <param name="bitSize">The size of the com object</param>
        /// <returns></returns>
        IComObject Use(uint number, int bitSize);

        /// <summary>
        /// Switches the com object into another <paramref name="newBitSize"/>
        /// </summary>
        /// <param name="comObject">The <see cref="IComObject"/> that shall be changed to another <paramref name="newBitSize"/></param>
        /// <param name="newBitSize">The new bit size of the com object</param>
        /// <returns>The com object with the new comsumed size</returns>
        IComObject SwitchSize(IComObject comObject, int newBitSize);

        /// <summary>
        /// Frees an com object
        /// </summary>
        /// <param name="comObject">The <see cref="IComObject"/> to free</param>
        void Free(IComObject comObject);

        /// <summary>
        /// Frees all com objects
        /// </summary>
        void FreeAll();

        /// <summary>
        /// Gets all comObjects that are currently used in <see cref="ComObjectManager"/>
        /// </summary>
        /// <returns>An enumeration of all comObjects</returns>
        IEnumerable<IComObject> Active();
    }
}
