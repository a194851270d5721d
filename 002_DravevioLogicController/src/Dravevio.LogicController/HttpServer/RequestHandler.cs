/*
 * Implements the element operations behind the HTTP API against a Layout's repository of web
 * elements. Reads wrap elements in WebElementHttp or return their raw value. Writes convert the
 * request body to the runtime type of the element data type's default value before assigning
 * WebValue. A missing id throws ElementNotFoundException.
 */
namespace Dravevio.LogicController.HttpServer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using Dravevio.LogicController.Circuitry;
  using Newtonsoft.Json;

  public class RequestHandler : IRequestHandler
  {
    private readonly Layout _layout;
    private readonly Engine.IEngine _engine;
    /// <summary>
    /// Shared by all instances and used only for the JSON fallback in SetElementValue; dates are
    /// read as UTC DateTime.
    /// </summary>
    private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
    {
      Converters = CustomJsonConverters.Converters,
      DateTimeZoneHandling = DateTimeZoneHandling.Utc,
      DateParseHandling = DateParseHandling.DateTime
    };

    public RequestHandler(Layout layout, Engine.IEngine engine)
    {
      if (layout == null)
      {
        throw new InvalidOperationException("Internal server error (layout empty)");
      }
      _layout = layout;
      _engine = engine;
    }

    public IEnumerable<WebElementHttp> GetAllWebElements()
    {
      // ToList creates the wrappers here instead of deferring that work to serialization.
      return _layout.Repository.GetAll<IWebElement>().Select(e => new WebElementHttp(e)).ToList();
    }

    public WebElementHttp GetElement(Id id)
    {
      IWebElement element;
      if (_layout.Repository.TryLookup(id, out element))
      {
        return new WebElementHttp(element);
      }

      throw new ElementNotFoundException();
    }

    public object GetElementValue(Id id)
    {
      IWebElement element;
      if (_layout.Repository.TryLookup(id, out element))
      {
        // A null value is returned as the string "null", which serializes as a JSON string rather
        // than JSON null.
        return element.WebValue ?? "null";
      }

      throw new ElementNotFoundException();
    }

    public void SetElementValue(Id id, string value)
    {
      IWebElement element;
      if (_layout.Repository.TryLookup(id, out element))
      {
        if (element is WebOutputElement)
        {
          // This throw sits outside the try, so it keeps its own exception instead of "Value
          // cannot be converted".
          throw new InvalidOperationException();
        }

        try
        {
          // The default value's runtime type picks the parser. The date types read XML date-time
          // text as UTC.
          Type type = Value.GetDefault(element.DataType).TheValue.GetType();

          if (type == typeof(DateTime))
          {
            element.WebValue = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
          }
          else if (type == typeof(ValueConverter.Time))
          {
            element.WebValue = ValueConverter.Time.Parse(value);
          }
          else if (type == typeof(ValueConverter.Date))
          {
            element.WebValue = ValueConverter.Date.From(XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc));
          }
          else if (type == typeof(ValueConverter.Color))
          {
            element.WebValue = ValueConverter.Color.Parse(value);
          }
          else
          {
            // Other types expect JSON text, so a string value must be quoted, while "42" becomes a
            // number.
            element.WebValue = JsonConvert.DeserializeObject(value, type, _settings);
          }
        }
        catch (Exception)
        {
          // Every parse error collapses into this one exception.
          throw new InvalidOperationException("Value cannot be converted");
        }

        return;
      }

      throw new ElementNotFoundException();
    }

    public byte GetEngineState()
    {
      // 0 means the engine is running, 1 that it is not.
      return (byte)(_engine.IsRunning ? 0 : 1);
    }
  }
}
