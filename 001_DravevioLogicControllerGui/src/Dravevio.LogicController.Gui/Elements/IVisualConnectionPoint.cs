/*
 * Contract for a visual in or out point. It covers the point's names, element, runtime point,
 * declared and current data type, visibility, inversion, diagram position and simulation data, and
 * the calls that change its current data type.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Simulation;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An in or out of a visual element, standing for the connection point of the runtime element.
    /// </summary>
    public interface IVisualConnectionPoint : IObject
    {
        string ShortName { get; }
        string Description { get; set; }
        IVisualRuntimeElement Element { get; }
        Id ElementId { get; }
        IConnectionPoint Runtime { get; }
        Datatype DataType { get; }
        Datatype CurrentDataType { get; set; }
        IEnumerable<Datatype> AllowedDatatypes { get; }
        /// <summary>
        /// LinkCreationDragger reads this to decide whether a drag from an in point moves an
        /// existing link.
        /// </summary>
        bool IsLinked { get; }
        bool IsVisible { get; set; }
        bool IsInverted { get; set; }
        bool CanInvert { get; }
        /// <summary>
        /// The position is in canvas coordinates, because LinkCreationDragger draws its line from
        /// it to a mouse point turned into canvas coordinates.
        /// </summary>
        Point Position { get; set; }
        SimulationConnectionPointData SimulationInformation { get; }
        /// <summary>
        /// Is checked against a single data type, while AllowedDatatypes lists every type the point
        /// accepts.
        /// </summary>
        bool CanBeLinkedWithDatatype(Datatype thisType);
        void UpdateCurrentDataType(DataTypeInfo info);
        void UpdateCurrentDataType(IDatapointType type, IDatapointSubtype subtype = null);
        void CloneFrom(IVisualConnectionPoint source);
        void LinkStateChanged();
        void Raise<T>(Expression<Func<T>> propertyExpression);
    }
}
