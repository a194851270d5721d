/*
 * Server side of the real-time visualization link and an engine callback. It listens on TCP,
 * serves one client at a time, and pushes JSON snapshots of element points and internal values
 * whenever the engine reports calculated elements. A background Acceptor task polls for a pending
 * connection, checks the client's layout hash, sends a full snapshot of the layout on success,
 * then blocks reading until the client sends "close". CalculatedElements may run on another
 * thread, so it and DiscardClient share _lockObject around the active client and writer. Dispose
 * cancels the loop, drops the client and stops the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.RuntimeData;
using Newtonsoft.Json;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public class RealTimeDataSender : IDisposable, IEngineCallback
    {
        private readonly Layout _layout;
        private readonly TypeInfoLogger _logger;
        private readonly IObjectRepository _repository;
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _source;
        private readonly Task _receiver;
        private readonly object _lockObject = new object();

        /// <summary>
        /// Null while no client is connected; CalculatedElements sends nothing then.
        /// </summary>
        private TcpClient _activeClient;
        private BinaryWriter _writer;

        public RealTimeDataSender(
            Layout layout,
            ushort? port = null,
            ILogger logger = null)
        {
            _layout = layout;
            _logger = new TypeInfoLogger(GetType(), logger ?? new NoLogger());
            _repository = layout.Repository;
            _source = new CancellationTokenSource();
            _listener = new TcpListener(IPAddress.Any, port ?? Statics.RealTimeDataPort);

            _listener.Start();

            _receiver = Task.Factory.StartNew(Acceptor);
        }

        private void DiscardClient()
        {
            lock( _lockObject )
            {
                If.Dispose(_activeClient);
                If.Dispose(_writer);

                _activeClient = null;
                _writer = null;
            }
        }

        private void Acceptor()
        {
            while( !_source.IsCancellationRequested )
            {
                // Pending is checked instead of a blocking accept, so the loop can notice
                // cancellation between 200 ms sleeps.
                if( _listener.Pending() )
                {
                    TcpClient client = null;
                    try
                    {
                        _logger.Info("Client pending");
                        client = _listener.AcceptTcpClient();
                        // The writer is assigned before the handshake because DoHandshake replies
                        // through it.
                        _writer = new BinaryWriter(client.GetStream());
                        var reader = new BinaryReader(client.GetStream());

                        _logger.Info("Client accepted");

                        var handshakeOk = DoHandshake(reader);
                        lock( _lockObject )
                        {
                            // The client is published even when the handshake failed; the
                            // DiscardClient call just below removes it again.
                            _activeClient = client;
                        }

                        if( handshakeOk )
                        {
                            // Sends the current state of every layout element right away, so a new
                            // viewer does not wait for the next calculation.
                            CalculatedElements(_layout.Elements.Select(element => element.Id));

                            // Only consumes the strings the client sends. The loop ends on "close"
                            // or when the read throws, and while it runs no other client is
                            // accepted.
                            while( reader.ReadString() != "close" )
                            { }
                        }

                        DiscardClient();
                    }
                    catch( Exception e )
                    {
                        _logger.Error(e);
                        If.Dispose(client);
                        DiscardClient();
                    }
                }
                else
                {
                    Thread.Sleep(200);
                }
            }
        }

        private bool DoHandshake(BinaryReader reader)
        {
            var clientData = reader.ReadString();
            var hashData = JsonConvert.DeserializeObject<HashData>(clientData);

            _logger.Info("HASH received:  {0}", hashData.Hash.AsString());
            _logger.Info("HASH of Layout: {0}", _layout.Hash.AsString());

            // Compares the whole hash byte by byte; any difference answers DifferentHash, and the
            // caller then discards the connection.
            if( _layout.Hash.SequenceEqual(hashData.Hash) )
            {
                _logger.Info("HASH OK");
                _writer.Write((ushort)ErrorCode.Ok);
                // "start" is matched case-insensitively; any other reply returns false after Ok
                // has already been sent.
                if( reader.ReadString().ToLower() == "start" )
                {
                    _logger.Info("Start received");

                    return true;
                }
            }
            else
            {
                _logger.Info("HASH differs");
                _writer.Write((ushort)ErrorCode.DifferentHash);
            }

            return false;
        }

        public void Dispose()
        {
            _source.Cancel();
            // Closing the client here can make a blocking read in Acceptor fail, so the task gets
            // to see the cancellation within the 500 ms wait.
            DiscardClient();
            _receiver.Wait(500);
            _listener.Stop();
        }

        /// <summary>
        /// Callback from LogicEngine, if elements are calculated.
        /// </summary>
        public void CalculatedElements(IEnumerable<Id> elements)
        {
            // An empty batch returns before taking the lock.
            if( !elements.Any() ) return;

            lock( _lockObject )
            {
                try
                {
                    if( _activeClient == null ) return;
                    // A dropped client is discarded here and the batch is skipped.
                    if( !_activeClient.Connected )
                    {
                        DiscardClient();
                        return;
                    }

                    var data = new RealTimeData
                    {
                        Elements = elements.Select(id => new RealTimeElementData
                        {
                            Id = id.ToString(),
                            Internals = MakeInternals(id),
                            InPoints = MakeInPointData(id).ToList(),
                            OutPoints = MakeOutPointData(id).ToList()
                        }).ToList()
                    };

                    // Any failure while building or writing the message, such as a duplicate key
                    // in Persistables, is logged and that batch is lost; the client stays
                    // connected.
                    _writer.Write(JsonConvert.SerializeObject(data, CustomJsonConverters.Get()));
                }
                catch( Exception exception )
                {
                    _logger.Error(exception);
                }
            }
        }

        private Dictionary<string, RealTimeInternalData> MakeInternals(Id id)
        {
            // Elements that do not provide runtime data report an empty Internals dictionary.
            var runtimeDataProvider = _repository.Lookup<IElement>(id) as IRuntimeDataProvider;
            if( runtimeDataProvider != null )
            {
                var persistables = new Dictionary<string, RealTimeInternalData>();

                runtimeDataProvider.Persistables.Foreach(
                    data => persistables.Add(data.Key, new RealTimeInternalData { Value = data.Value }));

                return persistables;
            }

            return new Dictionary<string, RealTimeInternalData>(0);
        }

        private IEnumerable<RealTimePointData> MakePointData(IEnumerable<IConnectionPoint> points)
        {
            var rtPointData = points.ToArray();
            for( var i = 0; i < rtPointData.Length; i++ )
            {
                // Hidden points are skipped but still counted by the index, so with points
                // [visible, hidden, visible] the output carries indices 0 and 2, matching their
                // positions in Ins or Outs.
                if( !rtPointData[i].IsVisible ) continue;

                yield return new RealTimePointData
                {
                    Index = i,
                    Value = rtPointData[i].Value != null ? rtPointData[i].Value.TheValue : null
                };
            }
        }

        private IEnumerable<RealTimePointData> MakeInPointData(Id id)
        {
            var element = _repository.Lookup<IElement>(id);
            return MakePointData(element.Ins);
        }

        private IEnumerable<RealTimePointData> MakeOutPointData(Id id)
        {
            var element = _repository.Lookup<IElement>(id);
            return MakePointData(element.Outs);
        }

        /// <summary>
        /// Method is called, if the calculation is (re)started.
        /// </summary>
        public void Reset()
        { }
    }
}
