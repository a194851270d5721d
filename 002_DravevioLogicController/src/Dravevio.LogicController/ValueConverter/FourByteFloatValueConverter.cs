/*
 * Converts a four-byte single-precision float to and from a double, passing the bytes through
 * FromBigEndian and ToBigEndian around BitConverter. Because the value is narrowed on write, 0.1
 * reads back as about 0.100000001.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   using Dravevio.LogicController.Extensions;

   public class FourByteFloatValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(Convert.ToDouble(BitConverter.ToSingle(knxValueBytes.FromBigEndian(), 0)), Datatype.FourByteFloat);
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(Convert.ToSingle(value.As<double>())).ToBigEndian();
      }
   }
}
