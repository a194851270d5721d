/*
 * Converts two bytes to and from a 16-bit unsigned integer, passing them through FromBigEndian
 * before BitConverter reads them and ToBigEndian after it writes them.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   using Dravevio.LogicController.Extensions;

   public class TwoByteUnsignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(BitConverter.ToUInt16(knxValueBytes.FromBigEndian(), 0), Datatype.TwoByteUnsigned);
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(value.As<ushort>()).ToBigEndian();
      }
   }
}
