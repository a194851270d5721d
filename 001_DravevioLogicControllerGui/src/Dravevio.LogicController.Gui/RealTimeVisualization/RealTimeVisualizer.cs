/*
 * Shows live values from a remote device on the current layout. Start resolves the device IP
 * address and builds a lookup repository and an ElementUpdater for the layout. It then opens a
 * RealTimeClientConnector that identifies the layout by the hash of its download image. On a
 * socket timeout, Start retries once with a freshly resolved address. Incoming data goes through
 * DataReceived, which writes point values into matching elements and hands the touched notifier
 * ids to the updater. Stop and Dispose close the connector and reset the simulation state of every
 * visual element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Plugin.Download;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.Simulation;
using Dravevio.LogicController.RealTimeVisualization;

namespace Dravevio.LogicController.Gui.RealTimeVisualization
{
    public class RealTimeVisualizer : IDisposable
    {
        private readonly IRemoteDeviceManager _deviceManager;
        private readonly Func<Layout> _layout;
        private readonly Action<Exception> _errorCallback;
        private readonly Action<string> _hint;
        /// <summary>
        /// Never null after construction, because the constructor falls back to
        /// Statics.RealTimeDataPort.
        /// </summary>
        private readonly ushort? _port;
        private readonly TypeInfoLogger _logger;
        private RealTimeClientConnector _connector;
        private ElementUpdater _updater;
        private RealTimeUpdateRepository _updateRepository;
        /// <summary>
        /// Wraps the device manager's address lookup; Start uses Get(firstAttempt) and SetInvalid
        /// to re-resolve the address on the second attempt.
        /// </summary>
        private readonly DeviceIpAddress _deviceIpAddress;

        /// <summary>
        /// Missing callbacks and logger are replaced by no-op versions, so later code invokes them
        /// without null checks.
        /// </summary>
        public RealTimeVisualizer(IRemoteDeviceManager deviceManager, Func<Layout> layout, ILogger logger = null, ushort? port = null, Action<string> hint = null, Action<Exception> errorCallback = null)
        {
            _deviceManager = deviceManager;
            _layout = layout;
            _errorCallback = errorCallback ?? (_ => {});
            _hint = hint ?? (_ => { });
            _port = port ?? Statics.RealTimeDataPort;
            _logger = new TypeInfoLogger(GetType(), logger ?? new NoLogger());
            _deviceIpAddress = new DeviceIpAddress(() => _deviceManager.GetIpAddress());
        }

        /// <summary>
        /// The repository and updater are assigned before the connector is created because its
        /// DataReceived callback reads both. A connector error code is turned into a visualizer
        /// exception or an ArgumentOutOfRangeException. Any other exception is logged and rethrown
        /// unchanged.
        /// </summary>
        private void DoStart(bool firstAttempt)
        {
            try
            {
                _logger.Info("Starting real-time visualization...");
                _hint.Invoke(DownloadText.RealTimeGetDeviceAddress);
                var ipAddress = _deviceIpAddress.Get(firstAttempt);
                _logger.Info("...connecting to device '{0}'", ipAddress);
                _hint.Invoke(String.Format(DownloadText.RealTimeConnecting, ipAddress));
                var layout = _layout.Invoke();
                _updateRepository = new RealTimeUpdateRepository(layout.Repository);
                // Elements that are IVisualMarker are excluded, so incoming data never changes
                // their calculated state; the null callback becomes an empty delegate inside
                // ElementUpdater.
                _updater = new ElementUpdater(layout.Repository, null, layout.Repository.GetAll<IVisualRuntimeElement>(p => p is IVisualMarker));
                // the device knows the layout by the hash of the download image made from it
                _connector = new RealTimeClientConnector(ipAddress,
                                                         new DownloadImageCreator(layout.Context, stream => new LittleEndianBinaryWriter(stream, true)).CreateImage().Hash,
                                                         DataReceived, _logger, _port, _errorCallback);
                _logger.Info("...done");
                _hint.Invoke(DownloadText.RealTimeRunning);
            }
            catch (RealTimeConnectorException ex)
            {
                _logger.Error(ex);
                ThrowExceptionFromErrorCode(ex);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// ErrorCode.Ok returns without throwing, so DoStart then ends normally. DifferentHash,
        /// where the device holds an image made from another layout, becomes a
        /// RealTimeVisualizerException with localized text. Every other code throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void ThrowExceptionFromErrorCode(RealTimeConnectorException exception)
        {
            switch (exception.Code)
            {
                case ErrorCode.Ok:
                    break;

                case ErrorCode.DifferentHash:
                    throw new RealTimeVisualizerException(DownloadText.RealTimeErrorDifferenrHash);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only a SocketException with TimedOut is retried, and only once, after the cached address
        /// is invalidated. If the second resolution yields the same address, the original timeout
        /// is rethrown. Other failures of the second attempt propagate as they are.
        /// </summary>
        public void Start()
        {
            try
            {
                DoStart(true);
            }
            catch (SocketException socketException)
            {
                if (socketException.ErrorCode == (int)SocketError.TimedOut)
                {
                    _logger.Warning("..connection timeout received. Start second try by resolving device IP address again.");
                    _deviceIpAddress.SetInvalid();

                    try
                    {
                        DoStart(false);
                    }
                    catch (DeviceIpAddress.SameAsCurrentIpAddressException)
                    {
                        throw socketException;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Ids not found in the update repository are skipped. The dictionary serves as a set of
        /// notifier ids: if two updated elements share notifier N, N is passed to the updater once.
        /// </summary>
        private void DataReceived(RealTimeData realTimeData)
        {
            var updated = new Dictionary<Id, bool>();
            realTimeData.Elements.ForEach(elementData =>
                {
                    var id = Id.Parse(elementData.Id);
                    IId element;
                    if (_updateRepository.TryLookup(id, out element))
                    {
                        UpdateElement(element, elementData, id, updated);
                    }
                });
            _updater.CalculatedElements(updated.Keys);
        }

        /// <summary>
        /// Each point index must lie within the element's inputs or outputs. For visual elements,
        /// raw values are assigned directly and internals go through the runtime data provider. Any
        /// other element must be an IElement; its values are wrapped with the point's current
        /// datapoint type.
        /// </summary>
        private void UpdateElement(IId element, RealTimeElementData elementData, Id id, Dictionary<Id, bool> updated)
        {
            var visual = element as IVisualRuntimeElement;
            if (visual != null)
            {
                var ins = visual.Ins.ToArray();
                var outs = visual.Outs.ToArray();
                elementData.InPoints.ForEach(data => ins[data.Index].Value = data.Value);
                elementData.OutPoints.ForEach(data => outs[data.Index].Value = data.Value);
                elementData.Internals.Foreach(p => visual.RuntimeDataProvider.SetPersistableValue(p.Key, p.Value.Value));
            }
            else
            {
                var runtime = (IElement)element;
                elementData.InPoints.ForEach(data => runtime.Ins[data.Index].Value = Value.Create<object>(data.Value, runtime.Context.DatapointTypeManager.GetCurrentFor(runtime.Ins[data.Index]).Type.AsDataType()));
                elementData.OutPoints.ForEach(data => runtime.Outs[data.Index].Value = Value.Create<object>(data.Value, runtime.Context.DatapointTypeManager.GetCurrentFor(runtime.Outs[data.Index]).Type.AsDataType()));
            }
            var notifier = _updateRepository.GetNotifier(id);
            if (!updated.ContainsKey(notifier))
            {
                updated.Add(notifier, false);
            }
        }

        /// <summary>
        /// Clears both the runtime value and the simulation display state of one connection point.
        /// </summary>
        private void ResetPoint(IVisualConnectionPoint point)
        {
            point.Runtime.Reset();
            point.SimulationInformation.Reset();
        }

        /// <summary>
        /// Does nothing until DoStart has created the connector. Each visual element's Runtime must
        /// implement IWithComputer for the cast to succeed. Only points that have simulation
        /// information are reset.
        /// </summary>
        public void Stop()
        {
            if (_connector != null && _updateRepository != null)
            {
                _connector.Dispose();
                _updateRepository.GetAll<IVisualRuntimeElement>()
                    .Foreach(element =>
                    {
                        ((IWithComputer)element.Runtime).GetComputer().Reset(false);
                        element.SimulationInformation.Reset();
                        element.Ins.Where(point => point.SimulationInformation != null)
                            .Foreach(ResetPoint);
                        element.Outs.Where(point => point.SimulationInformation != null)
                            .Foreach(ResetPoint);
                    });
            }
        }

        /// <summary>
        /// Delegates to Stop, so disposing before a successful Start has no effect.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
