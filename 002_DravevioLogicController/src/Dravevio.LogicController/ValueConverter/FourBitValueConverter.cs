/*
 * Reads the low four bits of the first byte as a byte value; ToKnx sends the stored byte as a
 * single byte without masking it.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class FourBitValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create((byte)(knxValueBytes[0] & 0xF), Datatype.FourBit);
      }

      public byte[] ToKnx(Value value)
      {
         return new[] { value.As<byte>() };
      }
   }
}
