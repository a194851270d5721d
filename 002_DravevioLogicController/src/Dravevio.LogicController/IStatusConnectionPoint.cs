using System;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Connection point that is used by extender elements to provide the current status of an external element.
    /// </summary>
    public interface IStatusConnectionPoint : IOutPoint
    {
        /// <summary>
        /// The time that has passed since that currentness of the data of the associated extern element
        /// </summary>
        TimeSpan Time { get; set; }
    }
}
