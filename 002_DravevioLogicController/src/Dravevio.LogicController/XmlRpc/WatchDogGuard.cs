/*
 * Registers with a watchdog through WatchDogSender when constructed, then sends a trigger from a
 * thread-pool Timer at a fixed interval until disposed.
 */
namespace Dravevio.LogicController.XmlRpc
{
   using System.Threading;

   public class WatchDogGuard : System.IDisposable
   {
      public WatchDogGuard(ILogger logger)
      {
         _sender = new WatchDogSender(logger);
         _sender.Init();

         // The setting is in seconds with a default of 30, which gives 30000 ms; the timer first
         // fires after one interval, not immediately.
         long intervalMilliseconds = Environment.Get("WATCHDOG_TRIGGER_INTERVAL", defaultValue: 30L) * 1000;
         _timer = new Timer(OnTrigger, null, intervalMilliseconds, intervalMilliseconds);
         logger.Info(GetType(), "Initialized watchdog to trigger every {0} seconds", intervalMilliseconds / 1000);
      }

      private void OnTrigger(object state)
      {
         _sender.IsAlive();
      }

      public void Dispose()
      {
         // Setting the field to null makes a second Dispose do nothing.
         if (_timer != null)
         {
            _timer.Dispose();
            _timer = null;
         }
      }

      private Timer _timer;
      private readonly WatchDogSender _sender;
   }
}
