namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An element whose connection point stands for a com object (KNX, web or constant), with its datapoint type.
    /// </summary>
    public interface IVisualExternalElement : IDatatypeProvider
    {
        string Name { get; }
        /// <summary>
        /// The single point through which the com object joins the circuit.
        /// </summary>
        IVisualConnectionPoint ConnectionPoint { get; }
    }
}
