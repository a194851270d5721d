namespace Dravevio.LogicController.XmlRpc
{
   using System;
   using System.IO;
   using System.Net;

   public abstract class XmlRpcSender
   {
      private readonly TypeInfoLogger _logger;

      protected abstract ushort Port { get; }

      protected XmlRpcSender(ILogger logger)
      {
         // GetType returns the runtime subclass, so log entries name, for example, WatchDogSender
         // rather than this base class.
         _logger = new TypeInfoLogger(GetType(), logger);
      }

      protected TypeInfoLogger Logger { get { return _logger; } }

      protected void Send(string content)
      {
         try
         {
            var request = WebRequest.Create(string.Format("http://127.0.0.1:{0}/", Port));
            request.Method = "POST";
            request.ContentType = "text/xml";
            using (var writer = new StreamWriter(request.GetRequestStream()) { AutoFlush = true })
            {
               writer.Write(content);
               writer.Flush();
            }
            // Fetching the response completes the exchange and turns HTTP error statuses into
            // exceptions; the response body is discarded.
            using (request.GetResponse())
            {
            }
         }
         catch (Exception exception)
         {
            _logger.Error(exception);
         }
      }
   }
}
