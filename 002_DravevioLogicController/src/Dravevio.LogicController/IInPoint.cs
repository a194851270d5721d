using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    /// <summary>
    /// An in port of an element
    /// </summary>
    public interface IInPoint : IConnectionPoint, IId
    {
        /// <summary>
        /// The id of the out port that links to this in port
        /// </summary>
        Id LinkId { get; set; }
    }
}
