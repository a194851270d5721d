/*
 * Contract for a diagram element backed by a runtime element. It exposes its in and out points in
 * full and as visible and configurable subsets, along with its parameters, worksheet, runtime data
 * and simulation info. It also declares the calls that check and adapt data types across its
 * points.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Simulation;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// An element that stands for an element of the runtime, with its connection points and parameters.
    /// </summary>
    public interface IVisualRuntimeElement : IVisualElement
    {
        IElement Runtime { get; }
        IEnumerable<IVisualInPoint> Ins { get; }
        IEnumerable<IVisualOutPoint> Outs { get; }
        /// <summary>
        /// The visible sets are drawn from Ins and Outs, filtered by each point's IsVisible.
        /// </summary>
        IEnumerable<IVisualInPoint> VisibleIns { get; }
        IEnumerable<IVisualOutPoint> VisibleOuts { get; }
        IEnumerable<IVisualInPoint> ConfigurableIns { get; }
        IEnumerable<IVisualParameter> ConfigurableParameters { get; }
        ImageSource Image { get; }
        string SubText { get; }
        Worksheet Worksheet { get; set; }
        IRuntimeDataProvider RuntimeDataProvider { get; }
        ISimulationElementInformation SimulationInformation { get; }
        IDatapointTypeFault DatapointTypeFault { get; set; }
        bool UsesCustomParameterConfigurator { get; }
        void EvaluateDatapointTypeFault();
        void ValidateDatatype();
        void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info);
        /// <summary>
        /// Takes the point asking and returns the element's points that restrict its data type.
        /// </summary>
        IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis);
        /// <summary>
        /// The two overloads return the opposite kind of point to the one passed: an out for an in
        /// and an in for an out.
        /// </summary>
        IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point);
        IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point);
        /// <summary>
        /// BindToEvents and UnbindFromEvents form a pair that attaches and detaches the element's
        /// event handlers.
        /// </summary>
        void BindToEvents();
        void UnbindFromEvents();
        void Raise();
    }
}
