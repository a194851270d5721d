/*
 * Serves web elements over HTTP. It lists them, looks one up by Id, reads or sets its value from a
 * string, and reports engine state as a byte.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.HttpServer
{
    public interface IRequestHandler
    {
        IEnumerable<WebElementHttp> GetAllWebElements();
        WebElementHttp GetElement(Id id);
        object GetElementValue(Id id);
        void SetElementValue(Id id, string value);

        byte GetEngineState();
    }
}
