/*
 * Represents a weekday plus an hour, minute and second, validated when constructed, ordered by day
 * and then by time, and convertible to and from text. ToString and Parse share a format such as
 * "Monday, 07:05:00", or "07:05:00" when the day is None, so a printed value parses back to an
 * equal one. The nested Contract class holds the range checks that both constructors run.
 */
namespace Dravevio.LogicController.ValueConverter
{
   using System;
   using System.Globalization;
   using System.Text.RegularExpressions;

   public struct Time : IComparable<Time>, IComparable
   {
      public static readonly Time MinValue = new Time(DayOfWeek.None, 0, 0, 0);
      public static readonly Time MaxValue = new Time(DayOfWeek.Sunday, 23, 59, 59);

      /// <summary>
      /// The pattern is not anchored, so it also matches inside longer text, and it accepts hours
      /// such as 25 that the constructor later rejects.
      /// </summary>
      private static readonly Regex _parser = new Regex(
       @"((?<dof>None|Monday|Tuesday|Wednesday|Thursday|Friday|Saturday|Sunday),\s)?(?<hour>\d{2}):(?<minute>\d{2}):(?<second>\d{2})",
       RegexOptions.Compiled | RegexOptions.CultureInvariant);

      #region structs

      public DayOfWeek Day
      {
         get { return _day; }
         set { _day = value; }
      }

      public byte Hour
      {
         get { return _hour; }
         set { _hour = value; }
      }

      public byte Minute
      {
         get { return _minute; }
         set { _minute = value; }
      }

      public byte Second
      {
         get { return _second; }
         set { _second = value; }
      }

      /// <summary>
      /// Empty is default(Time) and is built without calling the constructor, so Contract never
      /// checks it.
      /// </summary>
      public static Time Empty
      {
         get { return default(Time); }
      }

      /// <summary>
      /// Casts a raw day number, such as one decoded from the bus, to DayOfWeek before validation.
      /// </summary>
      public Time(byte day, byte hour, byte minute, byte second) : this((DayOfWeek)day, hour, minute, second)
      {
      }

      public Time(DayOfWeek day, byte hour, byte minute, byte second)
      {
         Contract.Validate(day, hour, minute, second);
         _day = day;
         _hour = hour;
         _minute = minute;
         _second = second;
      }

      private DayOfWeek _day;
      private byte _hour;
      private byte _minute;
      private byte _second;
      public int CompareTo(Time other)
      {
         // The day is compared first, so every time on a later weekday sorts after all times on an
         // earlier one; the order follows the enum's numeric values.
         int result = _day.CompareTo(other._day);
         if (result == 0)
         {
            result = _hour.CompareTo(other._hour);
            if (result == 0)
            {
               result = _minute.CompareTo(other._minute);
               if (result == 0)
               {
                  result = _second.CompareTo(other._second);
               }
            }
         }

         return result;
      }

      public override string ToString()
      {
         return
          _day != DayOfWeek.None
             ? string.Format("{0}, {1:D2}:{2:D2}:{3:D2}", _day, _hour, _minute, _second)
             : string.Format("{0:D2}:{1:D2}:{2:D2}", _hour, _minute, _second);
      }

      #endregion

      #region IComparable

      public int CompareTo(object obj)
      {
         // The unboxing cast needs a boxed Time, so null or any other type throws instead of
         // returning a comparison result.
         return CompareTo((Time)obj);
      }

      #endregion

      #region Parse, TryParse ...

      public static Time Parse(string value)
      {
         // A string that matches but holds an out-of-range field, such as "25:00:00", passes this
         // check and then fails in the constructor with ArgumentOutOfRangeException.
         if (_parser.IsMatch(value))
         {
            var matches = _parser.Match(value);
            // A missing day group gives an empty string, which maps to None; a day that is present
            // is one of the names the regex allows, so Enum.Parse succeeds.
            return new Time(
             string.IsNullOrEmpty(matches.Groups["dof"].Value)
                ? DayOfWeek.None
                : (DayOfWeek)Enum.Parse(typeof(DayOfWeek), matches.Groups["dof"].Value),
             byte.Parse(matches.Groups["hour"].Value, CultureInfo.InvariantCulture),
             byte.Parse(matches.Groups["minute"].Value, CultureInfo.InvariantCulture),
             byte.Parse(matches.Groups["second"].Value, CultureInfo.InvariantCulture));
         }
         throw new FormatException(String.Format("'{0}' is not a correct format for Time", value));
      }

      #endregion

      #region As ...

      /// <summary>
      /// The day is dropped, so Monday 07:00 and Friday 07:00 give the same TimeSpan.
      /// </summary>
      public TimeSpan AsTimeSpan()
      {
         return new TimeSpan(_hour, _minute, _second);
      }

      #endregion

      private static class Contract
      {
         public static void Validate(DayOfWeek day, byte hour, byte minute, byte second)
         {
            // The day check runs on the enum's byte value, so any number above 7 passed in through
            // the byte constructor is rejected here.
            if ((byte)day > 7)
            {
               throw new ArgumentOutOfRangeException("day",
                  string.Format("Day must be between {0} to {1} ({2} to {3})", DayOfWeek.None, DayOfWeek.Sunday, (byte)0, (byte)7));
            }

            if (hour > 23)
            {
               throw new ArgumentOutOfRangeException("hour", "Hour must be between 0 to 23");
            }

            if (minute > 59)
            {
               throw new ArgumentOutOfRangeException("minute", "Minute must be between 0 to 59");
            }

            if (second > 59)
            {
               throw new ArgumentOutOfRangeException("second", "Second must be between 0 to 59");
            }
         }
      }
   }
}
