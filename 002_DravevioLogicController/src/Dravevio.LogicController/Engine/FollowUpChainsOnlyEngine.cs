/*
 * Runs the chain calculation loop. The chains of the layout are built at construction. In each
 * cycle the engine waits for the controller, then computes only the chains whose external inputs
 * received new values or whose time-based elements ask for it. All chains of one cycle share one
 * dictionary of handled element ids, so an element feeding several chains is computed once per
 * cycle, and the ids are reported to the callback afterwards. Calculation, cyclic persistence and
 * Reset take the same lock, so they never overlap.
 */
using System.Linq;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Engine
{
    using System;
    using System.Collections.Generic;
    using Extensions;
    using RuntimeData;

    public class FollowUpChainsOnlyEngine : Engine
    {
        private readonly object _lockObject = new object();
        private readonly Action _persister;
        private readonly IEngineCallback _engineCallback;
        private readonly TypeInfoLogger _logger;
        private readonly IEngineController _controller;
        private readonly List<ChainBuilder.Chain> _chains;
        private CyclicRuntimeDataPersistence _autoRuntimeDataPersister;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly ICyclicSendingHandler _cyclicSendingHandler;

        public FollowUpChainsOnlyEngine(Layout layout, IEngineController controller = null, ILogger logger = null, Action persister = null, int persistIntervalInMinutes = 0,
            IEngineCallback engineCallback = null)
            : base(layout, logger)
        {
            _persister = persister;
            _engineCallback = engineCallback;
            _logger = new TypeInfoLogger(GetType(), logger ?? new TraceLogger(LogLevel.Info));

            _logger.Info("Initializing chain engine...");

            _dateTimeProvider = layout.Context.DateTimeProvider;
            _controller = controller ?? new SynchronousDelayedEngineController(500);
            _cyclicSendingHandler = new CyclicSendingHandler();

            // The lambda reads TokenSource when it is called, so the controller gets the token of
            // the current Start. At construction no token source exists yet.
            _controller.RegisterGetTokenCallback(() => TokenSource.Token);

            _logger.Info("...building chains");
            var chainBuilder = new ChainBuilder(layout);
            _chains = chainBuilder.Build();
            LogDetectedChains();

            // Cyclic persistence is set up only when a persister is given. It is started and
            // stopped with the executor loop.
            If.NotNull(_persister, () =>
            {
                _autoRuntimeDataPersister = new CyclicRuntimeDataPersistence(PersistData, persistIntervalInMinutes);
            });

            _logger.Info("Initializing done");
        }

        private void PersistData()
        {
            lock (_lockObject)
            {
                _persister();
            }
        }

        /// <summary>
        /// Resets the computer of every element in the repository, not only those that belong to
        /// chains.
        /// </summary>
        public void Reset(bool withTriggerChanged)
        {
            lock (_lockObject)
            {
                _logger.Info("Resetting all chains");

                Repository.GetAll<IElement>().Foreach(e =>
                {
                    e.GetComputer().Reset(withTriggerChanged);
                });

                If.NotNull(_engineCallback, () =>
                {
                    _engineCallback.Reset();
                });
            }
        }

        private void LogDetectedChains()
        {
            // The chains are logged only when the level is exactly Info.
            if (_logger.Level == LogLevel.Info)
            {
                _logger.Info("...detected chains");

                if (_chains.Any())
                {
                    _chains.ForEach(chain =>
                    {
                        _logger.Info("      '{0}'", chain.Name);

                        _logger.Info("        Ins:");
                        chain.Ins.ForEach(@in => _logger.Info("          '{0}' {1}", @in.ComObject.Number, "--> Read GA".GetMeIf(@in.ComObject.ReadOnInitFlag)));

                        _logger.Info("        Outs:");
                        chain.Outs.ForEach(@out => _logger.Info("          '{0}'", @out.ComObject.Number));
                    });
                }
                else
                {
                    _logger.Info("      none");
                }
            }
        }

        protected override void Executor()
        {
            If.NotNull(_autoRuntimeDataPersister, () =>
            {
                _autoRuntimeDataPersister.Start();
            });


            _logger.Info("Chain engine running...");

            _chains.Foreach(ch =>
            {
                // Cyclic sending is initialized once per run, for out elements that send
                // cyclically.
                _cyclicSendingHandler.InitAll(ch.Outs.OfType<ICyclicSendingElement>());
            });

            while (!TokenSource.IsCancellationRequested)
            {
                // A true result means the controller asked to stop, which ends the loop just as a
                // cancellation does.
                if (Wait())
                {
                    break;
                }

                try
                {
                    lock (_lockObject)
                    {
                        // Created for each cycle and shared by all chains of that cycle.
                        var alreadyCalculated = new Dictionary<Id, bool>(1000);

                        // Where is lazy, so each chain is tested just before it is calculated,
                        // inside the clock snapshot scope. The test for a later chain therefore
                        // sees the state left by the earlier ones.
                        var chainsToCalculate = _chains.Where(ShouldChainCalculate);

                        Using.Do(new ClockSnapshot(_dateTimeProvider), () =>
                        {
                            chainsToCalculate.Foreach(chain => CalculateChain(chain, alreadyCalculated));

                            _cyclicSendingHandler.ItsTimeToSend(_dateTimeProvider.Now);
                        });

                        If.NotNull(_engineCallback, () =>
                        {
                            _engineCallback.CalculatedElements(alreadyCalculated.Keys);
                        });

                        NextSequence();
                    }
                }
                catch (Exception e)
                {
                    // An error in a cycle is logged, and the loop goes on with the next cycle.
                    _logger.Error(e);
                }
            }

            If.NotNull(_autoRuntimeDataPersister, () =>
            {
                _autoRuntimeDataPersister.Stop();
            });

            _logger.Info("Chain engine stopped...");
        }

        private bool ShouldChainCalculate(ChainBuilder.Chain chain)
        {
            var hasNewValues = chain.Ins.Any(element => element.ComObject != null && element.ComObject.NewValuePopulated);

            // ToList makes every affected element evaluate RequiresRecalculation, not only those
            // up to the first true one.
            var neededTimeBasedNewCalculation = chain.Affected.Where(a => a.RequiresRecalculation(_dateTimeProvider.Now)).ToList().Any();

            // A blocked chain is skipped even when it has new values.
            return !chain.IsBlocked && (hasNewValues || neededTimeBasedNewCalculation);
        }

        private bool Wait()
        {
            _controller.WaitForNextExecution();

            if (_controller.Overlapped)
            {
                IncreaseOverlapped(_controller.OverlappedMilliseconds);
            }

            return _controller.Stop;
        }

        private void WithErrorLogging(Action action, string errorText)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                _logger.Error(errorText);
                _logger.Error(e);
            }
        }

        private void CalculateChain(ChainBuilder.Chain chain, Dictionary<Id, bool> alreadyCalculated)
        {
            // After an immediate stop, the remaining chains of the current cycle do nothing.
            if (!StopImmediately)
            {
                _logger.Info("Calculating chain '{0}' at time '{1}'", chain.Name, _dateTimeProvider.Now.ToString("yy-MM-dd hh:mm:ss.fff"));

                chain.Outs.ForEach(element =>
                {
                    WithErrorLogging(() =>
                    {
                        // A separate CalculationChain runs for each out element, each inside its
                        // own error logging, so a failure at one out does not stop the others. An
                        // element already reached from an earlier out is not computed again.
                        new CalculationChain(Repository, element, alreadyCalculated.ContainsKey,
                            ele => alreadyCalculated.Add(ele.Id, true)).Compute();
                    }, "...Error during chain calculation!");
                });
            }
        }
    }
}
