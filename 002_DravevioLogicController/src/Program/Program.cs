/*
 * Runs the logic engine as a process driven through pipes. Commands from the command pipe go to
 * the clock executor and then to a state machine, whose transitions call Load, Run, Stop and
 * Unload. After each state change the machine writes the engine state and indications of the
 * calculation state and the wiring hash. Load builds the layout and its dispatcher and real-time
 * sender, Run builds a fresh engine on that layout, Stop drops the engine, and Unload drops
 * everything. These members share _layout and _engine, which the HTTP server also reads through
 * delegates. Main keeps the process alive until Ctrl+C, and Dispose then tears everything down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.HttpServer;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Binary;
using Dravevio.LogicController.Pipes;
using Dravevio.LogicController.RealTimeVisualization;
using Dravevio.LogicController.RuntimeData;
using Dravevio.LogicController.ValueConverter;
using Dravevio.LogicController.XmlRpc;

namespace Dravevio.LogicController
{
    /// <summary>
    /// The runtime on the device: takes the KNX stack's commands from the pipes, loads and runs the downloaded layout
    /// and joins the services to it
    /// </summary>
    public class Program : IDisposable
    {
        private readonly IPipes _pipes;
        private readonly ILogger _logger;
        private readonly SystemClock _clock = new SystemClock();
        private readonly PipeWriter<EngineStateData> _stateWriter;
        private readonly PipeWriter<ComObjectData> _valueWriter;
        private readonly PipeWriter<RequestValueData> _requestWriter;
        private readonly PipeWriter<PropertyIndicationPipeData> _responseWriter;
        private readonly PipeWriter<PropertyIndicationPipeData> _indicationWriter;
        private readonly PipeDataQueue _queue;
        private readonly StateMachine _stateMachine;
        private readonly SimpleCommandActionExecutor _clockCommands;
        private readonly RuntimeDataPersistence _persistence;
        private readonly HttpServerListener _httpServer;
        private readonly WatchDogGuard _watchDog;
        private readonly CommandReceiver _commandReceiver;
        private readonly PipeReader<PropertyIndicationPipeData> _propertyReader;
        private readonly PipeReader<PowerStateData> _powerStateReader;
        /// <summary>
        /// Assigned only by a successful Load and set back to null by Unload; the wiring hash and
        /// the HTTP server read it.
        /// </summary>
        private Layout _layout;
        private ComObjectValueChangedDispatcher _dispatcher;
        private RealTimeDataSender _realTimeDataSender;
        /// <summary>
        /// Non-null only between Run and Stop; the CalculationState property reports 0 while it is
        /// set and 1 otherwise.
        /// </summary>
        private FollowUpChainsOnlyEngine _engine;

        public static void Main(string[] args)
        {
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Out));
            // The log level defaults to Warning when the environment does not set one.
            var logger = new TraceLogger(Environment.Get(EnvironmentVariables.LogLevel, LogLevel.Warning));
            using (var exit = new ManualResetEvent(false))
            using (new Program(new Pipes.Pipes(Environment.Get(EnvironmentVariables.PipesRoot, "/DRAVEVIO")), logger))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Cancelling the key press stops Ctrl+C from killing the process. Setting the
                    // event lets Main leave the using blocks, so Program is disposed first and the
                    // event after it.
                    e.Cancel = true;
                    exit.Set();
                };
                exit.WaitOne();
            }
        }

        public Program(IPipes pipes, ILogger logger)
        {
            _pipes = pipes;
            _logger = logger;
            _stateWriter = new PipeWriter<EngineStateData>(pipes.EngineState, logger);
            _valueWriter = new PipeWriter<ComObjectData>(pipes.ValueWrite, logger);
            _requestWriter = new PipeWriter<RequestValueData>(pipes.ValueReadRequest, logger);
            // The queue sends com object writes and read requests through these two writers, so
            // both must exist before the queue is built.
            _queue = new PipeDataQueue(_valueWriter.Write, _requestWriter.Write, logger);
            _responseWriter = new PipeWriter<PropertyIndicationPipeData>(pipes.PropReadResponse, logger);
            _indicationWriter = new PipeWriter<PropertyIndicationPipeData>(pipes.PropIndication, logger);

            var persistenceFile = Environment.Get(EnvironmentVariables.PersistenceFile, Statics.EnginePersistenceFile);
            // The create delegate overwrites the file on each persist. The open delegate gives
            // null when no file exists yet.
            _persistence = new RuntimeDataPersistence(() => File.Create(persistenceFile), () => File.Exists(persistenceFile) ? File.OpenRead(persistenceFile) : null, null, logger);

            // the calculation state and the wiring hash follow the engine's state
            _stateMachine = new StateMachine(state =>
            {
                _stateWriter.Write(state);
                _indicationWriter.Write(Property(EngineProperty.CalculationState));
                _indicationWriter.Write(Property(EngineProperty.WiringHash));
            });
            // Load decides its own target state through its return value. Load is accepted only
            // where no layout is held, so a loaded layout must be unloaded before loading again.
            foreach (var state in new[] { State.Unloaded, State.LoadError, State.VersionMismatch, State.NoData })
            {
                _stateMachine.With(state).On(EngineCommand.Load).To(Load).Push();
            }

            // Running is reachable only from Loaded or Stopped. RunWithRestore differs only in
            // asking Run to restore persisted data.
            foreach (var state in new[] { State.Loaded, State.Stopped })
            {
                _stateMachine
                    .With(state).On(EngineCommand.Run).To(State.Running, () => Run(false)).Push()
                    .With(state).On(EngineCommand.RunWithRestore).To(State.Running, () => Run(true)).Push();
            }

            // Stop is accepted only while running; StopAndSave also persists after the engine has
            // stopped.
            _stateMachine
                .With(State.Running).On(EngineCommand.Stop).To(State.Stopped, () => Stop(false)).Push()
                .With(State.Running).On(EngineCommand.StopAndSave).To(State.Stopped, () => Stop(true)).Push();
            // Unload is accepted in every state but Unloaded.
            foreach (var state in new[] { State.Loaded, State.Stopped, State.Running, State.LoadError, State.VersionMismatch, State.NoData })
            {
                _stateMachine.With(state).On(EngineCommand.Unload).To(State.Unloaded, Unload).Push();
            }

            // The clock's validity flags are set by whichever command arrives, regardless of the
            // engine state.
            _clockCommands = new SimpleCommandActionExecutor()
                .On(EngineCommand.TimeIsValid, () => _clock.TimeIsValid = true)
                .On(EngineCommand.TimeIsInvalid, () => _clock.TimeIsValid = false)
                .On(EngineCommand.DateIsValid, () => _clock.DateIsValid = true)
                .On(EngineCommand.DateIsInvalid, () => _clock.DateIsValid = false);

            if (Environment.Get(EnvironmentVariables.HttpServerEnabled, false))
            {
                // The server gets delegates rather than values, so it always sees the current
                // layout and engine, including null after Unload or Stop.
                _httpServer = new HttpServerListener(logger, () => _layout, () => _engine, new HttpServerConfig());
            }

            if (Environment.Get(EnvironmentVariables.WatchdogEnabled, false))
            {
                _watchDog = new WatchDogGuard(logger);
            }

            // The pipe readers are created last, after every member their callbacks use has been
            // assigned.
            _commandReceiver = new CommandReceiver(pipes.Command, OnCommand, logger);
            _propertyReader = new PipeReader<PropertyIndicationPipeData>(pipes.PropReadRequest, bytes => PipeDataFactory.Create<PropertyIndicationPipeData>(bytes, logger), OnPropertyRead, logger);
            _powerStateReader = new PipeReader<PowerStateData>(pipes.PowerStateChanged, bytes => PipeDataFactory.Create<PowerStateData>(bytes, logger),
                power => If.True(power.IsPowerDown, () => OnCommand(EngineCommand.StopAndSave)), logger);
        }

        private void OnCommand(EngineCommand command)
        {
            // The clock flags are updated before the state machine sees the command.
            _clockCommands.Execute(command);
            _stateMachine.NextCommand(command);
        }

        private void OnPropertyRead(PropertyIndicationPipeData request)
        {
            var response = Property((EngineProperty)request.PropertyId);
            If.NotNull(response, () => _responseWriter.Write(response));
            // A property the runtime does not hold gets no response, only a warning naming its id
            // and object type.
            If.Has(response == null, () => _logger.Warning("Property 0x{0:x2} of object 0x{1:x4} is none of the runtime's", request.PropertyId, request.ObjectType));
        }

        /// <summary>
        /// The current value of an engine property, KNX-coded (big-endian) as the editor reads it; null for a property the runtime does not hold
        /// </summary>
        private PropertyIndicationPipeData Property(EngineProperty property)
        {
            var version = Statics.CurrentEngineVersionUshort;
            // Numbers go out high byte first. For example, a delay of 500 (0x01F4) becomes {0x01,
            // 0xF4}. Without a layout the hash is 16 zero bytes, and unknown properties give null.
            var value = property == EngineProperty.CycleTime ? new[] { (byte)(EngineRuntime.EngineDelay >> 8), (byte)EngineRuntime.EngineDelay }
                : property == EngineProperty.EngineVersion ? new[] { (byte)(version >> 8), (byte)version }
                : property == EngineProperty.WiringHash ? (_layout != null ? _layout.Hash : new byte[16])
                : property == EngineProperty.CalculationState ? new[] { (byte)(_engine != null ? 0 : 1) }
                : property == EngineProperty.UsePersistedData ? new[] { (byte)(EngineRuntime.UsePersistedData ? 1 : 0) }
                : null;
            return value == null ? null : new PropertyIndicationPipeData(Statics.EngineObjectType, Statics.EngineObjectInstance, (byte)property, value);
        }

        private State Load()
        {
            var layoutFile = Environment.Get(EnvironmentVariables.LayoutFile, Statics.EngineLayoutFilename);
            // A missing or empty file yields NoData without throwing, so the device can report
            // that nothing has been downloaded yet.
            if (!File.Exists(layoutFile) || new FileInfo(layoutFile).Length == 0)
            {
                _logger.Warning("No layout in '{0}'", layoutFile);
                return State.NoData;
            }

            try
            {
                // the device's com objects take their flags from the image (LoadScope)
                using (LoadScope.ForceLoadDataFromFile())
                using (var stream = new HashedValidationReadStream(layoutFile))
                {
                    // closing the stream checks the image's hash and gives it to the layout
                    _layout = new NikkiLoader(new ComObjectSourceProvider(-1, _queue), new WebComObjectSourceProvider(), new FakeDatapointProvider(),
                        (source, context) => new BinaryRuntimeInfoProvider(context, source, s => new LittleEndianBinaryReader(s, true), _logger), _clock).Load(stream, true);
                }

                // These are created only after the layout has been read completely, so a failed
                // load never builds them.
                _dispatcher = new ComObjectValueChangedDispatcher(_pipes.ValueReceived, _layout.Repository, new KnxValueConverterFactory(), _logger);
                _realTimeDataSender = new RealTimeDataSender(_layout, null, _logger);
                _persistence.UseLayout(_layout.Repository);
                return State.Loaded;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                // Unload clears anything partly set up before the exception. Only the two version
                // reasons map to VersionMismatch; every other exception gives LoadError.
                Unload();
                var reason = e is InvalidLayoutDataException ? ((InvalidLayoutDataException)e).Reason : InvalidLayoutDataException.Reasons.Generic;
                return reason == InvalidLayoutDataException.Reasons.NoVersionFound || reason == InvalidLayoutDataException.Reasons.DifferentVersionsFound
                    ? State.VersionMismatch
                    : State.LoadError;
            }
        }

        private void Run(bool restore)
        {
            // Persisted data is restored only when the command asked for it and the runtime is set
            // to use persisted data.
            If.Has(restore && EngineRuntime.UsePersistedData, _persistence.Restore);
            // Each run gets a new engine on the loaded layout. Persistence is written through the
            // Persist callback every PersistenceWriteInterval, which defaults to 60.
            _engine = new FollowUpChainsOnlyEngine(_layout, new SynchronousDelayedEngineController(EngineRuntime.EngineDelay), _logger,
                _persistence.Persist, Environment.Get(EnvironmentVariables.PersistenceWriteInterval, 60), _realTimeDataSender);
            _engine.Start();
            // The HTTP server starts only after the engine exists, because it reads _engine.
            If.NotNull(_httpServer, () => _httpServer.Start());
        }

        private void Stop(bool save)
        {
            // The HTTP server stops first and the engine after it. Clearing _engine makes
            // CalculationState report 1, and saving happens only once the engine has stopped.
            If.NotNull(_httpServer, () => _httpServer.Stop());
            If.NotNull(_engine, () => _engine.Stop());
            _engine = null;
            If.Has(save, _persistence.Persist);
        }

        private void Unload()
        {
            // Unload stops without saving. It runs for the Unload command, after a failed Load and
            // from Dispose.
            Stop(false);
            If.Dispose(_dispatcher);
            If.Dispose(_realTimeDataSender);
            _dispatcher = null;
            _realTimeDataSender = null;
            _layout = null;
        }

        public void Dispose()
        {
            // The readers are disposed first so that no command or request arrives during
            // teardown. The writers go last because the queue and the unload steps write through
            // them.
            _commandReceiver.Dispose();
            _propertyReader.Dispose();
            _powerStateReader.Dispose();
            Unload();
            If.Dispose(_watchDog);
            If.Dispose(_httpServer);
            _queue.Dispose();
            _stateWriter.Dispose();
            _valueWriter.Dispose();
            _requestWriter.Dispose();
            _responseWriter.Dispose();
            _indicationWriter.Dispose();
        }
    }
}
