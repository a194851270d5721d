using System;

namespace Dravevio.LogicController.Download
{
    /// <summary>
    /// Used to read raw machine code from a given source
    /// </summary>
    public interface IBinaryReader : IDisposable
    {
        /// <summary>
        /// Read an object of a given type from the source
        /// </summary>
        /// <typeparam name="T">Type of the object to be read</typeparam>
        /// <returns>Instance of the object read from the source</returns>
        T Read<T>();

        /// <summary>
        /// Read an object of a given type from the source
        /// </summary>
        /// <param name="type">Type of the object to be read</param>
        /// <returns>Instance of the object read from the source</returns>
        object Read(Type type);

        /// <summary>
        /// Read a given number of bytes from the source
        /// </summary>
        /// <param name="count">Number of bytes to be read</param>
        /// <returns>Array with a length determined by the given count containing the read bytes</returns>
        byte [] ReadBytes(int count);

        /// <summary>
        /// Read a value of the given datatype
        /// </summary>
        /// <param name="datatype">Datatype of the value to read</param>
        /// <returns>Instance of the value read from the source</returns>
        object Read(Datatype datatype);
    }
}
