namespace Dravevio.LogicController
{
    /// <summary>
    /// An element that passes the result of a logic to the outside
    /// </summary>
    public interface IExternalOutElement : IExternalElement
    {
    }
}
