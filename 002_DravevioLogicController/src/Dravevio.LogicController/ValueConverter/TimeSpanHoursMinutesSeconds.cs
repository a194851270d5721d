/*
 * Wraps a TimeSpan that is built from, parsed from or printed as hours, minutes and seconds.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;

   public struct TimeSpanHoursMinutesSeconds
   {
      public TimeSpan TimeSpan { get; private set; }

      /// <summary>
      /// Calling this() first assigns every field, which lets a struct constructor use the
      /// auto-property setter.
      /// </summary>
      public TimeSpanHoursMinutesSeconds(int hours, int minutes, int seconds) : this()
      {
         TimeSpan = new TimeSpan(0, hours, minutes, seconds);
      }

      public TimeSpanHoursMinutesSeconds(TimeSpan timeSpan) : this()
      {
         TimeSpan = timeSpan;
      }

      public static TimeSpanHoursMinutesSeconds Parse(string s)
      {
         // TimeSpan.Parse uses the current culture and throws FormatException or OverflowException
         // on bad input.
         var parsedTimeSpan = TimeSpan.Parse(s);
         return new TimeSpanHoursMinutesSeconds(parsedTimeSpan);
      }

      public override string ToString()
      {
         return TimeSpan.ToString("hh\\:mm\\:ss");
      }
   }
}
