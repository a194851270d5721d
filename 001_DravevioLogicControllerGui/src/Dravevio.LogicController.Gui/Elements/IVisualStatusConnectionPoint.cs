using System;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An out that tells a time (e.g. the remaining time of a delay).
    /// </summary>
    public interface IVisualStatusConnectionPoint : IVisualOutPoint
    {
        TimeSpan Time { get; set; }
    }
}
