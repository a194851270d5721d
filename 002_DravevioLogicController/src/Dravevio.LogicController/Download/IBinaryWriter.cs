using System;

namespace Dravevio.LogicController.Download
{
    /// <summary>
    /// The endianess of an binary writer
    /// </summary>
    public enum Endianess
    {
        /// <summary>
        /// Values are sent first as least significant value in ascending order
        /// </summary>
        Little,
        /// <summary>
        /// Values are sent first as most significant value in descending order
        /// </summary>
        Big
    }

    /// <summary>
    /// Used to write raw machine code to a given destination using an instance of <see cref="IBinaryEmitter"/>
    /// </summary>
    public interface IBinaryWriter : IDisposable
    {
        /// <summary>
        /// Write a given value to the destination
        /// </summary>
        /// <param name="value">Value to write</param>
        void Write(object value);

        /// <summary>
        /// Write a given array with its number of bytes as byte value prefixed
        /// </summary>
        /// <param name="value">Array to write</param>
        void WriteWithByteCount(object value);

        /// <summary>
        /// Write a given values having the same type as the specified defaultValue if it doesn't equals the specified defaultValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">Value to write</param>
        /// <param name="defaultValue">Value used to check if the value to write differs</param>
        void Write<T>(T value, T defaultValue) where T : class;
    }
}
