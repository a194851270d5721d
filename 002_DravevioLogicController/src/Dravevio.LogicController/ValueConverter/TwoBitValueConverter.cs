/*
 * Reads the low two bits of the first byte as a byte value; ToKnx writes the stored byte without
 * masking it.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class TwoBitValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create((byte)(knxValueBytes[0] & 0x3), Datatype.TwoBit);
      }

      public byte[] ToKnx(Value value)
      {
         return new[] { value.As<byte>() };
      }
   }
}
