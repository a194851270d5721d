/*
 * Holds a calendar date as year, month and day. A DateTime checks these values, so a date that
 * does not exist, such as February 30, throws ArgumentOutOfRangeException in the constructor.
 * Comparison and text both go through ToDateTime, giving chronological order and the yyyy-MM-dd
 * form.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;
   using System.Globalization;

   /// <summary>
   /// A calendar date without time (KNX date, years 1990 to 2089)
   /// </summary>
   public struct Date : IComparable<Date>, IComparable
   {
      /// <summary>
      /// These are the bounds of the KNX range. The constructor checks only that the date exists,
      /// not that it lies between them.
      /// </summary>
      public static readonly Date MinValue = new Date(1990, 1, 1);
      public static readonly Date MaxValue = new Date(2089, 12, 31);

      private readonly int _year;
      private readonly int _month;
      private readonly int _day;

      public Date(int year, int month, int day)
      {
         var validated = new DateTime(year, month, day);
         _year = validated.Year;
         _month = validated.Month;
         _day = validated.Day;
      }

      public static Date Now
      {
         get { return From(DateTime.Now); }
      }

      public int Year
      {
         get { return _year; }
      }

      public int Month
      {
         get { return _month; }
      }

      public int Day
      {
         get { return _day; }
      }

      public static Date From(DateTime dateTime)
      {
         return new Date(dateTime.Year, dateTime.Month, dateTime.Day);
      }

      public DateTime ToDateTime()
      {
         return new DateTime(_year, _month, _day);
      }

      public int CompareTo(Date other)
      {
         return ToDateTime().CompareTo(other.ToDateTime());
      }

      public int CompareTo(object obj)
      {
         // If obj is not a Date, this throws InvalidCastException. If obj is null, unboxing it
         // throws NullReferenceException.
         return CompareTo((Date)obj);
      }

      public override string ToString()
      {
         return ToDateTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
      }
   }
}
