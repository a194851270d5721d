/*
 * Passes the first byte through unchanged as an unsigned byte value, and writes the stored byte
 * back as a one-byte array.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class OneByteUnsignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(knxValueBytes[0], Datatype.OneByteUnsigned);
      }

      public byte[] ToKnx(Value value)
      {
         return new[] { value.As<byte>() };
      }
   }
}
