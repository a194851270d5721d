/*
 * Bundles the services that the logic runtime's elements use. It builds a new object repository
 * and two com object managers, one over the bus provider and one over the web provider. It also
 * builds a datapoint type manager over the datapoint provider and keeps the providers themselves.
 */
namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// What the logic runtime provides to its elements
    /// </summary>
    public class Context : IContext
    {
        public Context(IComObjectSourceProvider comObjectProvider, IWebComObjectSourceProvider webComObjectProvider, IDatapointProvider datapointProvider, IDateTimeProvider dateTimeProvider = null)
        {
            Repository = new ObjectRepository();
            ComObjectProvider = comObjectProvider;
            WebComObjectProvider = webComObjectProvider;
            // Two separate managers, so bus and web com objects are resolved through their own
            // providers.
            ComObjectManager = new ComObjectManager(comObjectProvider);
            WebComObjectManager = new ComObjectManager(webComObjectProvider);
            DatapointProvider = datapointProvider;
            DatapointTypeManager = new DatapointTypeManager(datapointProvider);
            // With no provider given, the system clock is used; the property stays settable, so
            // the clock can be replaced after construction.
            DateTimeProvider = dateTimeProvider ?? new SystemClock();
        }

        public IObjectRepository Repository { get; private set; }

        public IComObjectSourceProvider ComObjectProvider { get; private set; }

        public IComObjectManager ComObjectManager { get; private set; }

        public IComObjectManager WebComObjectManager { get; private set; }

        public DatapointTypeManager DatapointTypeManager { get; private set; }

        public IDatapointProvider DatapointProvider { get; private set; }

        public IDateTimeProvider DateTimeProvider { get; set; }

        public IWebComObjectSourceProvider WebComObjectProvider { get; private set; }
    }
}
