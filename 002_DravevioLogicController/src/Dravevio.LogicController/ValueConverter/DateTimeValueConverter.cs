/*
 * Converts between an eight-byte bus value and a System.DateTime. FromKnx reads the year offset,
 * month, day, hour, minute and second from bytes 0 to 5, and sets the time to midnight when byte 6
 * passes BitTest(1). ToKnx writes the same six fields and leaves bytes 6 and 7 zero.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using Dravevio.LogicController.Extensions;

   public class DateTimeValueConverter : IKnxValueConverter
   {
      public Value FromKnx(byte[] knxValueBytes)
      {
         bool unspecifiedFlag = knxValueBytes[6].BitTest(1);

         byte hour = (byte)(unspecifiedFlag ? 0 : knxValueBytes[3] & 0x1F);
         byte minute = (byte)(unspecifiedFlag ? 0 : knxValueBytes[4] & 0x3F);
         byte second = (byte)(unspecifiedFlag ? 0 : knxValueBytes[5] & 0x3F);

         return Value.Create(new System.DateTime(1900 + knxValueBytes[0],
            knxValueBytes[1] % 0xF,
            knxValueBytes[2] & 0x1F,
            hour,
            minute,
            second), Datatype.DateTime);
      }

      public byte[] ToKnx(Value value)
      {
         var dateTime = value.As<System.DateTime>();

         var rtnVal = new byte[8];

         // The year is stored as an offset from 1900, so 2024 becomes 124.
         rtnVal[0] = (byte)(dateTime.Year - 1900);
         rtnVal[1] = (byte)(dateTime.Month);
         rtnVal[2] = (byte)(dateTime.Day);
         rtnVal[3] = (byte)(dateTime.Hour);
         rtnVal[4] = (byte)(dateTime.Minute);
         rtnVal[5] = (byte)(dateTime.Second);

         return rtnVal;
      }
   }
}
