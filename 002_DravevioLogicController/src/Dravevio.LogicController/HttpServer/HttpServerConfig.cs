/*
 * Supplies the HTTP server's loopback listen prefix and the retry schedule that
 * HttpServerController reads.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Collections.Generic;

  public class HttpServerConfig : IHttpServerConfig
  {
    public string UrlPrefix
    {
      get { return String.Format("http://127.0.0.1:{0}{1}", LogicController.Environment.Get<ushort>(EnvironmentVariables.HttpServerPort, 1603), HttpRequestParser.UrlPrefix); }
    }

    public Dictionary<TimeSpan, TimeSpan> CheckIntervals
    {
      get
      {
        // Key is how long checks have kept failing; value is the polling interval once that time
        // has passed.
        return new Dictionary<TimeSpan, TimeSpan>
          {
            { TimeSpan.Zero, new TimeSpan(0, 0, 10) },
            { new TimeSpan(0, 5, 0), new TimeSpan(0, 5, 0) },
            { new TimeSpan(1, 0, 0), new TimeSpan(1, 0, 0) }
          };
      }
    }
  }
}
