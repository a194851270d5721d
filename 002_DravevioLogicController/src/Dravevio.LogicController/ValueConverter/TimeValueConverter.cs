/*
 * Packs a Time into three bytes: the top three bits of byte 0 hold the day and the low five bits
 * the hour, while bytes 1 and 2 hold the minute and second. For example 0x27 0x1E 0x00 decodes as
 * day 1 at 07:30:00, and ToBytes rebuilds 0x27 as (1 << 5) | 7.
 */
namespace Dravevio.LogicController.ValueConverter
{
   public class TimeValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         byte day = (byte)(knxValueBytes[0] >> 5);
         byte hour = (byte)(knxValueBytes[0] & 0x1F);
         byte minute = (byte)(knxValueBytes[1] & 0x3F);
         byte second = (byte)(knxValueBytes[2] & 0x3F);
         // The masked fields can still exceed Time's limits, for example minute 60, in which case
         // the constructor throws.
         return Value.Create(new Time(day, hour, minute, second), Datatype.Time);
      }

      public byte[] ToKnx(Value value)
      {
         return ToBytes(value.As<Time>());
      }

      public byte[] ToBytes(Time time)
      {
         var result = new byte[3];
         result[0] = (byte)(((byte)time.Day << 5) | time.Hour);
         result[1] = time.Minute;
         result[2] = time.Second;
         return result;
      }
   }
}
