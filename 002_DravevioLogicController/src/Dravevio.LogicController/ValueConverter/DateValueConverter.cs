/*
 * Maps a three-byte day, month and year value to a Date and back. The year byte is a two-digit
 * year: 90 and above means the 1900s and lower values mean the 2000s, so 95 reads as 1995 and 24
 * as 2024.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class DateValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         return Value.Create(new Date(knxValueBytes[2] + (knxValueBytes[2] >= 90 ? 1900 : 2000),
            knxValueBytes[1] % 0xF,
            knxValueBytes[0] & 0x1F), Datatype.Date);
      }

      public byte[] ToKnx(Value value)
      {
         return ToBytes(value.As<Date>());
      }

      public byte[] ToBytes(Date date)
      {
         var result = new byte[3];

         result[0] = (byte)date.Day;
         result[1] = (byte)date.Month;
         result[2] = (byte)(date.Year >= 2000 ? date.Year - 2000 : date.Year - 1900);
         return result;
      }
   }
}
