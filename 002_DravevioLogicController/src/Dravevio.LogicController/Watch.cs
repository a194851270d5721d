/*
 * Times a delegate with a Stopwatch and passes the elapsed time to a callback; the named overloads
 * write "<name> took '<elapsed>'" to Trace instead.
 */
namespace Dravevio.LogicController
{
   using System;
   using System.Diagnostics;

   public static class Watch
   {
      public static void Count(Action action, Action<TimeSpan> elapsed)
      {
         var stopwatch = Stopwatch.StartNew();
         try
         {
            action.Invoke();
         }
         finally
         {
            // Stopping and reporting inside finally means the time is reported even when the
            // action throws, and the exception still reaches the caller.
            stopwatch.Stop();
            elapsed(stopwatch.Elapsed);
         }
      }

      public static void Count(string operationName, Action action)
      {
         Count(action, elapsed => Trace.WriteLine(string.Format("{0} took '{1}'", operationName, elapsed)));
      }

      public static T Count<T>(Func<T> action, Action<TimeSpan> elapsed)
      {
         var stopwatch = Stopwatch.StartNew();
         try
         {
            return action();
         }
         finally
         {
            // The elapsed callback runs after the result has been computed but before it is
            // returned to the caller.
            stopwatch.Stop();
            elapsed(stopwatch.Elapsed);
         }
      }

      public static T Count<T>(string operationName, Func<T> action)
      {
         return Count(action,
            elapsed => Trace.WriteLine(string.Format("{0} took '{1}'", operationName, elapsed)));
      }
   }
}
