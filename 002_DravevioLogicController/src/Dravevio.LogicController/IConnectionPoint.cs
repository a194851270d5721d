using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Connection points are used to link logic elements together
    /// </summary>
    public interface IConnectionPoint : IId
    {
        /// <summary>
        /// The Id of the connection point
        /// </summary>
        new Id Id { get; set; }

        /// <summary>
        /// The id of the element that this connection point belongs to
        /// </summary>
        Id ElementId { get; }

        /// <summary>
        /// ElementId has no setter, so this is the only member of the interface that changes which
        /// element the point belongs to. Call it whenever the owning element's Id changes;
        /// otherwise ElementId keeps the old id.
        /// </summary>
        void UpdateElementId(Id newId);

        /// <summary>
        /// Returns true if this connection point is connected to another
        /// </summary>
        bool IsLinked { get; }

        /// <summary>
        /// The datatype of the connection point
        /// </summary>
        Datatype DataType { get; }

        /// <summary>
        /// Defines the visibility of the connection point
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Indicates whether the visibility of the connection point can be changed
        /// </summary>
        bool CanEditVisibility { get; set; }

        /// <summary>
        /// Indicates whether the value of the connection point can be changed
        /// </summary>
        bool CanEditValue { get; set; }

        /// <summary>
        /// Indicates whether the value of the connection point is inverted
        /// </summary>
        bool IsInverted { get; set; }

        /// <summary>
        /// Indicates whether the state of the connetion point can be inverted
        /// </summary>
        bool CanInvert { get; }

        /// <summary>
        /// The connection points value that can be inverted depending on the visibility
        /// </summary>
        Value Value { get; set; }

        /// <summary>
        /// Returns the value that the connection point holds directly in it
        /// </summary>
        Value InternalGetValue { get; }

        /// <summary>
        /// Resets the connections to its initial state
        /// </summary>
        void Reset();

        /// <summary>
        /// Clones all settings from the passed object into itself
        /// </summary>
        /// <param name="source">The connection point that shall be clones into itself</param>
        void CloneFrom(IConnectionPoint source);
    }
}
