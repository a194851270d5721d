/*
 * Client side of the real-time visualization link: it connects over TCP, proves it holds the same
 * layout by sending a hash, then receives JSON snapshots of element data in the background and
 * hands each one to a callback. The constructor runs the handshake synchronously with a 30-second
 * receive timeout and throws RealTimeConnectorException when the server rejects the hash. After
 * that, a task polls the socket until Dispose cancels it, then sends "close" and closes the
 * connection. Connection failures seen by the receiver end the loop and are reported through the
 * error callback.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dravevio.LogicController.RealTimeVisualization
{
    public class RealTimeClientConnector : IDisposable
    {
        private readonly Action<RealTimeData> _callback;
        private readonly Action<Exception> _errorPopulator;
        private readonly ILogger _logger;

        private readonly TcpClient _web;
        private readonly CancellationTokenSource _source;
        private readonly Task _receiver;
        private readonly BinaryReader _reader;
        private readonly BinaryWriter _writer;

        public RealTimeClientConnector(IPAddress address, byte[] hashBytes, Action<RealTimeData> callback, ILogger logger = null, ushort? port = null, Action<Exception> errorPopulator = null)
        {
            _callback = callback;
            _errorPopulator = errorPopulator ?? (a => { });
            _logger = logger ?? new NoLogger();

            _source = new CancellationTokenSource();

            _web = new TcpClient();

            _web.ReceiveTimeout = 30000;
            // Handshake reads must finish within the timeout. It is cleared to 0, meaning no
            // timeout, once the connection is accepted, since the receiver loop waits through Poll
            // instead.
            _web.Connect(address.ToString(), port ?? Statics.RealTimeDataPort);

            _reader = new BinaryReader(_web.GetStream());
            _writer = new BinaryWriter(_web.GetStream());
            ConnectSequence(hashBytes);
            _web.ReceiveTimeout = 0;

            _receiver = Task.Factory.StartNew(Receiver);
        }

        private void ConnectSequence(byte[] hashBytes)
        {
            // BinaryWriter.Write(string) sends a length-prefixed string, which the server reads
            // with BinaryReader.ReadString.
            _writer.Write(JsonConvert.SerializeObject(new HashData { Hash = hashBytes }));
            _writer.Flush();

            var code = (ErrorCode)_reader.ReadUInt16();
            if( code == ErrorCode.Ok )
            {
                _writer.Write("start");
                _writer.Flush();
                return;
            }

            _web.Close();
            throw new RealTimeConnectorException(code);
        }

        private void Receiver()
        {
            while( !_source.IsCancellationRequested )
            {
                try
                {
                    // Waits at most 200 ms (200000 microseconds), so a cancellation is noticed
                    // within that time. Poll also reports a closed connection as readable, after
                    // which ReadString throws EndOfStreamException.
                    if( !_web.Client.Poll(200000, SelectMode.SelectRead) )
                    {
                        continue;
                    }

                    var stringData = _reader.ReadString();
                    _callback(JsonConvert.DeserializeObject<RealTimeData>(stringData, CustomJsonConverters.Get()));
                }
                catch( IOException ioException )
                {
                    if( HandleIoException(ioException) )
                    {
                        break;
                    }
                }
                catch( Exception any )
                {
                    _logger.Error(any);
                }
            }

            SmartHandleError(() => _writer.Write("close"));
            SmartHandleError(() => _web.Close());
        }

        private bool HandleIoException(IOException exception)
        {
            // Winsock's timed-out code; a socket timeout is treated as transient and the loop
            // continues.
            const int TimedOut = 10060;
            if( exception.InnerException is SocketException )
            {
                var socketException = (SocketException)exception.InnerException;
                if( (int)socketException.SocketErrorCode != TimedOut )
                {
                    _logger.Error(socketException);
                    _errorPopulator(socketException);

                    return true;
                }
            }

            // A peer that closes the stream surfaces here and is reported to the error callback as
            // a SocketException with code 10053.
            if( exception is EndOfStreamException )
            {
                _logger.Error(exception);
                _errorPopulator(new SocketException(10053));

                return true;
            }

            return false;
        }

        private void SmartHandleError(Action action)
        {
            try
            {
                action();
            }
            catch( Exception any )
            {
                _logger.Error(any);
            }
        }

        public void Dispose()
        {
            _source.Cancel();
            // Waits at most one second for the receiver to send "close" and exit before the client
            // is disposed.
            _receiver.Wait(1000);

            If.Dispose(_web);
            if( _receiver.IsFaulted )
            {
                If.NotNull(_receiver.Exception, () => { throw _receiver.Exception.GetBaseException(); });
            }
        }
    }
}
