/*
 * Runs an HttpListener on a long-running task and answers the element API with JSON. Requests are
 * served only after Start; before that, or after Stop, each one gets status 511. An
 * HttpServerController polls IsListening and calls StartListenerTask again when the listener is
 * down. Each request builds a fresh parser and request handler from the current layout and engine,
 * and exceptions are mapped to 404 or 500 responses.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Net;
  using System.Text;
  using System.Threading.Tasks;
  using Dravevio.LogicController.Circuitry;
  using Dravevio.LogicController.Engine;
  using Newtonsoft.Json;

  public class HttpServerListener : IDisposable
  {
    public const string JsonContentType = @"application/json";
    private readonly Func<Layout> _getLayout;
    private readonly Func<IEngine> _getEngine;
    private readonly IHttpServerConfig _config;
    private readonly ILogger _logger;
    private readonly HttpServerController _controller;
    private HttpListener _listener;
    /// <summary>
    /// _isRunning gates request handling, not the listener. _listenerStarted stops Start from
    /// launching a second listener task.
    /// </summary>
    private bool _isRunning;
    private bool _disposed;
    private bool _listenerStarted;

    public HttpServerListener(ILogger logger, Func<Layout> getLayout, Func<IEngine> getEngine, IHttpServerConfig config)
    {
      _getLayout = getLayout;
      _getEngine = getEngine;
      _config = config;
      _logger = new TypeInfoLogger(GetType(), logger);
      _controller = new HttpServerController(StartListenerTask, () => IsListening, config);

      // The listener starts here, but requests are refused until Start sets _isRunning.
      StartListenerTask();
    }

    private void StartListenerTask()
    {
      _listenerStarted = true;
      Task.Factory.StartNew(Listening, TaskCreationOptions.LongRunning);
    }

    public void Stop()
    {
      _isRunning = false;
    }

    public void Start()
    {
      _isRunning = true;
      if (!_listenerStarted)
      {
        StartListenerTask();
      }
    }

    public bool IsListening
    {
      get { return _listener != null && _listener.IsListening; }
    }

    private void Listening()
    {
      try
      {
        _listener = new HttpListener();
        _listener.Prefixes.Add(_config.UrlPrefix);
        _listener.Start();
        _logger.Info("Http listener started");
      }
      catch (Exception exception)
      {
        _logger.Error("Error starting http server");
        _logger.Error(exception);
        // Clearing the flag lets Start launch a new attempt. The controller's timer also retries,
        // since IsListening stays false.
        _listenerStarted = false;
        return;
      }

      while (_listener.IsListening)
      {
        try
        {
          // GetContext blocks until a request arrives. Stopping the listener in Dispose makes it
          // throw HttpListenerException, and the loop then ends.
          HandleRequest(_listener.GetContext());
        }
        catch (HttpListenerException listenerException)
        {
          // That exception is expected during shutdown, so it is logged only while the listener is
          // not disposed.
          if (!_disposed)
          {
            _logger.Error(listenerException);
          }
        }
        catch (Exception ex)
        {
          _logger.Error(ex);
        }
      }
    }

    private void HandleRequest(HttpListenerContext context)
    {
      try
      {
        if (_isRunning)
        {
          HttpListenerRequest request = context.Request;
          var parser = new HttpRequestParser(new HttpServerRequest(request), new RequestHandler(_getLayout(), _getEngine()));
          object result = parser.Parse();
          // A null result, as returned for a PUT, leaves the default 200 status with an empty
          // body.
          if (result != null)
          {
            context.Response.ContentType = JsonContentType;
            // A double result is narrowed to float before serialization; other results pass to the
            // custom converters unchanged.
            string serializeObject = JsonConvert.SerializeObject(result is double ? Convert.ChangeType(result, typeof(float)) : result, CustomJsonConverters.Converters);
            WriteToStream(serializeObject, context.Response);
          }
        }
        else
        {
          CreateEngineNotRunningResponse(context.Response);
        }
      }
      catch (InvalidUrlException exception)
      {
        // Unknown paths and malformed Ids give 404 with no body. Method mismatches and
        // value-conversion failures are thrown as InvalidOperationException and fall to the 500
        // branch.
        _logger.Error(exception);
        context.Response.ContentType = "text/html";
        context.Response.StatusCode = 404;
      }
      catch (ElementNotFoundException exception)
      {
        _logger.Error(exception);
        context.Response.ContentType = "text/html";
        context.Response.StatusCode = 404;
        WriteToStream("Not Found", context.Response);
      }
      catch (Exception exception)
      {
        _logger.Error(exception);
        context.Response.ContentType = "text/html";
        context.Response.StatusCode = 500;
        WriteToStream("Internal server error", context.Response);
      }
      finally
      {
        context.Response.OutputStream.Close();
      }
    }

    private void CreateEngineNotRunningResponse(HttpListenerResponse response)
    {
      //RFC: http://www.ietf.org/rfc/rfc6585.txt
      response.StatusCode = 511;
      response.StatusDescription = "Engine not running";
    }

    private void WriteToStream(string text, HttpListenerResponse response)
    {
      byte[] writeBuffer = Encoding.UTF8.GetBytes(text);
      // The length is set before writing because the headers go out with the first write.
      response.ContentLength64 = writeBuffer.Length;
      response.OutputStream.Write(writeBuffer, 0, writeBuffer.Length);
    }

    public void Dispose()
    {
      _disposed = true;
      if (_listener != null)
      {
        _logger.Info("Shutting down http listener");
        // The controller's timer stops first, so it cannot restart the listener that is being
        // stopped.
        _controller.Shutdown();
        _listener.Stop();
        _listenerStarted = false;
      }
    }
  }
}
