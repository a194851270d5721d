namespace Dravevio.LogicController
{
    /// <summary>
    /// A link between to port (in- and out-port)
    /// </summary>
    public interface ILink : IId
    {
        /// <summary>
        /// Both ends are read-only; only the link's Id is settable, through IId.
        /// </summary>
        IInPoint InPoint { get; }
        IOutPoint OutPoint { get; }        
    }
}
