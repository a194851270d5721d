/*
 * Reads the first byte as a boolean, where any nonzero byte is true, and writes a boolean back as
 * a single byte of 1 or 0.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   public class OneBitValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(BitConverter.ToBoolean(knxValueBytes, 0));
      }

      public byte[] ToKnx(Value value)
      {
         return BitConverter.GetBytes(value.As<bool>());
      }
   }
}
