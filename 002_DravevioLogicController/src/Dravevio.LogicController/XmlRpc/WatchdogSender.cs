/*
 * Sends XML-RPC calls to a local watchdog receiver: Init registers and IsAlive triggers. Each logs
 * the call first and then posts a methodCall whose only parameter is the fixed integer id as an
 * i4.
 */
namespace Dravevio.LogicController.XmlRpc
{
   public class WatchDogSender : XmlRpcSender
   {
      private const int _id = 35;
      private readonly ushort _port;

      public WatchDogSender(ILogger logger) : base(logger)
      {
         // The port defaults to 8005 unless WATCHDOG_RECEIVER_PORT is set; the base class reads it
         // only inside Send, which runs after this assignment.
         _port = Environment.Get("WATCHDOG_RECEIVER_PORT", defaultValue: (ushort)8005);
      }

      private string BuildContent(string methodName)
      {
         return string.Format(@"<methodCall><methodName>{0}</methodName><params><param><value><i4>{1}</i4></value></param></params></methodCall>",
            methodName, _id);
      }

      public void Init()
      {
         LoggMethodCall("watchdog.register");
         Send(BuildContent(@"watchdog.register"));
      }

      private void LoggMethodCall(string methodName)
      {
         Logger.Info("Send {0} to watchdog", methodName);
      }

      public void IsAlive()
      {
         LoggMethodCall("watchdog.trigger");
         Send(BuildContent("watchdog.trigger"));
      }

      protected override ushort Port
      {
         get
         {
            return _port;
         }
      }
   }
}
