/*
 * Reads bytes from a named FIFO on a long-running task, turns them into typed messages through a
 * caller-supplied creator, and passes each message to a callback. The constructor starts the
 * receive loop, which opens the pipe and then reads into a 2048-byte buffer until cancelled. Bytes
 * the creator leaves unread are kept in _rest and put in front of the next read, so a message
 * split across reads is parsed whole. When a read returns nothing or no stream is open, the loop
 * waits on a Waiter, which a file watcher or a 500 ms timeout releases. Dispose cancels under the
 * read lock, pokes the pipe to unblock a pending open or read, waits for the task, then releases
 * the watcher and the stream.
 */
namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Dravevio.LogicController.Extensions;

    public class PipeReader<T> : IDisposable
        where T : PipeData, new()
    {
        public PipeReader(string pipe, Func<MemoryStream, IEnumerable<T>> creator, Action<T> dataReceived, ILogger logger)
        {
            _pipe = pipe;
            _creator = creator;
            _dataReceived = dataReceived;
            _logger = new TypeInfoLogger(GetType(), logger);
            // The waiter must exist before the task starts, because Receive can reach a wait at
            // once.
            _waiter = new Waiter(pipe);
            _receiver = Task.Factory.StartNew(Receive, TaskCreationOptions.LongRunning);

            IsInOperation = true;
        }

        public bool IsInOperation { get; set; }

        /// <summary>
        /// Polls the task status every millisecond and returns only once the task scheduler reports
        /// the receive task as Running.
        /// </summary>
        public void WaitUntilRunning()
        {
            // Wait until TaskStatus.Running
            while (_receiver.Status != TaskStatus.Running)
            {
                // just be nice to our host OS
                Thread.Sleep(1); 
            }
        }

        private void Receive()
        {
            try
            {
                var buffer = new byte[2048];
                OpenPipe();

                // ReadFromPipe handles its own exceptions, so only cancellation ends this loop.
                while (!_token.IsCancellationRequested)
                {
                    ReadFromPipe(buffer);
                }
            }
            catch (ThreadAbortException)
            {
                _logger.Warning("Thread was aborted...");

                //http://msdn.microsoft.com/en-us/library/ty8d3wta.aspx
                Thread.ResetAbort();
                _pipeIsOpened = false;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                _pipeIsOpened = false;
            }
        }

        private void ReadFromPipe(byte[] buffer)
        {
            try
            {
                // Computing _reading under the same lock Dispose takes means that once Dispose has
                // cancelled, no new blocking read can begin, and WakeUp sees whether one is in
                // progress.
                lock (_readLock)
                {
                    _reading = !this._token.IsCancellationRequested && this._stream != null;
                }

                if (_reading)
                {
                    // a FIFO tells no change to a file watcher on every system: read (blocking) and wait only while no writer or no pipe is there
                    var bytesCount = this._stream.Read(buffer, 0, buffer.Length);
                    lock (_readLock)
                    {
                        _reading = false;
                    }

                    // A zero-byte read means no writer has the FIFO open (end of stream), so pause
                    // up to the waiter's interval instead of spinning.
                    If.False(bytesCount > 0, () => this._waiter.Wait());
                    if (bytesCount > 0)
                    {
                        // With 3 leftover bytes and 10 new ones, receiveData holds 13 bytes with
                        // the leftovers first.
                        var receiveData = _rest.Concat(buffer.GetBytes(bytesCount)).ToArray();

                        if (IsInOperation)
                        {
                            this._logger.Info("{0} bytes received: '{1}'", bytesCount, receiveData.AsString());
                            var stream = new MemoryStream(receiveData);
                            // The creator stops at a message cut short and leaves the stream
                            // position at that message's start; with 13 bytes and position 8, the
                            // last 5 bytes become _rest.
                            this._creator(stream).Foreach(this._dataReceived);
                            // a message that goes on in the next read is read then with its start
                            _rest = receiveData.Skip((int)stream.Position).ToArray();
                        }
                        else
                        {
                            // _rest is left as it was here, so the discarded bytes are not carried
                            // into the next read.
                            this._logger.Warning(
                                "{0} bytes received, the bytes '{1}' are discarded because the reader is not in operation mode.....", 
                                bytesCount, 
                                receiveData.AsString());
                        }
                    }
                }
                else
                {
                    // Reached after cancellation or when no stream is open; the loop just waits
                    // and checks again.
                    this._waiter.Wait();
                }
            }
            catch (IOException e)
            {
                _pipeIsOpened = false;
                _logger.Error(e);
                _logger.Info("Trying to reopen connection");
                // The stream is opened again so the next loop pass can read.
                OpenPipe();
            }
            catch (Exception e)
            {
                _pipeIsOpened = false;
                _logger.Error(e);
            }
        }

        private void OpenPipe()
        {
            try
            {
                _logger.Info("begin opening pipe for '{0}'...", _pipe);
                // On a FIFO, opening for read can block until a writer opens the other end; WakeUp
                // relies on this.
                _stream = new FileStream(_pipe, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _pipeIsOpened = true;
                _logger.Info("...opened pipe for '{0}'", _pipe);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                _pipeIsOpened = false;
            }
        }

        public void Dispose()
        {
            _logger.Info("Begin dispose pipe reader task '{0}'..........", _pipe);

            try
            {
                // Clearing this first means the zero byte WakeUp writes is logged and dropped
                // instead of being handed to the creator.
                IsInOperation = false;
                lock (_readLock)
                {
                    _token.Cancel();
                    WakeUp();
                }

                // Allows one second, then up to ten more, for the receive task to notice
                // cancellation.
                var success = this._receiver.Wait(1000);
                If.False(success, () =>
                    {
                        this._logger.Warning(
                            "Cannot finish pipe reader task '{0}' in expected time. Wait now for 10 sec", 
                            this._pipe);
                        _receiver.Wait(10000);
                    });
            }
            catch (ThreadAbortException)
            {
                _logger.Warning("Pipe reader task '{0}' aborted....", _pipe);
                //http://msdn.microsoft.com/en-us/library/ty8d3wta.aspx
                Thread.ResetAbort();
            }

            // Disposed only after the task wait, because the loop may still be waiting on the
            // waiter.
            _waiter.Dispose();

            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }

            _logger.Info("..............Finish dispose pipe reader task '{0}'.", _pipe);
        }

        /// <summary>
        /// A reader blocked in opening or reading the FIFO goes on only when a writer comes or writes: be that writer
        /// </summary>
        private void WakeUp()
        {
            // Acts only when an open may be blocked (pipe not yet opened) or a read is in
            // progress; opening for write releases a blocked open, and the written byte ends a
            // blocked read.
            if (!_pipeIsOpened || _reading)
            {
                try
                {
                    using (var writer = new FileStream(_pipe, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                    {
                        If.True(_reading, () => writer.WriteByte(0));
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }
        }

        private readonly object _readLock = new object();
        private bool _reading;
        private byte[] _rest = new byte[0];
        private bool _pipeIsOpened;
        private readonly string _pipe;
        private readonly Func<MemoryStream, IEnumerable<T>> _creator;
        private readonly Action<T> _dataReceived;
        private readonly CancellationTokenSource _token = new CancellationTokenSource();
        private readonly TypeInfoLogger _logger;
        private FileStream _stream;
        private readonly Task _receiver;
        private readonly Waiter _waiter;

        /// <summary>
        /// Releases a waiting reader when the pipe file's last-write time or size changes, or after
        /// the interval. The AutoResetEvent keeps a signal raised while nobody waits, so the next
        /// Wait returns at once, and each signal releases one Wait.
        /// </summary>
        public class Waiter : IDisposable
        {
            private readonly int _interval;
            private FileSystemWatcher _watcher;
            private readonly AutoResetEvent _event = new AutoResetEvent(false);

            public Waiter(string pipe, int interval = 500)
            {
                _interval = interval;
                _watcher = new FileSystemWatcher
                               {
                                   Path = Path.GetDirectoryName(pipe), 
                                   Filter = Path.GetFileName(pipe), 
                                   NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size,
                               };
                _watcher.Changed += WatcherOnChanged;
                _watcher.EnableRaisingEvents = true;
            }

            private void WatcherOnChanged(object sender, FileSystemEventArgs fileSystemEventArgs)
            {
                _event.Set();
            }

            public void Dispose()
            {
                if (_watcher != null)
                {
                    _watcher.Changed -= WatcherOnChanged;
                    _watcher.Dispose();
                    _watcher = null;
                }
            }

            public bool Wait()
            {
                // Returns true if a change was signalled, false on timeout; the reader ignores
                // which one.
                return _event.WaitOne(_interval);
            }
        }
    }
}
