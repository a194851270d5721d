namespace Dravevio.LogicController
{
    /// <summary>
    /// An external element that has no real com object
    /// </summary>
    public interface IFakeExternalEelement : IExternalElement
    {
    }
}
