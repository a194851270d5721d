/*
 * Reinterprets the single byte as a signed byte, so 0xFF reads as -1 and -1 writes back as 0xFF.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class OneByteSignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create((sbyte)knxValueBytes[0], Datatype.OneByteSigned);
      }

      public byte[] ToKnx(Value value)
      {
         return new[] { (byte)value.As<sbyte>() };
      }
   }
}
