using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// A link drawn between an out and an in, standing for the link of the runtime.
    /// </summary>
    public interface IVisualLink : IObject
    {
        IVisualInPoint InPoint { get; }
        IVisualOutPoint OutPoint { get; }
        ILink Runtime { get; }
        string Remark { get; set; }
        Point Position { get; set; }
        ObservableCollection<Point> Route { get; set; }
        IEnumerable<Point> SnapPoints { get; }
        void ReRoute();
        void ToSnapPoints();
        void ResetSnapPoints();
        /// <summary>
        /// Moves only the snap points at the given indices, by the given amounts along x and y.
        /// </summary>
        void MoveSnapPoints(double amountX, double amountY, params int[] indicies);
        void OffsetSnapPoints(Vector offset);
        /// <summary>
        /// A bound link should be unbound before it is dropped.
        /// </summary>
        void BindToEvents();
        void UnbindFromEvents();
    }
}
