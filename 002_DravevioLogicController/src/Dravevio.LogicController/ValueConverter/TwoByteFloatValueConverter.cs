/*
 * Delegates to Eis5Value, which decodes two bytes into a double and encodes a double back, mapping
 * out-of-range values to its invalid pattern.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class TwoByteFloatValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create((double)new Eis5Value(knxValueBytes), Datatype.TwoByteFloat);
      }

      public byte[] ToKnx(Value value)
      {
         return (byte[])new Eis5Value(value.As<double>());
      }
   }
}
