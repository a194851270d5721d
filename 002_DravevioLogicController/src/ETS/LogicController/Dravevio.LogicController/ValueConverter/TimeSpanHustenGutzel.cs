namespace Dravevio.LogicController.ValueConverter
{
   using System;

   public struct TimeSpanHustenGutzel
   {
      public TimeSpan TimeSpan { get; private set; }

      public TimeSpanHustenGutzel(int hours, int minutes, int seconds) : this()
      {
         TimeSpan = new TimeSpan(0, hours, minutes, seconds);
      }

      public TimeSpanHustenGutzel(TimeSpan timeSpan) : this()
      {
         TimeSpan = timeSpan;
      }

      public static TimeSpanHustenGutzel Parse(string s)
      {
         var parsedTimeSpan = TimeSpan.Parse(s);
         return new TimeSpanHustenGutzel(parsedTimeSpan);
      }

      public override string ToString()
      {
         return TimeSpan.ToString("hh\\:mm\\:ss");
      }
   }
}
