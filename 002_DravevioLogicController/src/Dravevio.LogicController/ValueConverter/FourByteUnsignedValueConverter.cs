/*
 * Converts four bytes to and from a 32-bit unsigned integer, passing them through FromBigEndian
 * before BitConverter reads them and ToBigEndian after it writes them.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   using Dravevio.LogicController.Extensions;

   public class FourByteUnsignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(BitConverter.ToUInt32(knxValueBytes.FromBigEndian(), 0), Datatype.FourByteUnsigned);
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(value.As<uint>()).ToBigEndian();
      }
   }
}
