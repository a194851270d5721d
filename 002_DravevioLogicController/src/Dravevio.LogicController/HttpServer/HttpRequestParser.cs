/*
 * Routes a request under the /API/v1/ path to one of three element operations. The constructor
 * checks the path prefix and builds an ordered list of schemas. Each schema pairs a regex over the
 * prefix-stripped path with its allowed HTTP methods and a handler delegate that calls the
 * IRequestHandler. Parse tries the schemas in order, checks the method on the first match and
 * returns that handler's result, or throws InvalidUrlException when no schema matches.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;
  using Dravevio.LogicController.Circuitry;

  public class HttpRequestParser
  {
    public const string UrlPrefix = "/API/v1/";
    public const string HttpGet = "GET";
    public const string HttpPut = "PUT";
    private readonly IHttpServerRequest _request;

    private readonly List<HttpRequestSchema> _registrations = new List<HttpRequestSchema>();

    public HttpRequestParser(IHttpServerRequest request, IRequestHandler handler)
    {
      // Runs before any schema is built. A path outside the prefix raises
      // InvalidOperationException here, not InvalidUrlException.
      ValidateRequest(request);

      _request = request;

      RegisterUrls(handler);
    }

    private void ValidateRequest(IHttpServerRequest request)
    {
      // The prefix test ignores case, but the schema regexes are case-sensitive, so
      // "/API/v1/elements" passes here and then matches no schema.
      if (!request.FullQuery.StartsWith(UrlPrefix, StringComparison.InvariantCultureIgnoreCase))
      {
        throw new InvalidOperationException("Internal server error (invalid URL)");
      }
    }

    public object Parse()
    {
      foreach (HttpRequestSchema httpRequestSchema in _registrations)
      {
        Match match = httpRequestSchema.RequestRegex.Match(_request.Query);
        if (match.Success)
        {
          // A wrong method on a matching path throws here; later schemas are not tried.
          httpRequestSchema.ValidateHttpMethod(_request.HttpMethod);
          // The first schema has no Id group, and Groups["Id"] then returns a failed group whose
          // Value is an empty string.
          return httpRequestSchema.Handler(match.Groups["Id"].Value);
        }
      }

      throw new InvalidUrlException();
    }

    private void RegisterUrls(IRequestHandler handler)
    {
      _registrations.Add(new HttpRequestSchema
      {
        RequestRegex = new Regex(@"^Elements/?$"),
        Handler = _ => handler.GetAllWebElements()
      });

      _registrations.Add(new HttpRequestSchema
      {
        RequestRegex = new Regex(@"^Elements/(?<Id>.{36})/?$"),
        Handler = id =>
        {
          Id elementId = ParseId(id);
          return handler.GetElement(elementId);
        }
      });

      _registrations.Add(new HttpRequestSchema
      {
        AllowedMethods = new List<string> { HttpGet, HttpPut },
        RequestRegex = new Regex(@"^Elements/(?<Id>.{36})/Value/?$"),
        Handler = id =>
        {
          Id elementId = ParseId(id);
          switch (_request.HttpMethod.ToUpper())
          {
            case HttpGet:
              return handler.GetElementValue(elementId);

            case HttpPut:
              handler.SetElementValue(elementId, _request.InputText);
              return null;
          }

          return null;
        }
      });
    }

    private Id ParseId(string id)
    {
      try
      {
        return Id.Parse(id);
      }
      catch (Exception ex)
      {
        // A malformed Id is reported like an unknown path, with the parse error kept as the inner
        // exception.
        throw new InvalidUrlException(exception: ex);
      }
    }

    private class HttpRequestSchema
    {
      public HttpRequestSchema()
      {
        AllowedMethods = new List<string> { HttpGet };
      }

      public List<string> AllowedMethods { get; set; }

      public Regex RequestRegex { get; set; }

      public Func<string, object> Handler { get; set; }

      public void ValidateHttpMethod(string httpMethod)
      {
        if (!AllowedMethods.Any(m => m.Equals(httpMethod, StringComparison.InvariantCultureIgnoreCase)))
        {
          throw new InvalidOperationException();
        }
      }
    }
  }
}
