namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The basic interface for an element that represents web communication objects inside the logic
    /// </summary>
    public interface IWebElement : IExternalElement
    {
        /// <summary>
        /// The value of the web com objects
        /// </summary>
        object WebValue { get; set; }

        /// <summary>
        /// The data type of the web com object
        /// </summary>
        new Datatype DataType { get; }

        /// <summary>
        /// An index you can configure on the web com object. Used to bundle several web com
        /// objects in real time visualization.
        /// </summary>
        IParameter<uint> Index { get; set; }

        /// <summary>
        /// A parameter that holds the name inside of the web com object. Used for retrieval.
        /// </summary>
        IParameter<string> ElementName { get; set; }
    }
}
