using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Interface to provide important parts of the logic runtime to an element
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// The repository of the runtime
        /// </summary>
        IObjectRepository Repository { get; }

        /// <summary>
        /// The source provider of actual <see cref="IComObject"/> data
        /// </summary>
        IComObjectSourceProvider ComObjectProvider { get; }

        /// <summary>
        /// The manager for knx communication objects
        /// </summary>
        IComObjectManager ComObjectManager { get; }

        /// <summary>
        /// A second com object manager, separate from ComObjectManager, that follows the same
        /// IComObjectManager contract.
        /// </summary>
        IComObjectManager WebComObjectManager { get; }

        /// <summary>
        /// The manager for datapoint types
        /// </summary>
        DatapointTypeManager DatapointTypeManager { get; }

        /// <summary>
        /// The provider for datapoint type informations
        /// </summary>
        IDatapointProvider DatapointProvider { get; }

        /// <summary>
        /// The provider for datetime informations
        /// </summary>
        IDateTimeProvider DateTimeProvider { get; set; }

        /// <summary>
        /// Web counterpart to ComObjectProvider; unlike DateTimeProvider, it cannot be replaced
        /// through this interface.
        /// </summary>
        IWebComObjectSourceProvider WebComObjectProvider { get; }
    }
}
