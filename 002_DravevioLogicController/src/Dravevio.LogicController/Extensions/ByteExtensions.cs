/*
 * Tests one bit of a byte, where index 0 is the least significant bit.
 */
namespace Dravevio.LogicController.Extensions
{
    public static class ByteExtensions
    {
        public static bool BitTest(this byte @this, int index)
        {
            var mask = (byte)(1 << index);
            return (@this & mask) == mask;
        }
    }
}
