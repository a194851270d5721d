namespace Dravevio.LogicController
{
    /// <summary>
    /// Source provider of the com objects of the web elements
    /// </summary>
    public interface IWebComObjectSourceProvider : IComObjectSourceProvider
    {
    }
}
