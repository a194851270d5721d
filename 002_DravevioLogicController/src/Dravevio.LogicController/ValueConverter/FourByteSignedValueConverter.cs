/*
 * Converts four bytes to and from a 32-bit signed integer, passing them through FromBigEndian
 * before BitConverter reads them and ToBigEndian after it writes them.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   using Dravevio.LogicController.Extensions;

   public class FourByteSignedValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(BitConverter.ToInt32(knxValueBytes.FromBigEndian(), 0), Datatype.FourByteSigned);
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(value.As<int>()).ToBigEndian();
      }
   }
}
