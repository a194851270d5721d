/*
 * Converts a KNX communication object size into its width in bits, such as Octet_3 to 24 (3 × 8).
 * Any size not listed throws ArgumentOutOfRangeException.
 */
using System;
using Knx.Ets.Common.Types.Enumerations;

namespace Dravevio.LogicController.Gui.Plugin
{
    public static class ObjectSizeExtensions
    {
        public static int SizeInBit(this ObjectSize @this)
        {
            switch (@this)
            {
                case ObjectSize.Bit_1: return 1;
                case ObjectSize.Bit_2: return 2;
                case ObjectSize.Bit_4: return 4;
                case ObjectSize.Octet_1: return 8;
                case ObjectSize.Octet_2: return 16;
                case ObjectSize.Octet_3: return 24;
                case ObjectSize.Octet_4: return 32;
                case ObjectSize.Octet_8: return 64;
                default: throw new ArgumentOutOfRangeException("this");
            }
        }
    }
}
