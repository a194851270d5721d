/*
 * Buffers outgoing ComObjectData and RequestValueData items and hands them, in order, to one of
 * two writer delegates. This runs on a single long-running task that the constructor starts.
 * Enqueue marks any item still waiting with the same type and ComObjectNumber as not to be sent,
 * so only the newest one for each number is written. A ManualResetEvent wakes the loop, and the
 * loop also polls every 100 ms for cancellation.
 */
namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Dravevio.LogicController.Extensions;

    public class PipeDataQueue : IDisposable
    {
        public PipeDataQueue(Action<ComObjectData> writeValueWriter, Action<RequestValueData> requestValueWriter, ILogger logger)
        {
            _writeValueWriter = writeValueWriter;
            _requestValueWriter = requestValueWriter;
            _logger = logger;

            Start();
        }

        private void WriterLoop()
        {
            // wakeup if token is cancelled.....
            var token = _source.Token;
            // Setting the event on cancel ends the wait at once rather than after the next 100 ms
            // poll.
            token.Register(() => _dataAvailable.Set());

            while (!_source.Token.IsCancellationRequested)
            {
                if (_dataAvailable.WaitOne(100))
                {
                    // Reset comes before draining. An item enqueued during the drain sets the
                    // event again and is picked up on the next pass. Resetting after the drain
                    // could clear that signal and leave the item waiting for a later Enqueue.
                    _dataAvailable.Reset();
                    DataInfo data;
                    while (_queue.TryDequeue(out data))
                    {
                        if (data.Send)
                        {
                            WriteData(data.Data);    
                        }
                        else
                        {
                            _logger.Info("Dont send to pipe {0}, because a newer value already exists", data);
                        }
                    }
                }
            }
        }

        public void Start()
        {
            // A new task and a new CancellationTokenSource are created only when no worker is
            // running, so a second Start does not start a second writer.
            if (_worker == null || _worker.IsCompleted)
            {
                _logger.Info("Start new PipeDataQueue task");
                _source = new CancellationTokenSource();
                _worker = Task.Factory.StartNew(this.WriterLoop, TaskCreationOptions.LongRunning);
            }
        }

        private void WriteData(PipeData data)
        {
            try
            {
                // Items of any other PipeData type are dropped without logging. Writer exceptions
                // are logged, so one failed write does not end the loop.
                if (data is ComObjectData)
                {
                    _writeValueWriter((ComObjectData) data);
                }
                else if (data is RequestValueData)
                {
                    _requestValueWriter((RequestValueData) data);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        public void Enqueue(PipeData data)
        {
            CleanupDuplicates(data);
            _queue.Enqueue(new DataInfo {Data = data, Send = true});
            _dataAvailable.Set();
        }

        private void CleanupDuplicates(PipeData data)
        {
            if (data is ComObjectData)
            {
                // ToArray gives a snapshot, but DataInfo is a class, so setting Send there changes
                // the entry still in the queue. Example: ComObjectNumber 5 with value A is waiting
                // when 5 with value B arrives, so A is skipped and only B is written. An entry the
                // worker has already dequeued is written anyway.
                _queue.ToArray()
                    .Where(i => i.Data is ComObjectData && ((ComObjectData) i.Data).ComObjectNumber == ((ComObjectData) data).ComObjectNumber)
                    .Foreach(objectData => objectData.Send = false);
            }
            else if (data is RequestValueData)
            {
                _queue.ToArray()
                    .Where(i => i.Data is RequestValueData && ((RequestValueData) i.Data).ComObjectNumber == ((RequestValueData) data).ComObjectNumber)
                    .Foreach(objectData => objectData.Send = false);                
            }
        }

        public void Dispose()
        {
            _source.Cancel();
            var success = _worker.Wait(1000);

            If.False(
                success, 
                () =>
                    {
                        _logger.Warning("Cannot finish PipeDataQueue task '{0}' in expected time. Wait now for 10 sec", _worker.Id);

                        If.False(
                            _worker.Wait(10000), 
                            () => _logger.Warning("Cannot PipeDataQueue task '{0}' in expected time.........", _worker.Id));
                    });
        }

        public void ImmediateShutdown()
        {
            // Emptying the queue first leaves the worker nothing more to write before Dispose
            // cancels it.
            DataInfo info;
            do
            {
            }
            while (_queue.TryDequeue(out info));

            Dispose();
        }

        private readonly ConcurrentQueue<DataInfo> _queue = new ConcurrentQueue<DataInfo>();
        private CancellationTokenSource _source;
        private Task _worker;
        private readonly ManualResetEvent _dataAvailable = new ManualResetEvent(false);
        private readonly Action<ComObjectData> _writeValueWriter;
        private readonly Action<RequestValueData> _requestValueWriter;
        private readonly ILogger _logger;

        private class DataInfo
        {
            public PipeData Data;
            public bool Send;
        }
    }
}
