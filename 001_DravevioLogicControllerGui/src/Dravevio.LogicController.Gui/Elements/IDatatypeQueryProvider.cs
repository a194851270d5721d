using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Tells the datapoint type of a connection point, following the links of an untyped chain.
    /// </summary>
    public interface IDatatypeQueryProvider
    {
        IObjectRepository Repository { get; }
        DatapointTypeManager Manager { get; }
        /// <summary>
        /// Gives the datatype info of a point, looked up through Repository and Manager.
        /// </summary>
        DataTypeInfo GetFor(IVisualConnectionPoint point);
        void Reset();
    }
}
