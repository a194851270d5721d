/*
 * Flattens a web input or output element into a serializable object for the HTTP API. The
 * constructor fills the properties according to the element's runtime type. An element of neither
 * type leaves every property null.
 */
namespace Dravevio.LogicController.HttpServer
{
  using Dravevio.LogicController.Circuitry;

  public class WebElementHttp
  {
    public WebElementHttp(IWebElement webElement)
    {
      if (webElement is WebInputElement)
      {
        ReadWebInput((WebInputElement)webElement);
      }
      if (webElement is WebOutputElement)
      {
        ReadWebOutput((WebOutputElement)webElement);
      }
    }

    public string Name { get; set; }
    public string Id { get; set; }
    public string Index { get; set; }
    public string Type { get; set; }
    public string DPT { get; set; }
    public object Min { get; set; }
    public object Max { get; set; }
    public object Value { get; set; }

    public void ReadWebInput(WebInputElement input)
    {
      Name = input.ElementName.Value;
      Id = input.Id.ToString();
      Index = input.Index.Value.ToString();
      // Type is a short code that tells inputs ("WIE") apart from outputs ("WOE").
      Type = "WIE";
      DPT = DataTypeInfo.For(input.ComObject.DatapointType, input.ComObject.DatapointSubtype).AsNumberString();
      Min = input.MinValue.Value;
      Max = input.MaxValue.Value;
      // A null value becomes the string "null", matching RequestHandler.GetElementValue.
      Value = input.WebValue ?? "null";
    }

    public void ReadWebOutput(WebOutputElement output)
    {
      Name = output.ElementName.Value;
      Id = output.Id.ToString();
      Index = output.Index.Value.ToString();
      Type = "WOE";
      DPT = DataTypeInfo.For(output.ComObject.DatapointType, output.ComObject.DatapointSubtype).AsNumberString();
      // Outputs set no Min or Max, so those stay null.
      Value = output.WebValue ?? "null";
    }
  }
}
