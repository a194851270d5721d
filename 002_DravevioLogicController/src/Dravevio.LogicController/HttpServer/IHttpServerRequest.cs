/*
 * Read-only view of an incoming HTTP request: its method, query strings and body text.
 */
namespace Dravevio.LogicController.HttpServer
{
    public interface IHttpServerRequest
    {
        string FullQuery { get; }
        string Query { get; }
        string InputText { get; }
        string HttpMethod { get; }
    }
}
