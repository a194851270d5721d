/*
 * Converts two bytes to and from a 16-bit signed integer, passing them through FromBigEndian
 * before BitConverter reads them and ToBigEndian after it writes them.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   using Dravevio.LogicController.Extensions;

   public class TwoByteSignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(BitConverter.ToInt16(knxValueBytes.FromBigEndian(), 0), Datatype.TwoByteSigned);
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(value.As<short>()).ToBigEndian();
      }
   }
}
