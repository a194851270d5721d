/*
 * Turns a decimal into 16 bytes: the four ints from decimal.GetBits in their order, each converted
 * by BitConverter in the machine's byte order.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController.Extensions
{
    using System;

    public static class DecimalExtensions
    {
        public static byte[] AsBytes(this decimal @this)
        {
            var bytes = new List<byte>();
            decimal.GetBits(@this).Foreach(i => bytes.AddRange(BitConverter.GetBytes(i)));

            return bytes.ToArray();
        }
    }
}
