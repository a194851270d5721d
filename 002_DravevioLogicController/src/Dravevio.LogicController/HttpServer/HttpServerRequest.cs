/*
 * Adapts HttpListenerRequest to IHttpServerRequest, exposing the path, method and body as strings.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.IO;
  using System.Net;
  using Dravevio.LogicController.Circuitry;

  public class HttpServerRequest : IHttpServerRequest
  {
    private readonly HttpListenerRequest _request;
    public HttpServerRequest(HttpListenerRequest request)
    {
      _request = request;
    }

    public string FullQuery
    {
      get { return _request.Url.PathAndQuery; }
    }

    public string Query
    {
      // Cuts off the first UrlPrefix-length characters without checking them, relying on
      // HttpRequestParser's prefix check. The query string stays, so "/API/v1/Elements?x=1" gives
      // "Elements?x=1", which no schema matches.
      get { return _request.Url.PathAndQuery.Substring(HttpRequestParser.UrlPrefix.Length); }
    }

    public string InputText
    {
      get
      {
        if (_request.InputStream == null)
        {
          return String.Empty;
        }
        // Disposing the reader also closes the request stream.
        using (var streamReader = new StreamReader(_request.InputStream, _request.ContentEncoding))
        {
          return streamReader.ReadToEnd();
        }
      }
    }

    public string HttpMethod
    {
      get { return _request.HttpMethod; }
    }
  }
}
