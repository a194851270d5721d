/*
 * In-memory IContext built around a supplied datapoint provider. The repository and the source
 * providers are created per instance, and the type manager wraps the given provider. Reading or
 * setting DateTimeProvider throws.
 */
namespace Dravevio.LogicController
{
    using System;
    using Circuitry;

    public class FakeContext : IContext
    {
        private readonly ObjectRepository _repository = new ObjectRepository();
        private readonly IComObjectSourceProvider _comObjectSourceProvider = new ComObjectSourceProvider(0);
        private readonly IWebComObjectSourceProvider _webComObjectSourceProvider = new WebComObjectSourceProvider();
        private readonly IDatapointProvider _datapointProvider;
        private readonly DatapointTypeManager _datapointTypeManager;

        public FakeContext(IDatapointProvider datapointProvider)
        {
            _datapointProvider = datapointProvider;
            _datapointTypeManager = new DatapointTypeManager(datapointProvider);
        }

        public IObjectRepository Repository { get { return _repository; } }

        public IComObjectSourceProvider ComObjectProvider { get { return _comObjectSourceProvider; } }

        /// <summary>
        /// Creates a new manager on every read. Each manager wraps the same source provider, so two
        /// reads give different manager objects over one source.
        /// </summary>
        public IComObjectManager ComObjectManager { get { return new ComObjectManager(_comObjectSourceProvider); } }

        /// <summary>
        /// The web manager is also created on every read, over the shared web source provider.
        /// </summary>
        public IComObjectManager WebComObjectManager { get { return new ComObjectManager(_webComObjectSourceProvider); } }

        public DatapointTypeManager DatapointTypeManager { get { return _datapointTypeManager; } }

        public IDatapointProvider DatapointProvider { get { return _datapointProvider; } }

        /// <summary>
        /// Both accessors throw NotImplementedException, so code that needs a date-time provider
        /// cannot run against this context.
        /// </summary>
        public IDateTimeProvider DateTimeProvider
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IWebComObjectSourceProvider WebComObjectProvider { get { return _webComObjectSourceProvider; } }

    }
}
